namespace EvviRex.Utils;

/// <summary>
/// Normally, a tool's size and position on the screen start in the middle, but saving them can be desirable. FormMemory remembers each tool's last position and size.
/// </summary>
public class FormMemory : Form
{
	private struct FormState
	{
		public Point Location;
		public Size Size;
		public bool Maximized;
		public float DisplayScale;
	}

	private int FixedXSize { get; set; }
	private int FixedYSize { get; set; }

	protected FormMemory()
	{
		this.Load += this.FormMemory_Load;
		this.FormClosing += this.FormMemory_FormClosing;
	}

	/// <summary>
	/// When the window size is fixed, set fixedXSize and fixedYSize to be other than 0.
	/// </summary>
	/// <param name="fixedXSize">Width (set to 0 to enable horizontal resizing)</param>
	/// <param name="fixedYSize">Height (set to 0 to enable vertical resizing)</param>
	protected FormMemory(int fixedXSize, int fixedYSize)
	{
		this.FixedXSize = fixedXSize;
		this.FixedYSize = fixedYSize;
		this.Load += this.FormMemory_Load;
		this.FormClosing += this.FormMemory_FormClosing;
	}

	private void FormMemory_Load(object? sender, EventArgs e)
	{
		string s = UtilsSettings.Default.FormState;

		// Saved state is restored only while its rectangle is still visible on some screen, so
		// otherwise the window keeps its default place.
		if(this.GetStateDict(s) is Dictionary<string, FormState> m &&
			m.ContainsKey(this.Name) &&
			MultiMonitor.IsVisibleOnAnyScreen(new Rectangle(m[this.Name].Location, m[this.Name].Size)))
		{
			this.Location = m[this.Name].Location;

			// Saved size is rescaled from the scale stored with it: saved 800x600 at 1.0, loaded
			// at 1.5, gives 1200x900.
			double fsmod = DpiScaling.GetDpiScalingFactor(this) / m[this.Name].DisplayScale;
			var baseSize = m[this.Name].Size;

			this.Size = new(Convert.ToInt32(baseSize.Width * fsmod), Convert.ToInt32(baseSize.Height * fsmod));

			if(m[this.Name].Maximized)
				this.WindowState = FormWindowState.Maximized;
		}

		// Fixed sizes are scaled before pinning minimum and maximum; an axis left at 0 stays
		// resizable.
		if(FixedXSize > 0 || FixedYSize > 0)
		{
			float dpiscale = DpiScaling.GetDpiScalingFactor(this);

			int fx = Convert.ToInt32(FixedXSize * dpiscale);
			int fy = Convert.ToInt32(FixedYSize * dpiscale);
			this.MinimumSize = new(FixedXSize > 0 ? fx : 0, FixedYSize > 0 ? fy : 0);
			this.MaximumSize = new(FixedXSize > 0 ? fx : int.MaxValue, FixedYSize > 0 ? fy : int.MaxValue);
		}
	}

	private void FormMemory_FormClosing(object? sender, FormClosingEventArgs e)
	{
		string s = UtilsSettings.Default.FormState;
		var m = this.GetStateDict(s) ?? [];

		FormState fs = new()
		{
			Maximized = this.WindowState == FormWindowState.Maximized
		};

		// While maximized the window's size is not its normal size, so the last stored normal
		// bounds and scale are kept.
		if(fs.Maximized && m.ContainsKey(this.Name))
		{
			fs.Size = m[this.Name].Size;
			fs.Location = m[this.Name].Location;
			fs.DisplayScale = m[this.Name].DisplayScale;
		}
		else
		{
			fs.Size = this.Size;
			fs.Location = this.Location;
			fs.DisplayScale = DpiScaling.GetDpiScalingFactor(this);
		}

		m[this.Name] = fs;
		SaveStateDict(m);
	}

	/// <summary>
	/// Convert the string read from settings to a Dictionary.
	/// </summary>
	private Dictionary<string, FormState> GetStateDict(string formState)
	{
		Dictionary<string, FormState> dict = [];

		// Each entry is name;x;y;width;height;maximized;scale, ended by '|'. Shorter entries fall
		// back to current size, not maximized and current scale; a repeated name makes Add throw.
		foreach(string tool in formState.Split('|', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] parts = tool.Split(';');
			FormState fs = new()
			{
				Location = new(Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]))
			};
			fs.Size = parts.Length <= 3 ? this.Size : new(Convert.ToInt32(parts[3]), Convert.ToInt32(parts[4]));
			fs.Maximized = parts.Length > 5 && Convert.ToBoolean(parts[5]);
			fs.DisplayScale = parts.Length > 6 ? Convert.ToSingle(parts[6]) : DpiScaling.GetDpiScalingFactor(this);

			dict.Add(parts[0], fs);
		}

		return dict;
	}

	/// <summary>
	/// Convert the settings Dictionary to a string and save it to the properties.
	/// </summary>

	private static void SaveStateDict(Dictionary<string, FormState> dict)
	{
		string s = string.Empty;

		foreach(var kvp in dict)
			s += $"{kvp.Key};{kvp.Value.Location.X};{kvp.Value.Location.Y};{kvp.Value.Size.Width};{kvp.Value.Size.Height};{kvp.Value.Maximized};{kvp.Value.DisplayScale}|";

		UtilsSettings.Default.FormState = s;
	}
}
