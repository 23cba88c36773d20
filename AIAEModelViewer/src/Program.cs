using System;
using System.Windows.Forms;
using AIAEModelViewer.My;

namespace AIAEModelViewer;

/// <summary>
/// The start the VB application framework gave: runs Form1 (which reads the command line through
/// My) and saves My.Settings on exit.
/// </summary>
internal static class Program
{
	[STAThread]
	private static void Main()
	{
		Application.Run(new Form1());
		MySettingsProperty.Settings.Save();
	}
}
