/*
 * Turns a caller-supplied list of effect names into completion entries, each shown with the
 * particle-effect icon. The constructor stores the list reference, so names later added to or
 * removed from that same list appear in the next popup, because GenerateCompletionData reads the
 * list on every call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionEffectName : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        /// <summary>
        /// Held by reference, not copied; it must be non-null by the time GenerateCompletionData
        /// runs, or the foreach throws.
        /// </summary>
        private List<string> effectList;
        
        public CodeCompletionEffectName(List<string> effects)
        {
            FillImageList();
            effectList = effects;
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
            List<ICompletionData> result = new List<ICompletionData>();

            // Each name becomes both the inserted text and the description. An empty list yields
            // an empty array, and a repeated name yields repeated entries: ["fog", "fog"] gives
            // two items.
            foreach (string c in effectList)
            {
                result.Add(new DefaultCompletionData(c, c, 0));
            }

            return result.ToArray();
        }
    }
}
