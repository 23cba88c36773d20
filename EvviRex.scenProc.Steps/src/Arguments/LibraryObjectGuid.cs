/*
 * Checks a library object GUID with the shared GUID list check only, with no lookup dictionary,
 * completion or tooltip of its own.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class LibraryObjectGuid : StepArgument
    {
        public LibraryObjectGuid(ProcStep step) : base(step, StepArgumentType.LibraryObjectGUID, false) { }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            return ValidateGuidList(value, out errorMessage);
        }
    }
}
