/*
 * Supplies the completion popup with one fixed option, APPENDVALUE, shown with a
 * document-properties icon. The constructor builds the icon list once, and the editor reads it
 * through ImageList. GenerateCompletionData returns the entry, whose image index 0 points at that
 * icon.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;

namespace EvviRex.scenProc
{
    class CodeCompletionAddAttributeOption : AbstractCompletionDataProvider
    {
        private ImageList imageList;
        
        public CodeCompletionAddAttributeOption()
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
        /// Returns a new array on each call, so the caller may change it; the file name, text area
        /// and typed character do not affect the result.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> result = new List<ICompletionData>(){
            new DefaultCompletionData("APPENDVALUE", "APPENDVALUE", 0)};

            return result.ToArray();
        }
    }
}
