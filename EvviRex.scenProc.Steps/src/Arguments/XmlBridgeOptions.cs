/*
 * Defines the bridge options argument. Its Validate and GenerateCompletionData both delegate to
 * base helpers typed by XmlBridgeOptionsValues, so editing that enum changes what is checked and
 * what is offered together, without touching this class.
 */
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class XmlBridgeOptions : StepArgument
    {

        #region Constructor


        public XmlBridgeOptions(ProcStep step) : base(step, StepArgumentType.XMLBridgeOptions, true)
        {
        }


        #endregion Constructor


        #region Public methods


        public override ValidationState Validate(string value, out string errorMessage)
        {

            return ValidateAllowedEnumValues<XmlBridgeOptionsValues>(value, "XML bridge option", out errorMessage);

        }

        #endregion Public methods


        #region Private methods


        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {

            return GetCompletionFromEnum<XmlBridgeOptionsValues>();

        }

        #endregion Private methods

    }

}
