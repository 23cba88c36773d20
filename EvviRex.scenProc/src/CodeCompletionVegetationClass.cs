/*
 * Supplies a text editor code-completion list built from a dictionary, with one snippet per entry
 * and a single tree icon. The snippets are built once in the constructor, and the same full list
 * is offered on every request, whatever was typed.
 */
using System.Collections.Generic;

using DigitalRune.Windows.TextEditor.Completion;

using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;

namespace EvviRex.scenProc
{
    class CodeCompletionVegetationClass : AbstractCompletionDataProvider
    {

        private ImageList imageList;
        private List<Snippet> snippetList;

        public CodeCompletionVegetationClass(Dictionary<string, string> classDict)
        {
            FillImageList();
            FillSnippets(classDict);
        }

        private void FillSnippets(Dictionary<string, string> classDict)
        {

            snippetList = new List<Snippet>();

            foreach(KeyValuePair<string,string> pair in classDict)
            {
                // The dictionary value is passed as the first Snippet argument and the key as the
                // second.
                snippetList.Add(new Snippet(pair.Value, pair.Key));
            }

        }

        #region Properties

        public override ImageList ImageList
        {
            get { return imageList; }
        }

        #endregion Properties

        #region Methods

        private void FillImageList()
        {
            imageList = new ImageList();
            imageList.Images.Add(Properties.Resources.tree);
        }

        #endregion Methods

 
        #region Methods

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            List<ICompletionData> list = new List<ICompletionData>();

            foreach(Snippet snippet in snippetList)
            {
                // Image index 0 is the tree icon, the only image in the list.
                list.Add(new SnippetCompletionData(snippet,0));
            }

            return list.ToArray();
        }

        #endregion Methods
    }
}
