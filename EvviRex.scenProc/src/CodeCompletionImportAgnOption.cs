/*
 * Completion source for the two fixed keywords CREATEFEATURES and EXISTINGCELLSONLY, each given as
 * both insert text and description. The constructor loads one document-properties icon into a
 * private image list. The editor fetches that list through the ImageList override to draw the
 * entries at index 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionImportAgnOption : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        
        public CodeCompletionImportAgnOption()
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

        /// <summary>
        /// A new array is returned each time, independent of the file name, text area or typed
        /// character passed in.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> result = new List<ICompletionData>(){
            new DefaultCompletionData("CREATEFEATURES", "CREATEFEATURES", 0),
            new DefaultCompletionData("EXISTINGCELLSONLY", "EXISTINGCELLSONLY", 0)};

            return result.ToArray();
        }
    }
}
