/*
 * Checks projection arguments and feeds completion and tooltips from a table built once per
 * instance. The table maps +proj strings to names read from GDAL's epsg data file beside the
 * executable, plus NOREPROJ and AUTODETECT mapped to themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.Snippets;

namespace EvviRex.scenProc.Steps.Arguments
{
    public class Projection : StepArgument
    {
        // Dictionary<+proj string, Well known name>
        Dictionary<string, string> projections;

        public Projection(ProcStep step) : base(step, StepArgumentType.Projection, true) 
        {
            FillProjections();
        }

        override public ValidationState Validate(string value, out string errorMessage)
        {
            // Validation does not consult the table, so any text beginning with "+proj" passes
            // even if no listed entry matches it.
            if (value == "NOREPROJ" || value == "AUTODETECT" || value.StartsWith("+proj"))  {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }
            
            errorMessage = string.Format("{0} is not a valid projection string", value);
            return ValidationState.Error;
        }

        override public ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> completionData = new List<ICompletionData>();

            foreach (KeyValuePair<string, string> kvp in projections)
                completionData.Add(new SnippetCompletionData(new Snippet(kvp.Value, kvp.Key, kvp.Value), -1));

            return completionData.ToArray();
        }

        override public string GetTooltipText(string argumentValue)
        {
            if (projections.ContainsKey(argumentValue))
                return projections[argumentValue];

            return string.Empty;
        }

        private void FillProjections()
        {
            projections = new Dictionary<string, string>();
            projections.Add("NOREPROJ", "NOREPROJ");
            projections.Add("AUTODETECT", "AUTODETECT");

            List<String> lines = new List<string>();
            // The path is relative to the application base folder, and a missing file makes the
            // constructor throw.
            StreamReader specialStreamReader = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"gdal\data\epsg"));
            while (!specialStreamReader.EndOfStream)
                lines.Add(specialStreamReader.ReadLine());
            specialStreamReader.Close();

            // Each line is paired with the next one. The bound stops early enough that the file's
            // final line is never read as a projection line.
            for (int i = 0; i < lines.Count - 2; i++)
            {
                string tmpLine = lines[i];
                string tmpLine2 = lines[i + 1];

                // A pair counts when its second line is non-empty and not a comment. For example,
                // "# Foo" followed by "<n> +proj=x <>" gives the name "Foo" (first two characters
                // dropped) and the key "+proj=x <>" (text after ">" plus one more character).
                if (!tmpLine2.StartsWith("#") && tmpLine2.Length > 0 && tmpLine.Length > 1)
                {
                    string name = tmpLine.Substring(2);
                    int lastIndex = tmpLine2.IndexOf(">");
                    string projString = tmpLine2.Substring(lastIndex + 2);

                    // When projection strings repeat, the first name read is kept.
                    if(!projections.ContainsKey(projString))
                        projections.Add(projString, name);
                }
            }
        }
    }
}
