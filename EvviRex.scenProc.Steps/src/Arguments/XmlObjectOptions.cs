/*
 * Defines the XML object options argument. Validate and GenerateCompletionData each hand
 * XmlObjectOptionsValues to a base helper, so that enum alone determines which option keywords are
 * checked and which appear in completion.
 */
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class XmlObjectOptions : StepArgument
    {

        #region Constructor

        
        public XmlObjectOptions(ProcStep step) : base(step, StepArgumentType.XMLObjectOptions, true)
        {
        }


        #endregion Constructor


        #region Public methods


        public override ValidationState Validate(string value, out string errorMessage)
        {

            return ValidateAllowedEnumValues<XmlObjectOptionsValues>(value, "XML object option", out errorMessage);

        }

        #endregion Public methods


        #region Private methods


        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {

            return GetCompletionFromEnum<XmlObjectOptionsValues>();

        }

        #endregion Private methods

    }

}
