using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using EvviRex.scenProc.Messages;
using EvviRex.Utils;
using Xunit;

namespace EvviRex.Tests
{
    public class MessagesTests
    {
        [Fact]
        public void EveryMessageFamilyRoundTripsThroughTheParser()
        {
            var parser = new MessageParser();
            var sent = new WorkerMessage[]
            {
                new StartJob("7") { Script = @"C:\jobs\a.spc", MaximumDurationSeconds = 600, UserVariables = new[] { "TILE=1", "ZOOM=2" } },
                new LogMessage("7") { Message = "12:00 Information\tImportOGR|a.shp|*|*|NOREPROJ" },
                new CancelJob("7"), new ExitWorker("ALL"), new JobFailed("7"), new JobSucceeded("7"),
                new RunnerStarted("ALL"), new RunnerExited("ALL"), new WorkerIdle("7"), new WorkerExited("7"),
            };
            foreach (var m in sent)
            {
                // Parse takes the text and the topic separately. A round trip must keep the type,
                // the topic and the text as sent.
                var got = parser.Parse(m.ToString(), m.Topic);
                Assert.IsType(m.GetType(), got);
                Assert.Equal(m.Topic, got.Topic);
                Assert.Equal(m.ToString(), got.ToString());
            }
            // The fields are the script, the maximum duration and a count of user variables. A
            // duration of -1 is accepted, and a count of 0 gives an empty array.
            var job = (StartJob)parser.Parse("START_JOB|b.spc|-1|0", "3");
            Assert.Equal(("b.spc", -1, 0), (job.Script, job.MaximumDurationSeconds, job.UserVariables.Length));
        }

        [Fact]
        public void UnknownOrBrokenMessagesParseToNull()
        {
            var parser = new MessageParser();
            Assert.Null(parser.Parse("NO_SUCH_MESSAGE|x", "1"));
            // A duration that is not a number makes the whole message unparsable.
            Assert.Null(parser.Parse("START_JOB|a.spc|soon|0", "1"));
            // A count of 2 followed by only one variable is refused rather than read short.
            Assert.Null(parser.Parse("START_JOB|a.spc|10|2|only-one", "1"));
        }

        /// <summary>
        /// Binding port 0 lets the system pick an unused port. The listener is stopped so that the
        /// broker can bind that port.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void RunnerAndWorkerExchangeThroughTheBrokerOnThisMachine()
        {
            // xunit waits for every BackgroundWorker started under its context; the broker's never ends.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            // The runner (EvviRex.scenProc.BatchRunner) and worker (EvviRex.scenProcWorker) set up the broker and both ends on this address.
            Environment.SetEnvironmentVariable("EVVIREX_HOST_ADDRESS", "127.0.0.1");
            string ip = IpAddress.GetLocalIpAddress();
            int pubPort = FreePort(), subPort = FreePort();
            new MessageBroker(pubPort, subPort);
            // In NetMQ a leading ">" means connect, so both ends connect to the broker rather than
            // bind.
            var runner = new MessagePubSub(">tcp://" + ip, pubPort);
            var worker = new MessagePubSub(">tcp://" + ip, pubPort);
            var atRunner = new BlockingCollection<WorkerMessage>();
            var atWorker = new BlockingCollection<WorkerMessage>();
            runner.MessageReceived += m => atRunner.Add(m);
            worker.MessageReceived += m => atWorker.Add(m);
            // The empty topic makes the runner receive everything, its own messages included. The
            // worker hears only topic "5" and "ALL".
            runner.Subscribe(subPort, "", "");
            worker.Subscribe(subPort, "5", "ALL");
            try
            {
                // PUB/SUB drops what is sent before the subscription reaches the broker: resend until it arrives.
                WorkerMessage got = null;
                // 50 rounds of up to 200 ms give the subscription about 10 s to take hold.
                for (int i = 0; i < 50 && got == null; i++)
                {
                    // The job for topic 9 goes out every round, so its absence at the worker shows
                    // that topics are filtered.
                    runner.PublishMessage(new StartJob("9") { Script = "other.spc" });
                    runner.PublishMessage(new StartJob("5") { Script = "mine.spc", UserVariables = new[] { "A=1" } });
                    atWorker.TryTake(out got, 200);
                }
                var job = Assert.IsType<StartJob>(got);
                Assert.Equal(("5", "mine.spc", "A=1"), (job.Topic, job.Script, job.UserVariables[0]));

                worker.PublishMessage(new JobSucceeded("5"));
                WorkerMessage reply;
                // The runner hears its own StartJob messages too, so those are skipped until the
                // reply comes.
                do Assert.True(atRunner.TryTake(out reply, 5000), "runner got no reply");
                while (reply is StartJob);
                Assert.IsType<JobSucceeded>(reply);
                Assert.Equal("5", reply.Topic);
                Assert.DoesNotContain(atWorker, m => m.Topic == "9");
            }
            finally
            {
                runner.Close();
                worker.Close();
                NetMQ.NetMQConfig.Cleanup(false); // ends the broker and the receive loops
            }
        }
    }
}
