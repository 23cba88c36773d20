using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Messages;
using EvviRex.scenProc.Processor;
using EvviRex.Utils.FS;
using EvviRex.Object.Writer;
using EvviRex.Utils;


namespace EvviRex.scenProcWorker
{
    /// <summary>
    /// Encapsulates the processing of a scenario on the local machine
    /// </summary>
    public class Worker : IReceiveEventLogMessages
    {
        private readonly ISceneryProcessor _processor;
        private EventLogLevel _highestMessageLevel;
        private readonly IMessagePubSub _pubSub;
        private BackgroundWorker _bwProcessor;
        private readonly int _id;
        public bool Alive { get; private set; }
        public bool Restart { get; private set; }
        private System.Timers.Timer _timeoutTimer;
        /// <summary>
        /// Bundles the script path and batch variables so both pass through the single argument of
        /// RunWorkerAsync.
        /// </summary>
        private struct BwProcessorArguments
        {
            public string Filename;
            public string[] Variables;
        }

        /// <summary>
        /// Constructor for Worker class
        /// </summary>
        /// <param name="proc">Processor object that processes scenery</param>
        /// <param name="ps">PubSub handling communication to the runner</param>
        /// <param name="subPort">Port the worker will listen to for incoming messages</param>
        public Worker(ISceneryProcessor proc, IMessagePubSub ps, int subPort)
        {
            _processor = proc;
            Alive = true;
            // The process id serves as the worker's identity in every published message and as its
            // subscription topic.
            _id = Process.GetCurrentProcess().Id;
            Console.WriteLine($@"Subscribing to runner at port {subPort}");
            _pubSub = ps;
            _pubSub.Subscribe(subPort, _id.ToString(),"ALL");
            _pubSub.MessageReceived += _pubSub_MessageReceived;

            InitializeTimer();
            InitialiseLibraries();
            CheckSettings();
            SetupProcessor();
            EventDistributor.Instance.RegisterComponent(this);
            
            TempFolder.EnsureExists("", false);

            // The pause lets the subscription settle before the first idle message, so the
            // runner's reply is not missed.
            System.Threading.Thread.Sleep(500);
            SendWorkerIdle();
        }

        private void InitializeTimer()
        {
            _timeoutTimer = new System.Timers.Timer();
            _timeoutTimer.Enabled = false;
            _timeoutTimer.Elapsed += _timeoutTimer_Elapsed;
        }

        /// <summary>
        /// This runs on a timer thread. Restart is set only when a job was actually running; an
        /// idle worker ignores a late tick.
        /// </summary>
        private void _timeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // We've run out of patience. Send a cancel, which will also force a restart of the worker
            if (this._bwProcessor.IsBusy)
            {
                CancelJob(true, false);
                Restart = true;
            }
        }

        /// <summary>
        /// Used to clean up the temporary objects once the simulation is completed
        /// </summary>
        public void Cleanup()
        {
            TempFolder.Remove("");
            SendWorkerExited();
        }


        /// <summary>
        /// Set up the processor to run on a background worker
        /// </summary>
        private void SetupProcessor()
        {
            _bwProcessor = new BackgroundWorker();
            _bwProcessor.DoWork += _bwProcessor_DoWork;
        }


        /// <summary>
        /// Dowork method, executes the process of script related to this scenProcWorker
        /// </summary>
        /// <param name="sender">Object that sent the message</param>
        /// <param name="e">Doworkeventargs containing the arguments for this process</param>
        private void _bwProcessor_DoWork(object sender, DoWorkEventArgs e)
        {
            var arguments = (BwProcessorArguments) e.Argument;
            // Reset per job so an error from the previous job does not mark this one failed.
            _highestMessageLevel = EventLogLevel.None;
            try
            {
                Console.WriteLine("==================================================================\n");
                Console.WriteLine(@"Starting job: " + arguments.Filename);
                // Variables from the previous job are cleared before the new set is applied, so
                // none leak across jobs.
                _processor.CleanBatchVariables();
                _processor.SetBatchVariables(arguments.Variables);
                _processor.ProcessConfig(arguments.Filename, null);
                // The timer is stopped only on normal completion; on an exception it keeps running
                // and a later tick finds the worker idle and does nothing.
                _timeoutTimer.Enabled = false;
                Console.WriteLine(@"Job done: " + arguments.Filename);
                Console.WriteLine("==================================================================\n");
            }
            catch (Exception err)
            {
                OnEventLogMessage(err.ToString(),
                   "scenProcWorker",
                   DateTime.Now,
                   EventLogLevel.Error,
                   string.Empty);
                // The exception is logged first, then the level is set explicitly so failure is
                // reported even if logging did not raise it.
                _highestMessageLevel = EventLogLevel.Error;
            }

            // Now we know if the process was sucessful or not. Tell the runner.
            if (_highestMessageLevel == EventLogLevel.Error)
            {
                SendWorkerJobFailed();
            }
            else
            {
                SendWorkerJobSucceeded();
            }
        }

        /// <summary>
        /// Message receiving handler for this worker
        /// </summary>
        /// <param name="message">Message received, contains the message and the sender</param>
        private void _pubSub_MessageReceived(WorkerMessage message)
        {
            switch (message)
            {
                // A runner that starts after this worker learns of it through the reply.
                case RunnerStarted _:
                    SendWorkerIdle();
                    break;
                case RunnerExited _:
                    Console.WriteLine("Runner has existed, worker will stop as well.");
                    // Exit is forced whether or not a job is running, so Alive turns false and the
                    // main loop ends.
                    CancelJob(false, true);
                    break;
                case ExitWorker _:
                    Console.WriteLine("Received command to quit.");
                    CancelJob(false, true);
                    break;
                case StartJob s:
                {
                    var running = new BwProcessorArguments {Filename = s.Script, Variables = s.UserVariables};
                    // The timer is armed before the busy check in StartJob, so a rejected job
                    // still rearms the timer of the running one.
                    SetTimeout(s.MaximumDurationSeconds);
                    StartJob(running);
                    break;
                }
                // An explicit cancel requests a restart only when a job was busy, since the worker
                // only exits then; an idle worker stays alive without Restart set.
                case CancelJob _:
                    if (_bwProcessor.IsBusy)
                    {
                        Restart = true;
                    }
                    CancelJob(false, false);
                    break;
            }
        }

