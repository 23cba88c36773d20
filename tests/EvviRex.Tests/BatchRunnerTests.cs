/*
 * Tests the batch runner's add-job dialog, job dispatch, requeueing, workflow groups and random
 * order without a network. Form fields and handlers are reached by reflection. A fake pub/sub
 * records every published message and raises received ones synchronously, so each step can be
 * asserted right after it happens.
 */
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using EvviRex.Autogen;
using EvviRex.scenProc.BatchRunner;
using EvviRex.scenProc.Messages;
using EvviRex.scenProcBatchRunner;
using Xunit;

namespace EvviRex.Tests
{
    public partial class BatchRunnerTests
    {
        /// <summary>
        /// Reads a private instance field by name; a renamed control makes GetField return null and
        /// the cast call fail.
        /// </summary>
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static List<Job> AddJobs(Action<AddJobForm> fill)
        {
            // An empty script is written at a full path in the current folder, and every job the
            // form returns must carry that path.
            string spc = Path.GetFullPath("batchrunner.spc");
            File.WriteAllText(spc, "");
            using var form = new AddJobForm();
            Field<TextBox>(form, "txtSPCFile").Text = spc;
            fill(form);
            // The Add button handler is invoked directly with a null sender; it must set
            // DialogResult.OK and fill form.Jobs.
            form.GetType().GetMethod("cmdAdd_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.All(form.Jobs, j => Assert.Equal(spc, j.Script));
            return form.Jobs;
        }

        [Fact]
        public void AddJobFormMakesJobsByAreaAndByNumber()
        {
            // LOD 9 tiles are 0.234375 x 0.17578125 degrees: this area touches 2 x 3 of them (none is water).
            var area = AddJobs(f =>
            {
                Field<RadioButton>(f, "optArea").Checked = true;
                Field<ComboBox>(f, "cmbTerrainLOD").SelectedItem = 9;
                Field<NumericUpDown>(f, "txtMinLat").Value = 52.0m;
                Field<NumericUpDown>(f, "txtMaxLat").Value = 52.3m;
                Field<NumericUpDown>(f, "txtMinLon").Value = 4.5m;
                Field<NumericUpDown>(f, "txtMaxLon").Value = 4.9m;
            });
            // Longitude 4.5 / 0.234375 = 19.2 and 4.9 / 0.234375 = 20.9 give columns 19 and 20.
            // Latitude 52.0 / 0.17578125 = 295.8 and 52.3 / 0.17578125 = 297.5 give rows 295 to
            // 297. That makes 2 x 3 = 6 jobs.
            Assert.Equal(6, area.Count);
            // The first box is column 19, row 295. Longitude runs from 19 x 0.234375 = 4.453125 to
            // 4.6875, and latitude from 295 x 0.17578125 = 51.85546875 to 52.03125, written as
            // minLon;maxLon;minLat;maxLat.
            Assert.Equal("4.453125;4.6875;51.85546875;52.03125", area[0].UserVariables[0]);
            foreach (var job in area)
            {
                // The second variable names the LOD tile whose extent is the job's box.
                var box = job.UserVariables[0].Split(';').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                var tile = TerrainLod.GetFromString(job.UserVariables[1]).Extends;
                Assert.Equal(11, job.UserVariables[1].Length);
                Assert.Equal(new[] { box[0], box[1], box[2], box[3] }, new[] { tile.Min.X, tile.Max.X, tile.Min.Y, tile.Max.Y });
            }

            var numbers = AddJobs(f =>
            {
                Field<RadioButton>(f, "optNumber").Checked = true;
                Field<NumericUpDown>(f, "txtMinNum").Value = 3;
                Field<NumericUpDown>(f, "txtMaxNum").Value = 5;
                Field<TextBox>(f, "txtPrefix").Text = "tile_";
                Field<TextBox>(f, "txtSuffix").Text = ".shp";
            });
            // The number range is inclusive, and each job has one user variable made of prefix,
            // number and suffix.
            Assert.Equal(new[] { "tile_3.shp", "tile_4.shp", "tile_5.shp" }, numbers.Select(j => j.UserVariables.Single()));
        }

        /// <summary>
        /// Sent keeps every published message so a test can inspect the last StartJob. Receive
        /// plays a worker's message into the runner at once.
        /// </summary>
        private class FakePubSub : IMessagePubSub
        {
            public event WorkerMessageReceived MessageReceived;
            public readonly List<WorkerMessage> Sent = new();
            public void Subscribe(int subPort, string topic = "", string topic2 = "") { }
            public void PublishMessage(WorkerMessage message) => Sent.Add(message);
            public void Receive(WorkerMessage message) => MessageReceived(message);
        }

        [Fact]
        public void FailedJobsAreRequeuedUpToTheLimitAndStrangersDoNotBreakTheRunner()
        {
            var settings = scenProcBatchRunnerSettings.Default;
            settings.AutoRequeueFailed = true;
            settings.RequeueCount = 1;
            settings.AutoSaveLogs = false;
            var ps = new FakePubSub();
            var runner = new BatchRunner(ps);
            runner.AddJob(new Job { Script = "a.spc" });
            // The idle message registers worker 1, so the runner has a worker before processing
            // starts.
            ps.Receive(new WorkerIdle("1"));
            runner.ToggleProcessing(true);

            runner.CheckIdleWorkers();
            Assert.Equal("a.spc", Assert.IsType<StartJob>(ps.Sent.Last()).Script);
            ps.Receive(new LogMessage("1") { Message = "step failed" });
            ps.Receive(new JobFailed("1"));
            // RequeueCount 1 allows one retry. The first failure marks its record Requeued, puts
            // the job back in the queue, and attaches the earlier log line to that record.
            Assert.Equal((JobStatus.Requeued, 1, 1), (runner.JobsDone[0].Status, runner.JobsQueue.Count, runner.JobsRequeued));
            Assert.Equal("step failed", runner.JobsDone[0].Log.Single());

            // Processing is switched on again before the retry is handed out. The second failure
            // uses up the limit, so the new record is Failed and the queue is empty.
            runner.ToggleProcessing(true);
            runner.CheckIdleWorkers();
            ps.Receive(new JobFailed("1"));
            Assert.Equal((JobStatus.Failed, 0, 1), (runner.JobsDone[1].Status, runner.JobsQueue.Count, runner.JobsFailed));

            // A worker the runner gave no job reports a result: nothing is recorded, the runner goes on.
            ps.Receive(new JobSucceeded("99"));
            // Worker 99 is added only once it reports idle, which is why two workers are counted.
            ps.Receive(new WorkerIdle("99"));
            Assert.Equal(2, runner.JobsDone.Count);
            Assert.Equal(2, runner.Workers.Count);
        }

        [Fact]
        public void ProcessOnceScriptRunsOnceInTheNextGroup()
        {
            var workflow = new Workflow();
            workflow.AddScript(new WorkflowScript("once.spc") { ProcessOnlyOnce = true });
            workflow.AddTile("0120");
            workflow.AddGroup(new WorkflowGroup(workflow.GetScripts()));
            workflow.AddTile("0121");
            workflow.AddTile("0122");
            workflow.ActivateGroup(0);

            var batches = new List<bool>();
            for (int i = 0; i < 4; i++)
            {
                // ProcessFinishedTiles is called four times with the same flags, and only whether
                // each call produced jobs is recorded.
                workflow.ProcessFinishedTiles(false, true, out List<Job> jobs, out bool _);
                batches.Add(jobs.Count > 0);
            }

            // one batch in each group, then nothing is left
            Assert.Equal(new[] { true, true, false, false }, batches);
        }

        [Fact]
        public void RandomOrderCanPickTheLastQueuedJob()
        {
            var ps = new FakePubSub();
            var runner = new BatchRunner(ps) { ProcessRandomOrder = true };
            ps.Receive(new WorkerIdle("1"));
            var picked = new HashSet<string>();
            for (int i = 0; i < 40; i++)
            {
                runner.ClearJobsQueue();
                runner.AddJob(new Job { Script = "first.spc" });
                runner.AddJob(new Job { Script = "last.spc" });
                // AssignNoJob frees the worker each round, so CheckIdleWorkers hands out one of
                // the two queued jobs. Its StartJob is then the last message sent.
                runner.Workers[0].AssignNoJob();
                runner.ToggleProcessing(true);
                runner.CheckIdleWorkers();
                picked.Add(((StartJob)ps.Sent.Last()).Script);
            }
            // Both scripts must be picked at least once in 40 rounds. If each pick were an even
            // choice, one script would be missed with probability 2 in 2^40.
            Assert.Contains("last.spc", picked);
            Assert.Contains("first.spc", picked);
        }
    }
}
