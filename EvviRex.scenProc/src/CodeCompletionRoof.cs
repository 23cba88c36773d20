/*
 * Supplies the text editor's completion popup with a fixed list of roof entries, built once from a
 * dictionary at construction. The constructor fills a one-image ImageList and turns each key/value
 * pair into a Snippet. Each call to GenerateCompletionData then wraps all stored snippets in new
 * SnippetCompletionData objects, whatever was typed.
 */
using EvviRex.scenProc.Properties;
using DigitalRune.Windows.TextEditor.Completion;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace EvviRex.scenProc
{
    class CodeCompletionRoof : DigitalRune.Windows.TextEditor.Completion.AbstractCompletionDataProvider
    {
        private ImageList imageList;
        /// <summary>
        /// This list is filled once in the constructor and read on every completion request.
        /// Nothing changes it afterwards.
        /// </summary>
        private List<Snippet> agnRoofs;

        public CodeCompletionRoof(Dictionary<string, string> agnRoofs)
        {
            FillImageList();
            FillAGNRoofs(agnRoofs);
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
            imageList = new System.Windows.Forms.ImageList();
            // The list holds exactly one image, the roof4 resource.
            imageList.Images.Add(Resources.roof4);
        }

        private void FillAGNRoofs(Dictionary<string, string> roofs)
        {
            agnRoofs = new List<Snippet>();
            foreach (KeyValuePair<string, string> kvp in roofs)
            {
                // The dictionary value is passed as both the first and third Snippet arguments,
                // and the key as the second. Entries follow the dictionary's enumeration order.
                agnRoofs.Add(new Snippet(kvp.Value, kvp.Key, kvp.Value));
            }
        }

        /// <summary>
        /// fileName, textArea and charTyped are not used, so every request returns all roofs. An
        /// empty dictionary yields an empty array.
        /// </summary>
        public override ICompletionData[] GenerateCompletionData(string fileName, DigitalRune.Windows.TextEditor.GUI.TextArea textArea, char charTyped)
        {
            List<ICompletionData> snippetList = new List<ICompletionData>();
            foreach (Snippet s in agnRoofs)
            {
                snippetList.Add(new SnippetCompletionData(s, 0));
            }
            return snippetList.ToArray();
        }
    }
}
