/*
 * Offers APPENDFILES and ADDSPECIALATTR as completion choices, both with the one icon that
 * FillImageList puts at index 0. The constructor runs FillImageList so that imageList is already
 * set when the editor reads ImageList; without it the property would return null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    internal class CodeCompletionExportShpOption : AbstractCompletionDataProvider
    {
        private ImageList imageList;

        public CodeCompletionExportShpOption()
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
        /// Builds a new two-entry array on each call; the order here is the order handed to the
        /// popup.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> result = new List<ICompletionData>{
            new DefaultCompletionData("APPENDFILES", "APPENDFILES", 0),
            new DefaultCompletionData("ADDSPECIALATTR", "ADDSPECIALATTR", 0)};

            return result.ToArray();
        }
    }
}
