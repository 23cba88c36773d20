using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Drawing;
using System.Linq;

namespace AIAEModelViewer.My;

/// <summary>
/// The pieces of VB's My namespace that Form1 reads.
/// </summary>
internal static class MyProject
{
	internal static class Application
	{
		/// <summary>
		/// The arguments after the program's own name.
		/// </summary>
		public static ReadOnlyCollection<string> CommandLineArgs => new ReadOnlyCollection<string>(Environment.GetCommandLineArgs().Skip(1).ToArray());
	}
}

/// <summary>
/// Window position and size, kept per user; (-1, -1) means nothing saved yet.
/// </summary>
internal sealed class MySettings : EvviRex.Utils.SavedSettingsBase
{
	[UserScopedSetting, DefaultSettingValue("-1, -1")]
	public Point WindowLocation { get => (Point)this["WindowLocation"]; set => this["WindowLocation"] = value; }

	[UserScopedSetting, DefaultSettingValue("862, 568")]
	public Size WindowSize { get => (Size)this["WindowSize"]; set => this["WindowSize"] = value; }
}

internal static class MySettingsProperty
{
	internal static MySettings Settings { get; } = (MySettings)SettingsBase.Synchronized(new MySettings());
}
