/*
 * Supplies the single option KEEPXML to the completion popup, drawn with the document-properties
 * icon that the constructor loads into its own image list. GenerateCompletionData returns an equal
 * one-entry array on each call, whatever the file, text area or typed character.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionExportBglOption : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        
        public CodeCompletionExportBglOption()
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

            // This image sits at index 0, the index the entry in GenerateCompletionData refers to.
            imageList.Images.Add(Properties.Resources.document_properties);
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> result = new List<ICompletionData>{
            new DefaultCompletionData("KEEPXML", "KEEPXML", 0)};

            return result.ToArray();
        }
    }
}
