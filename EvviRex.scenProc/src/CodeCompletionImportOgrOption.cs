/*
 * Provides one completion entry, DONTPROCESHOLES, shown with the document-properties icon. The
 * constructor loads that icon, the ImageList property hands it to the editor, and
 * GenerateCompletionData returns the entry on request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionImportOgrOption : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        
        public CodeCompletionImportOgrOption()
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
            // The first argument is the text the entry inserts, so its spelling here is what ends
            // up in the document.
            List<ICompletionData> result = new List<ICompletionData>(){
            new DefaultCompletionData("DONTPROCESHOLES", "DONTPROCESHOLES", 0)};

            return result.ToArray();
        }
    }
}
