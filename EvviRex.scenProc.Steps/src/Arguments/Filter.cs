using System;
using System.Collections.Generic;
using EvviRex.Utils;
using EvviRex.Interfaces.Events;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.Document.LineManager;
using DigitalRune.Windows.TextEditor.Document;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Filter expression argument. It validates the expression, translating the old syntax first,
    /// and completes either function and attribute names or the known values of the attribute being
    /// compared.
    /// </summary>
    public class Filter : StepArgument, IReceiveTriggerConfigurationReload
    {
        #region Private members

        /// <summary>
        /// Only the single-argument constructor and an FSVersion reload fill this list. The
        /// three-argument constructor leaves it null, so a subclass built that way needs it filled
        /// before attribute completion runs.
        /// </summary>
        private List<DefaultCompletionData> attributeCompletion;
        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the Filter class.
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        public Filter(ProcStep step) : base(step, StepArgumentType.Filter, true) { FillAttributes(); }

        /// <summary>
        /// Initializes a new instance of the Filter class with derived values
        /// </summary>
        /// <param name="step">The step to which the attribute belongs.</param> 
        /// <param name="argumentType">Argument type</param>
        /// <param name="codeCompletion">Whether code completion is supported</param>
        public Filter(ProcStep step, StepArgumentType argumentType, bool codeCompletion) : base(step, argumentType, codeCompletion) { }

        /// <summary>
        /// Called when the configuration is reloaded.
        /// </summary>
        /// <param name="change">Specifies what part of the configuration was changed.</param> 
        public void OnTriggerConfigurationReload(ConfigurationChange change) { if (change == ConfigurationChange.AttributeDictChanged) FillAttributes(); }

        /// <summary>
        /// Returns whether a given value is valid for an attribute.
        /// </summary>
        /// <param name="value">The value to validate.</param> 
        /// <param name="errorMessage">Will receive a validation error message if validation failed, and a string.Empty otherwise.</param> 
        /// <returns>Whether the given value is valid for the attribute, and false otherwise.</returns> 
        public override ValidationState Validate(string value, out string errorMessage)
        {
            FilterTranslator translator = new FilterTranslator();
            string translatedFilter;
            // An old-syntax filter is translated and logged at Info level on every validation, so
            // repeated validation logs the message repeatedly.
            if (translator.IsOldSyntax(value))
            {
                translatedFilter = translator.UpdateSyntax(value);
                RaiseEventLogMessage("Old filter synthax found, interpreting as: " + translatedFilter, EventLogLevel.Information);
            }
            else translatedFilter = value;
            // The translated text is what gets checked, so error messages show the new-syntax form
            // rather than what the user typed.
            if (!FilterEvaluator.ValidateFilter(translatedFilter))
            {
                errorMessage = translatedFilter + " is not a valid filter string";
                return ValidationState.Error;
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        /// <summary>
        /// Returns the code completion contained for a particular document state.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Get current line and get last term
            Caret caret = textArea.Caret;
            int currentLineNumber = caret.Line;
            int colummnNumber = caret.Column;
            LineSegment currentLine = textArea.Document.GetLineSegment(currentLineNumber);
            string currentLineText = textArea.Document.GetText(currentLine);
            // The current term starts just after the last '|' before the caret, so only the
            // segment being typed is examined. For the line "a=1|b=\"x" with the caret at the end,
            // the term is b="x.
            int termLocation = currentLineText.LastIndexOf('|', colummnNumber - 1) + 1;
            // The term runs from that start up to the caret, so text after the caret is ignored.
            string currentTerm = currentLineText.Substring(termLocation, colummnNumber - termLocation);

            // Walk backwards past letters and digits: if we then find an '"', return values; otherwise return all attribute names and functions
            string attributeName = string.Empty;
            int counter = currentTerm.Length - 1;
            while (counter >= 0 && char.IsLetterOrDigit(currentTerm[counter])) counter--;
            // A '"' right before the word means a value is being typed inside quotes, so the
            // values of the attribute are suggested instead of names.
            if (counter >= 0 && currentTerm[counter] == '\"')
            {
                // Extract attribute name: should be second last string between seperators
                string[] attributeParts = currentTerm.Split(new string[] { " and ", " And ", " AND ", " or ", " Or ", " OR ", "=", "<>", ">=", ">", "<", "<=", ")", "(", "\"" }, StringSplitOptions.RemoveEmptyEntries);
                // With fewer than two parts, the attribute name stays empty and the dictionary
                // lookup usually yields no values.
                if (attributeParts.Length > 1) attributeName = attributeParts[attributeParts.Length - 2];
                return GenerateValueCompletionData(attributeName);
            }
            else return GenerateAttributeFunctionCompletionData();
        }

        /// <summary>
        /// Returns the text in a tooltip for the given text
        /// </summary>
        /// <param name="argumentValue">Text to search</param>
        /// <returns>Tooltip text</returns>
        public override string GetTooltipText(string argumentValue)
        {
            // Exact key lookup: the hovered text must match an attribute name exactly for a
            // tooltip to appear.
            if (AttributeSummaryDictionary.Instance.Dictionary.ContainsKey(argumentValue)) return AttributeSummaryDictionary.Instance.Dictionary[argumentValue].ToString();
            return string.Empty;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Returns the code completion context for an attribute or function line
        /// </summary>
        /// <returns>Completion data</returns>
        protected virtual ICompletionData[] GenerateAttributeFunctionCompletionData()
        {
            // The fixed math functions come before the attribute names. Subclasses put their own
            // keywords ahead of this whole list.
            List<ICompletionData> ret = new List<ICompletionData>();
            ret.Add(new DefaultCompletionData("Abs(val)", "Absolute value", 0));
            ret.Add(new DefaultCompletionData("Min(val1, val2)", "Minimum", 0));
            ret.Add(new DefaultCompletionData("Max(val1, val2)", "Maximum", 0));
            ret.Add(new DefaultCompletionData("Ceiling(val)", "Ceiling", 0));
            ret.Add(new DefaultCompletionData("Floor(val)", "Floor", 0));
            ret.Add(new DefaultCompletionData("Sin(val)", "Sine", 0));
            ret.Add(new DefaultCompletionData("Cos(val)", "Cosine", 0));
            ret.Add(new DefaultCompletionData("Tan(val)", "Tangent", 0));
            foreach (DefaultCompletionData data in attributeCompletion) ret.Add(data);
            return ret.ToArray();
        }
        #endregion

        #region Private methods
        private static ICompletionData[] GenerateValueCompletionData(string attributeName)
        {
            List<ICompletionData> ret = new List<ICompletionData>();
            if (AttributeSummaryDictionary.Instance.Dictionary.ContainsKey(attributeName))
            {
                // The values come from the attribute's PossibleValues, and each is used as both
                // its text and its description.
                foreach (string value in AttributeSummaryDictionary.Instance.Dictionary[attributeName].PossibleValues) ret.Add(new DefaultCompletionData(value, value, 0));
            }
            return ret.ToArray();
        }
        private void FillAttributes()
        {
            attributeCompletion = new List<DefaultCompletionData>();
            foreach (KeyValuePair<string, AttributeSummary> summary in AttributeSummaryDictionary.Instance.Dictionary)
            {
                // Each attribute is shown with its description.
                attributeCompletion.Add(new DefaultCompletionData(summary.Key, summary.Value.Description, 0));
            }
        }
        #endregion
    }
}
