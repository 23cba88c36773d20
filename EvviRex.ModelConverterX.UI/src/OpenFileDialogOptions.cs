/*
 * Shows a CommonOpenFileDialog, set up from reader/writer info, so the user can pick one or
 * several files to import. Both helpers preselect the last-used filter and, if the remembered last
 * file still exists, start in its folder. On OK they store the chosen filter index in the UI
 * settings and return the selection; on cancel they return an empty sequence or null.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace EvviRex.ModelConverterX.UI
{
    public class OpenFileDialogOptions : FileDialogOptions
    {
        /// <summary>
        /// Each instance gets a new CommonOpenFileDialog and a new reader settings wrapper.
        /// </summary>
        public OpenFileDialogOptions(IReaderWriterInfo objectWriterInfo) :
            base(new CommonOpenFileDialog(), objectWriterInfo, new ObjectReaderSettingsWrapper())
        {
        }

        public static IEnumerable<string> SelectFilesToImport(IReaderWriterInfo readerWriterInfo)
        {
            var dialog = new OpenFileDialogOptions(readerWriterInfo);
            dialog.FilterIndex = ModelConverterXUISettings.Default.LastReaderIndex;
            dialog.MutliSelect = true;

            var lastFile = ModelConverterXUISettings.Default.LastFile;
            // The stored path is trimmed of null, tab, newline and space characters before
            // File.Exists; if the path is empty or missing, the initial directory stays unset.
            lastFile = lastFile.Trim('\0', '\t', '\r', '\n', ' ');
            if (System.IO.File.Exists(lastFile))
            {
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(ModelConverterXUISettings.Default.LastFile);
            }
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // The index is saved only on OK, so cancelling keeps the previous filter for next
                // time.
                ModelConverterXUISettings.Default.LastReaderIndex = dialog.FilterIndex;
                return dialog.FileNames;
            }
            return [];
        }

        public static string? SelectFileToImport(IReaderWriterInfo readerWriterInfo)
        {
            var dialog = new OpenFileDialogOptions(readerWriterInfo);
            dialog.FilterIndex = ModelConverterXUISettings.Default.LastReaderIndex;

            var lastFile = ModelConverterXUISettings.Default.LastFile;
            lastFile = lastFile.Trim('\0', '\t', '\r', '\n', ' ');
            if (System.IO.File.Exists(lastFile))
            {
                dialog.InitialDirectory = System.IO.Path.GetDirectoryName(ModelConverterXUISettings.Default.LastFile);
            }
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                ModelConverterXUISettings.Default.LastReaderIndex = dialog.FilterIndex;
                return dialog.FileName;
            }
            return null;
        }
    }
}
