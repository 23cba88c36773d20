/*
 * Defines the XML exclude type argument. Both its validation and its completion list come from
 * XmlExcludeTypeValues through the base helpers, so new exclude keywords need only be added to
 * that enum to be checked and offered.
 */
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class XmlExcludeType : StepArgument
    {

        #region Constructor


        public XmlExcludeType(ProcStep step) : base(step, StepArgumentType.XMLExcludeType, true)
        {
        }


        #endregion Constructor


        #region Public methods


        public override ValidationState Validate(string value, out string errorMessage)
        {

            return ValidateAllowedEnumValues<XmlExcludeTypeValues>(value, "XML exclude type", out errorMessage);

        }

        #endregion Public methods


        #region Private methods


        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {

            return GetCompletionFromEnum<XmlExcludeTypeValues>();

        }

        #endregion Private methods

    }

}
