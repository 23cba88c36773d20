using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.Writer;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    /// The save counterpart of OpenFileDialogOptions: a save dialog over the writers' formats with
    /// the writer settings of the chosen format as options.
    /// </summary>
    public class SaveFileDialogOptions : FileDialogOptions
    {
        public SaveFileDialogOptions(IReaderWriterInfo writerInfo) :
            base(new CommonSaveFileDialog(), writerInfo, new ObjectWriterSettingsWrapper())
        {
        }

        /// <summary>
        /// Asks for a file to write; null on cancel, else the file and the chosen format.
        /// </summary>
        public static (string FileName, ShortFormat Format)? SelectFileToExport(IReaderWriterInfo writerInfo)
        {
            using var dialog = new SaveFileDialogOptions(writerInfo);
            if (File.Exists(ModelConverterXUISettings.Default.LastFile))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ModelConverterXUISettings.Default.LastFile);
            }
            return dialog.ShowDialog() == CommonFileDialogResult.Ok ? (dialog.FileName, dialog.Format) : null;
        }
    }
}
