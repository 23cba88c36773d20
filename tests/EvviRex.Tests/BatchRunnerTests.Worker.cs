/*
 * Drives a scenProc worker in two ways. The first uses an in-memory pub/sub whose Send raises the
 * worker's handler on the calling thread. The second is end to end: a NetMQ broker on loopback
 * ports carries messages while a BatchRunner hands two scripts to the worker and collects their
 * status and logs. Both tests set the shared experimental-steps setting back to false afterwards,
 * because the worker turns it on.
 */
using System.Threading;
using EvviRex.scenProc.BatchRunner;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Messages;
using EvviRex.scenProc.Processor;
using EvviRex.scenProcBatchRunner;
using EvviRex.Utils;
using Xunit;

namespace EvviRex.Tests
{
    public partial class BatchRunnerTests
    {
        /// <summary>
        /// Subscribe and PublishMessage do nothing. Send calls the worker's subscribed handler
        /// synchronously, so each message is fully handled before Send returns.
        /// </summary>
        private class LocalPubSub : IMessagePubSub
        {
            public event WorkerMessageReceived MessageReceived;
            public void Subscribe(int subPort, string topic = "", string topic2 = "") { }
            public void PublishMessage(WorkerMessage message) { }
            public void Send(WorkerMessage message) => MessageReceived(message);
        }

        [Fact]
        public void IdleWorkerQuitsWithoutRestartAfterACancel()
        {
            var ps = new LocalPubSub();
            try
            {
                var worker = new scenProcWorker.Worker(new SceneryProcessor(), ps, 0);
                // A cancel arrives with no job running, then an exit: the worker must stop and not
                // ask to be restarted.
                ps.Send(new CancelJob("ALL"));
                ps.Send(new ExitWorker("ALL"));
                Assert.False(worker.Alive);
                Assert.False(worker.Restart);
            }
            finally
            {
                scenProcDataModelSettings.Default.UseExperimentalSteps = false;
            }
        }

        [Fact]
        public void RunnerHandsScriptsToAWorkerOverLoopbackAndShowsResultsWithLogs()
        {
            // xunit waits for every BackgroundWorker started under its context; the broker's never ends.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            Environment.SetEnvironmentVariable("EVVIREX_HOST_ADDRESS", "127.0.0.1");
            string ip = IpAddress.GetLocalIpAddress();
            // Port 0 makes the OS pick a free port, which is released at once and reused as the
            // publish port. The subscribe port is simply the next number.
            var ports = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            ports.Start();
            int pubPort = ((System.Net.IPEndPoint)ports.LocalEndpoint).Port, subPort = pubPort + 1;
            ports.Stop();
            var settings = scenProcBatchRunnerSettings.Default;
            // A failed job must stay Failed for the status assertion below, and no logs are
            // written to disk.
            settings.AutoRequeueFailed = false;
            settings.AutoSaveLogs = false;
            string dir = Path.Combine(Path.GetTempPath(), "batchrunner" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string ok = Path.Combine(dir, "ok.spc"), fail = Path.Combine(dir, "fail.spc");
            // CreateTestPoint is experimental: the worker turns those steps on.
            File.WriteAllText(ok, "CreateTestPoint|5.001;52.001\nExportOGR|*|GeoJSON|" + Path.Combine(dir, "@0@.geojson") + "|pts\n");
            File.WriteAllText(fail, "ImportFoo|x\n");

            new MessageBroker(pubPort, subPort);
            // The '>' prefix makes the NetMQ socket connect rather than bind.
            var runnerPs = new MessagePubSub(">tcp://" + ip, pubPort);
            runnerPs.Subscribe(subPort, "", "");
            var runner = new BatchRunner(runnerPs);
            string cwd = Environment.CurrentDirectory; // the processor changes into the script's folder
            try
            {
                new scenProcWorker.Worker(new SceneryProcessor(), new MessagePubSub(">tcp://" + ip, pubPort), subPort);
                // The worker's first idle message may go before the runner's subscription is through;
                // each RunnerStarted gets an idle reply, so all replies are in before jobs go out.
                for (int i = 0; i < 10 && runner.Workers.Count == 0; i++)
                {
                    runnerPs.PublishMessage(new RunnerStarted("ALL"));
                    Thread.Sleep(1000);
                }
                runner.AddJob(new Job { Script = ok, UserVariables = { "tile1" } });
                runner.AddJob(new Job { Script = fail });
                runner.ToggleProcessing(true);
                // Waits up to 300 x 100 ms for both jobs to leave Queued. CheckIdleWorkers is what
                // hands the next queued job to a free worker.
                for (int i = 0; i < 300 && runner.JobsDone.Count(j => j.Status != JobStatus.Queued) < 2; i++)
                {
                    runner.CheckIdleWorkers();
                    Thread.Sleep(100);
                }
                // With one worker the jobs finish in the order they were added, so the good script
                // comes first. The unknown step ImportFoo fails the second.
                Assert.Equal(new[] { JobStatus.Succeeded, JobStatus.Failed }, runner.JobsDone.Select(j => j.Status).ToArray());
                Assert.True(File.Exists(Path.Combine(dir, "tile1.geojson")));
                Assert.Contains(runner.JobsDone[0].Log, l => l.Contains("Created test point at 5.001 52.001"));
                Assert.Contains(runner.JobsDone[1].Log, l => l.Contains("Error") && l.Contains("Failed to find processing step ImportFoo"));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                scenProcDataModelSettings.Default.UseExperimentalSteps = false;
                runnerPs.Close();
                NetMQ.NetMQConfig.Cleanup(false); // ends the broker and the receive loops
            }
        }
    }
}