        /// <summary>
        /// Sets up the timeout timer to make sure jobs aren't too long
        /// </summary>
        /// <param name="duration">Timeout duration, or 0 when there is no timeout</param>
        private void SetTimeout(int duration)
        {
            // Duration is in seconds; for example 90 gives an interval of 90000 ms. Zero or
            // negative disables the timeout.
            if (duration > 0)
            {
                _timeoutTimer.Interval = duration * 1000;
                _timeoutTimer.Enabled = true;
            } 
            else
            {
                _timeoutTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Initialize the libraries used in the application
        /// </summary>
        private void InitialiseLibraries()
        {
            Gdal.Initialize();
        }

        /// <summary>
        /// Check to see if the libraries used have their settings in order
        /// </summary>
        private void CheckSettings()
        {
            var fSettings = new FsUtilsSettingsWrapper();
            FsUtilsSettingsWrapper.AutoDetectSettings();
            var oSettings = new ObjectWriterSettingsWrapper();
            ObjectWriterSettingsWrapper.AutoDetectSettings();
            
            // Experimental processing steps are always enabled for jobs run by this worker.
            scenProcDataModelSettings.Default.UseExperimentalSteps = true;
            // The processor listed its steps before this: it lists them again with the experimental ones.
            EventDistributor.Instance.OnTriggerConfigurationReload(ConfigurationChange.ReloadSteps);
        }
		
        /// <summary>
        /// Send an idle message
        /// </summary>
        private void SendWorkerIdle()
        {
            _pubSub.PublishMessage(new WorkerIdle(_id.ToString()));
        }

        /// <summary>
        /// Send a message that the worker exited
        /// </summary>
        private void SendWorkerExited()
        {
            _pubSub.PublishMessage(new WorkerExited(_id.ToString()));
        }


        /// <summary>
        /// Send a message that the job succeeded
        /// </summary>
        private void SendWorkerJobSucceeded()
        {
            _pubSub.PublishMessage(new JobSucceeded(_id.ToString()));
        }

        /// <summary>
        /// Send a message that the job failed
        /// </summary>
        private void SendWorkerJobFailed()
        {
            _pubSub.PublishMessage(new JobFailed(_id.ToString()));
        }


        /// <summary>
        /// Send a log message to any listeners
        /// </summary>
        /// <param name="message">Message to be send</param>
        private void SendEventLogMessage(string message)
        {
            _pubSub.PublishMessage(new LogMessage(_id.ToString()) { Message = message });
        }

        /// <summary>
        /// Starts a new job
        /// </summary>
        /// <param name="arguments">Arguments of the job</param>
        private void StartJob(BwProcessorArguments arguments)
        {
            // Only one job runs at a time; a second request is reported to the runner as failed
            // rather than queued.
            if (_bwProcessor.IsBusy)
            {
                SendEventLogMessage("Worker still busy, can't start new job at this moment.");
                SendWorkerJobFailed();
            }
            else
            {
                _bwProcessor.RunWorkerAsync(arguments);
            }
        }

        /// <summary>
        /// Cancel the current job (if any)
        /// </summary>
        /// <param name="timeout">Whether the job timed out</param>
        /// <param name="forceExit">Exit regardless of busy state</param>
        private void CancelJob(bool timeout, bool forceExit)
        {
            var wasBusy = _bwProcessor.IsBusy;

            // The background job is not stopped here; the worker reports failure and exits, and
            // the process ending is what stops the job.
            if (wasBusy)
            {
                _timeoutTimer.Enabled = false;
                SendEventLogMessage(timeout ? "Job has been cancelled due to timeout" : "Job has been cancelled");
                SendWorkerJobFailed();
            }
            // Exit happens when forced or when a job was interrupted, so an idle worker survives a
            // plain cancel.
            if (forceExit || wasBusy)
            {
                SendWorkerExited();
                Alive = false;
            }
        }

        /// <summary>
        /// Log messages of the processor and its steps, from the event hub
        /// </summary>
        public void OnEventLogMessages(List<EventLogMessage> logMessages)
        {
            foreach (var m in logMessages)
            {
                OnEventLogMessage(m.Message, m.Sender, m.Time, m.Level, m.Action);
            }
        }

        /// <summary>
        /// Handle event log messages, which are routed to the runner
        /// </summary>
        /// <param name="message">Message to be send</param>
        /// <param name="sender">Class that sent this message</param>
        /// <param name="time">DateTime the event log message arrived</param>
        /// <param name="level">EventLogLevel of the message, used to determine highest EventLogLevel of this process</param>
        /// <param name="action">Specific action that this message belongs to</param>
        public void OnEventLogMessage(string message, string sender, DateTime time, EventLogLevel level, string action)
        {
            var logMessage = $"{time.ToLongTimeString()} {level}\t{sender}\t{message}";
            SendEventLogMessage(logMessage);
            Console.WriteLine(logMessage);
            // Relies on EventLogLevel values ordered by severity, so the field keeps the worst
            // level seen during the job.
            if (level > _highestMessageLevel)
            {
                _highestMessageLevel = level;
            }
        }
    }
}
