/*
 * Offers six fixed XML object flags, from NOAUTOGENSUPPRESSION to NOZTEST, as completion entries.
 * The constructor fills a private image list with one document-properties icon before anything can
 * ask for ImageList, and every entry refers to that icon by index 0. GenerateCompletionData
 * returns a new six-element array on each call, in the order listed, without regard to its
 * arguments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionXMLObjectOption : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        
        public CodeCompletionXMLObjectOption()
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

            imageList.Images.Add(Properties.Resources.document_properties);
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Each keyword doubles as its own description, so the popup shows no extra text. A new
            // flag needs one more line here with image index 0.
            List<ICompletionData> result = new List<ICompletionData>{
            new DefaultCompletionData("NOAUTOGENSUPPRESSION", "NOAUTOGENSUPPRESSION", 0),
            new DefaultCompletionData("NOCRASH", "NOCRASH", 0),
            new DefaultCompletionData("NOSHADOW", "NOSHADOW", 0),
            new DefaultCompletionData("NOFOG", "NOFOG", 0),
            new DefaultCompletionData("NOZWRITE", "NOZWRITE", 0),
            new DefaultCompletionData("NOZTEST", "NOZTEST", 0)};

            return result.ToArray();
        }
    }
}
