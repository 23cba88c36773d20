using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using AIAEModelViewer;
using EvviRex.Interfaces.Events;
using Xunit;

namespace EvviRex.Tests;

/// <summary>
/// The model viewer (AIAEModelViewer) as its start runs it: Form1 with the command-line arguments, read on the
/// reader's worker, shown in the renderer under Xvfb.
/// </summary>
public class ModelViewerTests
{
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.Object.Reader");

    /// <summary>
    /// Collects every batch of log messages the distributor delivers; the failing-file test waits
    /// until one of them is an Error.
    /// </summary>
    private class LogCollector : IReceiveEventLogMessages
    {
        public readonly List<EventLogMessage> Messages = [];
        public void OnEventLogMessages(List<EventLogMessage> logMessages) => Messages.AddRange(logMessages);
    }

    /// <summary>
    /// Shows Form1 started with the given arguments and pumps messages until done() or 30 s.
    /// </summary>
    private static void RunViewer(string[] args, Action<Form1> before, Func<Form1, bool> done, Action<Form1> check)
    {
        // The distributor is reset before and after each run, so handlers registered by earlier
        // tests never receive this form's events and this test's handlers never reach later tests.
        using var context = new TestThreadContext();
        EventDistributor.ResetInstance();
        try
        {
            using var form = new Form1();
            form.CommandLineArgs = new ReadOnlyCollection<string>(args);
            before(form);
            form.Show();
            var watch = Stopwatch.StartNew();
            // The form runs on the test thread, so messages are pumped here. After 30 s the loop
            // gives up and check still runs, failing on its own assertion instead of hanging.
            while (!done(form) && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            check(form);
        }
        finally
        {
            EventDistributor.ResetInstance();
        }
    }

    private static string Label(Form form, string name) => form.Controls.OfType<StatusStrip>().Single().Items[name].Text;

    [Fact]
    public void ModelOnTheCommandLineIsShownWithItsLodStatistics()
    {
        // Named as typed in its own folder (a bare name has no parent folders to search for a cfg).
        string folder = Environment.CurrentDirectory;
        // The current directory is process-wide, so it is restored in finally even when the run
        // fails.
        Environment.CurrentDirectory = Data;
        try
        {
            ShowQuad9();
        }
        finally
        {
            Environment.CurrentDirectory = folder;
        }
    }

    private static void ShowQuad9()
    {
        RunViewer(["quad9.mdl"], _ => { },
            form => Label(form, "ToolStripStatusLabel6_ModelInfo") != "no model",
            form =>
            {
                Assert.Equal("quad9.mdl", Label(form, "ToolStripStatusLabel6_ModelInfo"));
                Assert.Equal("1 LODs", Label(form, "ToolStripStatusLabel2_LodCounter"));

                // Show LOD Info opens Dialog1 modally: a timer reads and closes it.
                string text = null;
                // PerformClick blocks until the modal Dialog1 closes. The dialog's own message
                // loop fires this timer, so text is set before the asserts run. If no dialog ever
                // opens, text stays null and Contains fails.
                using var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (_, _) =>
                {
                    Dialog1 dialog = Application.OpenForms.OfType<Dialog1>().FirstOrDefault();
                    // The timer can tick before the dialog has opened.
                    if (dialog == null) return;
                    text = dialog.TextBox1.Text;
                    dialog.Close();
                };
                timer.Start();
                form.Controls.OfType<StatusStrip>().Single().Items["ToolStripStatusLabel3_LodInfo"].PerformClick();
                Assert.Contains("LOD:         100", text);
                Assert.Contains("Triangles:   2", text);
            });
    }

    [Fact]
    public void LiveryOnTheCommandLineIsAppliedAndSentAsATextureReload()
    {
        var levels = new List<ObjectChangeLevel>();
        // The handler is attached in before, ahead of Show, so the change raised while the
        // command-line model loads is not missed.
        RunViewer([Path.Combine(Data, "quad.obj"), "red"], form => form.ObjectChanged += (level, _, _, _) => levels.Add(level),
            _ => levels.Count > 0,
            _ => Assert.Equal(ObjectChangeLevel.MaterialChangedTextureReload, Assert.Single(levels)));
    }

    [Fact]
    public void FileThatIsNoModelIsLoggedAndLeavesNoModel()
    {
        string file = Path.Combine(Path.GetTempPath(), "viewer_notes.tmp");
        // Text that no reader accepts, so loading must log an error and leave the status at "no
        // model".
        File.WriteAllText(file, "not a model");
        var log = new LogCollector();
        RunViewer([file], _ => EventDistributor.Instance.RegisterComponent(log),
            _ => log.Messages.Any(m => m.Level == EventLogLevel.Error),
            form =>
            {
                Assert.Contains(log.Messages, m => m.Level == EventLogLevel.Error && m.Message == "No reader supports reading object: " + file);
                Assert.Equal("no model", Label(form, "ToolStripStatusLabel6_ModelInfo"));
            });
    }
}
