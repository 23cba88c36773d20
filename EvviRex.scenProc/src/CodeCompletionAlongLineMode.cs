/*
 * Offers the two fixed choices SINGLE and CONTINUOUS in the completion popup, each drawn with the
 * one icon the constructor loads. GenerateCompletionData builds the list fresh on each call and
 * does not look at the file name, text area or typed character.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionAlongLineMode : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        
        public CodeCompletionAlongLineMode()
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
            // Index 0 refers to the only image FillImageList adds, so a second icon would have to
            // be added there before any entry could use index 1.
            List<ICompletionData> result = new List<ICompletionData>{
            new DefaultCompletionData("SINGLE", "SINGLE", 0),
            new DefaultCompletionData("CONTINUOUS", "CONTINUOUS", 0)};

            return result.ToArray();
        }
    }
}
