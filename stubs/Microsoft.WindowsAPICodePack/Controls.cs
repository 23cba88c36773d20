// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.Controls: the custom controls of a common file dialog. Each
// becomes a WinForms control when the options window shows; changes made there raise the control's events.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    public abstract class CommonFileDialogControl
    {
        private bool _visible = true;
        private string _text;
        protected Control Bound;

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (Bound != null)
                    Bound.Visible = value;
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                if (Bound != null && Bound.Text != value && !(Bound is ComboBox))
                    Bound.Text = value;
            }
        }

        internal Control Bind()
        {
            Bound = CreateControl();
            Bound.Visible = _visible;
            return Bound;
        }

        protected abstract Control CreateControl();
    }

    public class CommonFileDialogCheckBox : CommonFileDialogControl
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                if (Bound is CheckBox box)
                    box.Checked = value;
            }
        }

        public event EventHandler CheckedChanged;

        protected override Control CreateControl()
        {
            var box = new CheckBox { Text = Text, Checked = IsChecked, AutoSize = true };
            box.CheckedChanged += (_, e) =>
            {
                if (box.Checked == _isChecked) return;
                _isChecked = box.Checked;
                CheckedChanged?.Invoke(this, e);
            };
            return box;
        }
    }

    public class CommonFileDialogTextBox : CommonFileDialogControl
    {
        protected override Control CreateControl()
        {
            var box = new TextBox { Text = Text, Width = 300 };
            box.TextChanged += (_, _) => Text = box.Text;
            return box;
        }
    }

    public class CommonFileDialogButton : CommonFileDialogControl
    {
        public event EventHandler Click;

        protected override Control CreateControl()
        {
            var button = new Button { Text = Text, AutoSize = true };
            button.Click += (_, e) => Click?.Invoke(this, e);
            return button;
        }
    }

    public class CommonFileDialogComboBoxItem
    {
        public CommonFileDialogComboBoxItem(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public class CommonFileDialogComboBox : CommonFileDialogControl
    {
        private int _selectedIndex = -1;

        public Collection<CommonFileDialogComboBoxItem> Items { get; } = new Collection<CommonFileDialogComboBoxItem>();

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                if (Bound is ComboBox box)
                    box.SelectedIndex = value;
            }
        }

        public event EventHandler SelectedIndexChanged;

        protected override Control CreateControl()
        {
            var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
            box.Items.AddRange(Items.Select(i => (object)i.Text).ToArray());
            box.SelectedIndex = SelectedIndex;
            box.SelectedIndexChanged += (_, e) =>
            {
                if (box.SelectedIndex == _selectedIndex) return;
                _selectedIndex = box.SelectedIndex;
                SelectedIndexChanged?.Invoke(this, e);
            };
            return box;
        }
    }

    public class CommonFileDialogGroupBox : CommonFileDialogControl
    {
        public CommonFileDialogGroupBox(string text)
        {
            Text = text;
        }

        public Collection<CommonFileDialogControl> Items { get; } = new Collection<CommonFileDialogControl>();

        protected override Control CreateControl()
        {
            var panel = new FlowLayoutPanel { AutoSize = true, Location = new System.Drawing.Point(6, 18) };
            foreach (var item in Items)
                panel.Controls.Add(item.Bind());
            var box = new GroupBox { Text = Text };
            box.Controls.Add(panel);
            box.Size = panel.PreferredSize + new System.Drawing.Size(12, 24);
            return box;
        }
    }
}
