// Stand-in for Microsoft.WindowsAPICodePack.Dialogs: the common file dialogs over WinForms file dialogs. Custom
// controls that are visible for the chosen file type are shown in an options window after the file is chosen.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            Pattern = extensionList;
            foreach (var extension in extensionList.Split(';', ','))
                Extensions.Add(extension.Trim().TrimStart('*').TrimStart('.'));
        }

        public string DisplayName { get; }
        internal string Pattern { get; }
        public Collection<string> Extensions { get; } = new Collection<string>();
    }

    public abstract class CommonFileDialog : IDisposable
    {
        private string[] _fileNames = new string[0];

        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();
        public Collection<CommonFileDialogControl> Controls { get; } = new Collection<CommonFileDialogControl>();
        /// <summary>One-based index of the chosen filter.</summary>
        public int SelectedFileTypeIndex { get; set; } = 1;
        public string InitialDirectory { get; set; }
        public string DefaultFileName { get; set; }
        public string DefaultExtension { get; set; }
        public string FileName => _fileNames.FirstOrDefault();
        protected IEnumerable<string> FileNamesChosen => _fileNames;

        public event EventHandler FileTypeChanged;
        public event CancelEventHandler FileOk;

        protected abstract FileDialog CreateDialog();

        public CommonFileDialogResult ShowDialog()
        {
            using (FileDialog dialog = CreateDialog())
            {
                dialog.Filter = string.Join("|", Filters.Select(f => f.DisplayName + "|" + f.Pattern));
                dialog.FilterIndex = SelectedFileTypeIndex;
                dialog.InitialDirectory = InitialDirectory;
                dialog.FileName = DefaultFileName;
                dialog.DefaultExt = DefaultExtension;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                SelectedFileTypeIndex = dialog.FilterIndex;
                // Raised once after the dialog closes, whether or not the file type changed; the
                // library raises it while its dialog is still open, each time the user picks
                // another file type.
                FileTypeChanged?.Invoke(this, EventArgs.Empty);
                if (Controls.Any(c => c.Visible) && !ShowOptions())
                    return CommonFileDialogResult.Cancel;
                _fileNames = dialog.FileNames;
                var args = new CancelEventArgs();
                // A handler that sets Cancel makes ShowDialog return Cancel here, while in the
                // library the dialog stays open so the user can choose again.
                FileOk?.Invoke(this, args);
                return args.Cancel ? CommonFileDialogResult.Cancel : CommonFileDialogResult.Ok;
            }
        }

        private bool ShowOptions()
        {
            using (var form = new Form())
            {
                form.Text = "Options";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = false;
                form.AutoSize = true;
                form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Dock = DockStyle.Fill };
                foreach (var control in Controls)
                    panel.Controls.Add(control.Bind());
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var buttons = new FlowLayoutPanel { AutoSize = true };
                buttons.Controls.AddRange(new Control[] { ok, cancel });
                panel.Controls.Add(buttons);
                form.Controls.Add(panel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        public void Dispose()
        {
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool Multiselect { get; set; }
        public IEnumerable<string> FileNames => FileNamesChosen;

        protected override FileDialog CreateDialog() => new OpenFileDialog { Multiselect = Multiselect };
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        protected override FileDialog CreateDialog() => new SaveFileDialog();
    }
}
