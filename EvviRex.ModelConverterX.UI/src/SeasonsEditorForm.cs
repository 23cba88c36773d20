using EvviRex.Object.DataModel;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// Edits a packed season string (see SeasonSettings): per season whether it is used and its first
	/// and last day of the year. Opened with a model, OK writes the result into its SeasonSettings.
	/// </summary>
	public class SeasonsEditorForm : Form
	{
		/// <summary>
		/// This order ties each row of controls to its season. The three control arrays share the
		/// same index.
		/// </summary>
		private static readonly Season[] Seasons = { Season.Spring, Season.Summer, Season.Fall, Season.Winter, Season.HeavyWinter };
		private readonly ObjectModel _objectModel;
		private readonly CheckBox[] _active = new CheckBox[Seasons.Length];
		private readonly NumericUpDown[] _start = new NumericUpDown[Seasons.Length];
		private readonly NumericUpDown[] _end = new NumericUpDown[Seasons.Length];

		public SeasonsEditorForm()
		{
			Text = "Seasons";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			AutoSize = true;
			var table = new TableLayoutPanel { ColumnCount = 3, AutoSize = true, Dock = DockStyle.Fill };
			for (int i = 0; i < Seasons.Length; i++)
			{
				_active[i] = new CheckBox { Text = Seasons[i].ToString(), AutoSize = true };
				// Days run from 1 to 365. There is no day 366.
				_start[i] = new NumericUpDown { Minimum = 1, Maximum = 365 };
				_end[i] = new NumericUpDown { Minimum = 1, Maximum = 365 };
				table.Controls.AddRange(new Control[] { _active[i], _start[i], _end[i] });
			}
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			// Only a form opened with a model writes back here. Otherwise the caller reads
			// SeasonSetting after OK.
			ok.Click += (s, e) => { if (_objectModel != null) _objectModel.SeasonSettings = new SeasonSettings(SeasonSetting); };
			table.Controls.AddRange(new Control[] { new Label(), ok, cancel });
			Controls.Add(table);
			AcceptButton = ok;
			CancelButton = cancel;
			// This fills the controls with the default seasons. The model constructor runs
			// afterwards and overwrites them.
			SeasonSetting = new SeasonSettings().GetSettingsString();
		}

		public SeasonsEditorForm(ObjectModel objectModel) : this()
		{
			_objectModel = objectModel;
			SeasonSetting = objectModel.SeasonSettings.GetSettingsString();
		}

		/// <summary>
		/// The packed season string shown; an empty or unreadable one shows the default seasons.
		/// </summary>
		public string SeasonSetting
		{
			get
			{
				// The string is rebuilt from the controls on every read, so it always reflects
				// what is shown.
				var settings = new SeasonSettings();
				for (int i = 0; i < Seasons.Length; i++)
					settings.SetSeason(Seasons[i], _active[i].Checked, (int)_start[i].Value, (int)_end[i].Value);
				return settings.GetSettingsString();
			}
			set
			{
				SeasonSettings settings;
				try { settings = new SeasonSettings(value); }
				catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is NullReferenceException) { settings = new SeasonSettings(); }
				for (int i = 0; i < Seasons.Length; i++)
				{
					_active[i].Checked = settings.IsActive(Seasons[i]);
					// NumericUpDown throws when Value falls outside its range, so days are clamped
					// first. Day 0 becomes 1 and 366 becomes 365.
					_start[i].Value = Math.Max(1, Math.Min(365, settings.GetStartDay(Seasons[i])));
					_end[i].Value = Math.Max(1, Math.Min(365, settings.GetEndDay(Seasons[i])));
				}
			}
		}
	}
}
