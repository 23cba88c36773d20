/*
 * Shows the event log control in a real form and feeds it messages in two ways. One is through the
 * shared EventDistributor hub, from a sender that also raises object-change events. The other is
 * calling OnEventLogMessages directly. The grid's third column holds the message text. Each test
 * unregisters what it registered so the singleton hub does not hold them afterwards.
 */
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using Xunit;
using Log = EvviRex.EventLog.EventLog;

namespace EvviRex.Tests
{
    public class EventLogTests
    {
        private class Sender : ITransmitEventLogMessages, ITransmitObjectChanged
        {
            public event EventLogMessages EventLogMessages;
            public event ObjectChanged ObjectChanged;
            /// <summary>
            /// Each tuple becomes one message from step "step" with a fixed time, and all of them
            /// are delivered as one list.
            /// </summary>
            public void Send(params (string text, EventLogLevel level)[] log) =>
                EventLogMessages?.Invoke(log.Select(l => new EventLogMessage(l.text, "step", new DateTime(2024, 1, 2, 13, 4, 5), l.level, "")).ToList());
            public void Change(ObjectChangeLevel level) => ObjectChanged?.Invoke(level, null, this, "");
        }

        /// <summary>
        /// The grid and the filter combo box are found as the only ones of their kind among the
        /// control's children.
        /// </summary>
        private static (Form form, Log log, EventDistributor hub, DataGridView grid, ToolStripComboBox filter) Show()
        {
            var log = new Log { Dock = DockStyle.Fill };
            var hub = EventDistributor.Instance; // the hub the control registered on
            var form = new Form();
            form.Controls.Add(log);
            form.Show();
            return (form, log, hub, log.Controls.OfType<DataGridView>().Single(),
                log.Controls.OfType<ToolStrip>().Single().Items.OfType<ToolStripComboBox>().Single());
        }

        private static string[] Shown(DataGridView grid) =>
            grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value).ToArray();

        [Fact]
        public void ShowsMessagesFromTheHubRaisesTheHighestLevelAndClearsOnAClear()
        {
            var (form, log, hub, grid, _) = Show();
            using (form)
            {
                var levels = new List<EventLogLevel>();
                // The event fires only when the highest level seen rises: Information, Warning,
                // Error. The later Warning raises nothing.
                log.HighestEventLevelChanged += levels.Add;
                var sender = new Sender();
                hub.RegisterComponent(sender);
                sender.Send(("read a.shp", EventLogLevel.Information));
                sender.Send(("no height", EventLogLevel.Warning), ("bad ring", EventLogLevel.Error), ("more", EventLogLevel.Warning));
                // Lets queued window messages run before the grid is read.
                Application.DoEvents();
                Assert.Equal(new[] { "read a.shp", "no height", "bad ring", "more" }, Shown(grid));
                Assert.Equal(new List<EventLogLevel> { EventLogLevel.Information, EventLogLevel.Warning, EventLogLevel.Error }, levels);

                // A new-object change keeps the rows; only a Clear empties the grid.
                sender.Change(ObjectChangeLevel.NewObject);
                Assert.Equal(4, grid.RowCount);
                sender.Change(ObjectChangeLevel.Clear);
                Assert.Equal(0, grid.RowCount);
                hub.UnRegisterComponent(sender);
                hub.UnRegisterComponent(log);
            }
        }

        [Fact]
        public void FilterShowsOneLevelAndSaveWritesEveryEntry()
        {
            var (form, log, hub, grid, filter) = Show();
            using (form)
            {
                var when = new DateTime(2024, 1, 2, 13, 4, 5);
                log.OnEventLogMessages(new List<EventLogMessage>
                {
                    new("i", "s", when, EventLogLevel.Information, ""),
                    new("w", "s", when, EventLogLevel.Warning, ""),
                    new("e", "s", when, EventLogLevel.Error, ""),
                });
                var seen = new Dictionary<string, string[]>();
                // Info, Warning and Error each show only their own level, while Any shows all
                // three in arrival order.
                foreach (string item in new[] { "Info", "Warning", "Error", "Any" })
                {
                    filter.SelectedItem = item;
                    seen[item] = Shown(grid);
                }
                Assert.Equal(new[] { "i" }, seen["Info"]);
                Assert.Equal(new[] { "w" }, seen["Warning"]);
                Assert.Equal(new[] { "e" }, seen["Error"]);
                Assert.Equal(new[] { "i", "w", "e" }, seen["Any"]);

                string file = Path.GetTempFileName();
                filter.SelectedItem = "Error";
                // The filter is on Error, yet the file holds all three entries. Each line is time,
                // step, level and message separated by tabs, with two tabs before the message on
                // the Warning and Error lines.
                log.WriteEventLogToFile(file);
                string time = when.ToShortTimeString();
                Assert.Equal(new[] { $"{time}\ts\tInformation\ti", $"{time}\ts\tWarning\t\tw", $"{time}\ts\tError\t\te" }, File.ReadAllLines(file));
                File.Delete(file);
                hub.UnRegisterComponent(log);
            }
        }
    }
}
