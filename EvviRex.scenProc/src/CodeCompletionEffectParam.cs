/*
 * Lists the fixed set of effect parameter keywords for the completion popup, pairing each keyword
 * with a short description that the editor can show beside it. The constructor loads one
 * particle-effect icon, which every entry uses through image index 0. GenerateCompletionData
 * ignores its arguments, rebuilds the twelve entries on every call and returns them in the order
 * written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionEffectParam : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        
        public CodeCompletionEffectParam()
        {
            FillImageList();
        }

        public override ImageList ImageList
        {
            get
            {
                return imageList;
            }
        }

        private void FillImageList()
        {
            imageList = new ImageList();

            imageList.Images.Add(Properties.Resources.particulator);
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // The first argument is the text offered for insertion and the second is the
            // description. DAWN, DAY, DUSK and NIGHT share one description, so only the keyword
            // tells them apart in the popup. Adding a keyword means adding one more line here with
            // image index 0.
            List<ICompletionData> result = new List<ICompletionData>
            {
                new DefaultCompletionData("RANDOM", "Specifies that the effect occurs randomly", 0),
                new DefaultCompletionData("YEAR", "Specifies that the effect occurs only if the simulation time is within the year range, inclusively", 0),
                new DefaultCompletionData("MOY", "Specifies the months of the year for which the effect occurs", 0),
                new DefaultCompletionData("DOM", "Specifies the days of the month for which the effect occurs", 0),
                new DefaultCompletionData("HOD", "Specifies the hours of the day for which the effect occurs", 0),
                new DefaultCompletionData("MOH", "Specifies the minutes of the hour for which the effect occurs", 0),
                new DefaultCompletionData("SOM", "Specifies the seconds of the minute for which the effect occurs", 0),
                new DefaultCompletionData("DAWN", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("DAY", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("DUSK", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("NIGHT", "Specifies that the effect should only occur during certain periods of the day", 0),
                new DefaultCompletionData("DURATION", "Specifies, in seconds, the duration of the effect", 0)
            };

            // ToArray copies the list, so each caller gets its own array of twelve entries.
            return result.ToArray();
        }
    }
}
