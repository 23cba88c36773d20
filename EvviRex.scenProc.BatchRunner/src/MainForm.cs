/*
 * Runs the batch runner's main window, which shows workers, the job queue and finished jobs, and
 * passes toolbar commands on to a BatchRunner. The constructor starts a message broker and a
 * pub/sub link on the configured publish and subscribe ports, then shares that link with the
 * BatchRunner. A 250 ms update timer does all list and status work on the UI thread. On each tick
 * it drains the runner's GuiEvents queue into the job list boxes, rebuilds the worker list,
 * rewrites the status bar and raises ReportStatus. A second timer sends progress emails over SMTP,
 * and closing the form saves settings and publishes an exit message.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Runtime.InteropServices;

using EvviRex.Utils;
using EvviRex.scenProc.Messages;

namespace EvviRex.scenProc.BatchRunner
{
    public class MainForm : Form
    {
        /// <summary>
        /// Created once in the constructor and handed to the BatchRunner, so the form's own
        /// RunnerStarted and RunnerExited messages go out on the same link the runner uses.
        /// </summary>
        private readonly MessagePubSub pubSub;

        private readonly BatchRunner batchRunner;

        /// <summary>
        /// True when the last notification check found every worker idle; CheckSendEmail uses it to
        /// send a single idle email until some worker is busy again.
        /// </summary>
        private bool idleEmailHasBeenSent;

        /// <summary>
        /// Sampled on every status refresh; NextValue gives the load since the previous call, so
        /// the first reading after start-up is 0.
        /// </summary>
        private readonly PerformanceCounter cpuCounter;

        /// <summary>
        /// Stays null until the workflow feeder button is clicked; while it is set, progress emails
        /// carry the feeder's map capture.
        /// </summary>
        private WorkflowFeederForm workflowFeeder;

        /// <summary>
        /// Owns the two timers, which are created with this container, so Dispose stops and
        /// releases them together.
        /// </summary>
        private IContainer components;
        private StatusStrip statusStrip;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private ListBox lstWorker;
        private ToolStrip tlstWorker;
        private ListBox lstJobQueue;
        private ToolStrip tlstJobQueue;
        private ListBox lstJobDone;
        private ToolStrip tlstJobDone;
        private ToolStripButton cmdAddWorker;
        private ToolStripButton cmdRemoveWorker;
        private ToolStripButton cmdProcessQueue;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton cmdAddJob;
        private ToolStripButton cmdClearQueue;
        private ToolStripButton cmdRemoveAll;
        private ToolStripButton cmdRemoveSucceeded;
        /// <summary>
        /// Enabled in InitializeComponent with a 250 ms interval; its Tick handler drives every GUI
        /// refresh.
        /// </summary>
        private Timer timUpdate;
        private ToolStripStatusLabel txtWorkers;
        private ToolStripStatusLabel txtQueue;
        private ToolStripStatusLabel txtDone;
        private ToolStripStatusLabel txtFailed;
        private ToolStripButton cmdRequeueFailedJobs;
        private ToolStripButton cmdProcessRandomOrder;
        private ToolStripStatusLabel txtExpectedDone;
        private ToolStripButton cmdOptions;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton cmdSaveQueue;
        private ToolStripButton cmdLoadQueue;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton cmdSaveLogs;
        /// <summary>
        /// Starts disabled; each update tick sets its Enabled and Interval from the settings.
        /// </summary>
        private Timer timNotification;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel txtCPU;
        private ToolStripStatusLabel txtMem;
        private ToolStripButton cmdCoffee;
        private ToolStripButton cmdWorkflowFeeder;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripStatusLabel txtRequeued;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton cmdRemoveAllWorkers;
        private ToolStripButton cmdCancelJob;

        /// <summary>
        /// Win32 call that detaches this process from its console window.
        /// </summary>
        [DllImport("Kernel32")]
        static extern bool FreeConsole();

        /// <summary>
        /// workersIdle and queueEmpty come straight from the runner; errorsEncountered is true when
        /// failed and requeued counts differ, e.g. 3 failed and 1 requeued gives true.
        /// </summary>
        public delegate void ReportedStatus(int numWorkers, bool workersIdle, bool queueEmpty, bool errorsEncountered);
        public event ReportedStatus ReportStatus;

        /// <summary>
        /// Constructor to create form
        /// </summary>
        public MainForm()
        {
            // Must run first, because UpdateEnabled below reads lstWorker and the toolbar buttons.
            InitializeComponent();

            // would it be a good idea to start a message broker, if not already running...
            MessageBroker broker = new MessageBroker(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.PublishPort,
                                                     scenProcBatchRunner.scenProcBatchRunnerSettings.Default.SubscribePort);
            MessageBroker.Dummy();

            // The pub/sub address is built from this machine's local IP and the configured publish
            // port.
            string ip = IpAddress.GetLocalIpAddress();

            // start message pub/sub with defined publish port
            this.pubSub = new MessagePubSub(">tcp://" + ip,
                                            scenProcBatchRunner.scenProcBatchRunnerSettings.Default.PublishPort, false);
            // subscribe to listen too
            this.pubSub.Subscribe(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.SubscribePort, "", "");

            // start up batch runner wrapper
            this.batchRunner = new BatchRunner(pubSub);

            // start and use performance counter for cpu load logging
            this.cpuCounter = new PerformanceCounter();
            // Together these three properties select total processor time summed over all CPUs.
            this.cpuCounter.CategoryName = "Processor";
            this.cpuCounter.CounterName = "% Processor Time";
            this.cpuCounter.InstanceName = "_Total";

            // Sets the starting button states: with no workers and no selection, the remove and
            // cancel buttons start disabled.
            UpdateEnabled();

            // Sent only after pubSub and batchRunner exist, so the announcement goes out on a
            // fully set up link.
            PublishRunnerStarted();

            //Kink of a hack to get rid of console that is automatically opening
            FreeConsole();
        }

        /// <summary>
        /// Refreshes list box with jobs that are now done
        /// </summary>
        private void JobsDoneRefresh()
        {
            // Rebuilds the whole list from an array snapshot of the runner's done jobs, dropping
            // any items added by earlier events.
            this.lstJobDone.Items.Clear();
            this.lstJobDone.Items.AddRange(this.batchRunner.JobsDone.ToArray());
        }

        /// <summary>
        /// Refreshes list box with jobs that are in the queue (pending processing)
        /// </summary>
        private void JobQueueRefreshEvent()
        {
            // Same full rebuild as JobsDoneRefresh, but for the pending queue.
            this.lstJobQueue.Items.Clear();
            this.lstJobQueue.Items.AddRange(this.batchRunner.JobsQueue.ToArray());
        }

        /// <summary>
        /// The Add and Remove handlers change one item each; Remove finds the item by the Job
        /// object's equality, so the event must carry the same instance that was added.
        /// </summary>
        private void JobQueueAddItemEvent(Job job)
        {
            this.lstJobQueue.Items.Add(job);
        }

        private void JobsDoneAddedEvent(Job job)
        {
            lstJobDone.Items.Add(job);
        }

        private void JobsDoneClearedEvent()
        {
            this.lstJobDone.Items.Clear();
        }

        private void JobQueueRemoveItemEvent(Job job)
        {
            this.lstJobQueue.Items.Remove(job);
        }

        private void JobQueueClearedEvent()
        {
            this.lstJobQueue.Items.Clear();
        }

        /// <summary>
        /// Clear job queue
        /// </summary>
        private void CmdClearQueueClick(object sender, EventArgs e)
        {
            this.batchRunner.ClearJobsQueue();
        }

        /// <summary>
        /// Add another processing worker
        /// </summary>
        private void CmdAddWorkerClick(object sender, EventArgs e)
        {
            // Starts another copy of this executable in worker mode; with publish port 5000 and
            // subscribe port 5001 the arguments are "worker 5000 5001".
            Process proc = new Process();
            proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            proc.StartInfo.FileName = Path.GetFileName(Application.ExecutablePath);
            proc.StartInfo.Arguments = "worker " + scenProcBatchRunner.scenProcBatchRunnerSettings.Default.PublishPort +
                                           " " + scenProcBatchRunner.scenProcBatchRunnerSettings.Default.SubscribePort;
            proc.Start();

            // Waits a quarter second after launching, then brings this form back to the front.
            System.Threading.Thread.Sleep(250);

            this.Activate();
        }

        /// <summary>
        /// Refreshes list of workers
        /// </summary>
        private void UpdateWorkerList()
        {
            // changing the updated list to keep the same items selected after change/refesh
            int selected = this.lstWorker.SelectedIndex;
            this.lstWorker.Items.Clear();

            this.lstWorker.Items.AddRange( this.batchRunner.Workers.ToArray() );

            // Restores the old selection by index only if it still fits. For example, index 3 with
            // only 2 workers left is dropped, and -1 stays -1 (no selection).
            if (selected < this.lstWorker.Items.Count)
            {
                this.lstWorker.SelectedIndex = selected;
            }

            // Button states depend on the new selection and worker count, so they are recomputed
            // after every rebuild.
            UpdateEnabled();
        }

        /// <summary>
        /// Start/pause processing on queue
        /// </summary>
        private void CmdProcessQueueClick(object sender, EventArgs e)
        {
            // The runner's state decides in the end: the next update tick copies
            // batchRunner.ProcessQueue back into this button.
            this.cmdProcessQueue.Checked = !this.cmdProcessQueue.Checked;

            this.batchRunner.ToggleProcessing(this.cmdProcessQueue.Checked);
        }

        /// <summary>
        /// Sets email notification send interval timer based on user input
        /// </summary>
        private void UpdateEmailNoticationSettings()
        {
            // enable timer if wanted
            this.timNotification.Enabled = scenProcBatchRunner.scenProcBatchRunnerSettings.Default.EmailNotifications;

            // update interval time (interval given in minutes but timer.interval in millisecs)
            this.timNotification.Interval = 60000 * scenProcBatchRunner.scenProcBatchRunnerSettings.Default.NotificationInterval;
        }

        /// <summary>
        /// Main update tick of form
        /// </summary>
        private void TimUpdateTick(object sender, EventArgs e)
        {
            // Reads the settings on every tick, so changes made in OptionsForm apply within 250
            // ms; an interval of 15 minutes becomes 900000 ms.
            UpdateEmailNoticationSettings();

            // Keeps the toggle button in step with the runner when processing is switched on or
            // off outside this button.
            cmdProcessQueue.Checked = batchRunner.ProcessQueue;
            batchRunner.CheckIdleWorkers();

            // Job events are applied before the worker list and status text, so the counts shown
            // match the lists on the same tick.
            ProcessGuiEvents(); // refresh job lists

            UpdateWorkerList(); // refresh worker list and also handles button updates
            UpdateStatusText();

            // Runs last, so subscribers receive figures taken after this tick's refresh.
            ReportRunnerStatus();
        }

        /// <summary>
        /// Processes update events for the main batch runner window
        /// </summary>
        private void ProcessGuiEvents()
        {
            // Drains every pending event in arrival order. Each dequeue happens under a lock on
            // the queue object itself, so it cannot overlap other code that locks the same queue.
            // Event types without a case are dequeued and ignored.
            while (this.batchRunner.GuiEvents.Count > 0)
            {
                lock (this.batchRunner.GuiEvents)
                {
                    var evt = this.batchRunner.GuiEvents.Dequeue();

                    switch(evt.EventType)
                    {
                        case BatchRunnerGuiEventType.JobQueueCleared:
                            JobQueueClearedEvent();
                            break;

                        case BatchRunnerGuiEventType.JobQueueRefresh:
                            JobQueueRefreshEvent();
                            break;

                        case BatchRunnerGuiEventType.JobQueueRemoveItem:
                            JobQueueRemoveItemEvent(evt.Job);
                            break;

                        case BatchRunnerGuiEventType.JobQueueAddItem:
                            JobQueueAddItemEvent(evt.Job);
                            break;

                        case BatchRunnerGuiEventType.JobsDoneCleared:
                            JobsDoneClearedEvent();
                            break;

                        case BatchRunnerGuiEventType.JobsDoneRefresh:
                            JobsDoneRefresh();
                            break;

                        case BatchRunnerGuiEventType.JobsDoneAddItem:
                            JobsDoneAddedEvent(evt.Job);
                            break;
                    }
                }
            }
        }

        private void ReportRunnerStatus()
        {
            // ReportStatus has no subscribers until a workflow feeder is opened, so the null check
            // skips the call before then.
            if (ReportStatus != null)
            {
                ReportStatus(this.batchRunner.Workers.Count, 
                             this.batchRunner.AllWorkersIdle, 
                             this.batchRunner.JobsQueue.Count == 0,
                             (this.batchRunner.JobsFailed - this.batchRunner.JobsRequeued) != 0);
            }
        }

        /// <summary>
        /// Refreshes all status info
        /// </summary>
        private void UpdateStatusText()
        {
            // Workers and Queue use the collection counts, while Failed and Requeued are running
            // totals from the runner.
            this.txtWorkers.Text = "Workers: " + this.batchRunner.Workers.Count;
            this.txtQueue.Text = "Queue: " + this.batchRunner.JobsQueue.Count;
            this.txtDone.Text = "Done: " + this.batchRunner.JobsDone.Count;
            this.txtFailed.Text = "Failed: " + this.batchRunner.JobsFailed;
            this.txtRequeued.Text = "Requeued: " + this.batchRunner.JobsRequeued;
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number,
            // so 42.5 shows as 42% and 43.5 as 44%.
            this.txtCPU.Text = "CPU: " + Convert.ToInt32(cpuCounter.NextValue()) + "%";
            this.txtMem.Text = "MEM: " + PerformanceInfo.GetMemoryUsagePercentage() + "%";
            this.txtExpectedDone.Text = "Expected done: " + batchRunner.ExpectedDone;
        }

        /// <summary>
        /// Show log file in separate window
        /// </summary>
        private void LstJobDoneDoubleClick(object sender, EventArgs e)
        {
            // Nothing happens on a double-click over empty space; the log viewer opens without a
            // parent and without blocking this form.
            if (this.lstJobDone.SelectedItem != null)
            {
                LogViewerForm form = new LogViewerForm((this.lstJobDone.SelectedItem as Job).Log);
                form.Show();
            }
        }

        /// <summary>
        /// Add job(s) to job queue
        /// </summary>
        private void CmdAddJobClick(object sender, EventArgs e)
        {
            AddJobForm addJobForm = new AddJobForm();

            // Jobs are handed to the runner only when the dialog is confirmed; the queue list then
            // changes through GUI events, not here.
            if(addJobForm.ShowDialog() == DialogResult.OK)
            {
                this.batchRunner.AddJobs(addJobForm.Jobs);
            }
        }

        private void CmdProcessRandomOrderClick(object sender, EventArgs e)
        {
            // Unlike the process toggle, the update tick does not overwrite this button, so its
            // Checked state is the only record kept here.
            this.cmdProcessRandomOrder.Checked = !this.cmdProcessRandomOrder.Checked;

            this.batchRunner.ProcessRandomOrder = this.cmdProcessRandomOrder.Checked;
        }

        private void CmdRemoveWorkerClick(object sender, EventArgs e)
        {
            // The list index is used as a position in batchRunner.Workers; this works because
            // UpdateWorkerList fills the list box from Workers in the same order.
            if (this.lstWorker.SelectedIndex != -1)
            {
                this.batchRunner.CommandExitWorker(this.lstWorker.SelectedIndex);
            }
        }

        private void CmdRemoveAllClick(object sender, EventArgs e)
        {
            // None of these three handlers touch lstJobDone; the list box follows the runner only
            // through GUI events processed on the update tick.
            this.batchRunner.ClearJobsDone();
        }

        private void CmdRemoveSucceededClick(object sender, EventArgs e)
        {
            this.batchRunner.RemoveSucceededJobs();
        }

        private void CmdRequeueFailedJobsClick(object sender, EventArgs e)
        {
            this.batchRunner.RequeueFailedJobs();
        }

        private void CmdOptionsClick(object sender, EventArgs e)
        {
            OptionsForm optionsForm = new OptionsForm();

            // Opens modally; any changed notification settings take effect on the next update
            // tick.
            optionsForm.ShowDialog();
        }

        private void CmdSaveQueueClick(object sender, EventArgs e)
        {
            // display save file dialogue to let user select queue file
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Suggests the last queue file only if it still exists. On OK, the handler writes a
            // snapshot of the queue as an XML List<Job> and keeps the path in the settings, which
            // are saved when the form closes.
            saveFileDialog.Filter = "scenProc Batch Runner Queue|*.sbq";

            // if there is a lastqueuefile, we set the path to open the dialog at that save location
            if (File.Exists(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile))
            {
                saveFileDialog.FileName = scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile;

                saveFileDialog.InitialDirectory =
                    Path.GetDirectoryName(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile);
            }

            // check ok clicked
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // create data output stream for file
                var fileStream = new FileStream(saveFileDialog.FileName, FileMode.Create);

                // create serializer for jobs list
                var jobsSerializer = new DataContractSerializer(typeof(List<Job>));

                // serialize jobs list to disk
                jobsSerializer.WriteObject(fileStream, this.batchRunner.JobsQueue.ToList());

                // close file
                fileStream.Close();

                // save path in settings for next start-up time
                scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile = saveFileDialog.FileName;
            }
        }

        /// <summary>
        /// Loads a List&lt;Job&gt; file saved by CmdSaveQueueClick and appends its jobs to the
        /// current queue; existing queued jobs are kept.
        /// </summary>
        private void CmdLoadQueueClick(object sender, EventArgs e)
        {
            // show open file dialog to let user specify jobs queue file on disk
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "scenProc Batch Runner Queue|*.sbq";
            if(File.Exists(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile))
            {
                openFileDialog.FileName = scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile;
                openFileDialog.InitialDirectory =
                    Path.GetDirectoryName(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile);
            }

            if(openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // create data input stream from file
                var fileStream = new FileStream(openFileDialog.FileName, FileMode.Open);

                // create serializer for jobs queue list
                var jobsSerializer = new DataContractSerializer(typeof(List<Job>));

                // read jobs list from file
                var jobsList = (List<Job>)jobsSerializer.ReadObject(fileStream);

                // close file
                fileStream.Close();

                // clear all log strings from jobs, since we're only interested in the jobs...
                foreach(var job in jobsList)
                {
                    // Each loaded job starts with an empty log, so text from earlier runs does not
                    // show in the log viewer.
                    job.Log = new List<string>();
                }

                // add jobs to batch runner
                this.batchRunner.AddJobs(jobsList);

                // save path in settings for next start-up time
                scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LastQueueFile = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Saves logs of all jobs done to disk in a directory selected by the user
        /// </summary>
        private void CmdSaveLogsClick(object sender, EventArgs e)
        {
            // show folder browser dialog to let user select the folder to save log files in
            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            folderBrowser.Description = "Select log file folder";
            
            // Each finished job writes its own log file into the chosen folder; cancelling the
            // dialog writes nothing.
            if(folderBrowser.ShowDialog() == DialogResult.OK)
            {
                // loop through all done jobs
                foreach(var job in this.batchRunner.JobsDone)
                {
                    job.SaveLogFile(folderBrowser.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Email notification stuff....
        /// </summary>
        private bool CheckSendEmail()
        {
            // Sends while any worker is busy. The first check that finds all workers idle sends
            // once more and sets the flag. Later idle checks send nothing until a worker is busy
            // again. For example, busy, idle, idle, busy gives send, send, skip, send.
            var all_idle = this.batchRunner.AllWorkersIdle;

            var send_email = (!all_idle || !this.idleEmailHasBeenSent);

            this.idleEmailHasBeenSent = all_idle;

            return send_email;
        }

        private string ConstructEmailContent()
        {
            // Builds a plain-text body with the same counters as the status bar, then a blank line
            // and one line per worker from its ToString.
            var sw = new StringWriter();

            sw.WriteLine("Number of workers: " + this.batchRunner.Workers.Count);
            sw.WriteLine("Jobs in queue: " + this.batchRunner.JobsQueue.Count);
            sw.WriteLine("Jobs done: " + this.batchRunner.JobsDone.Count);
            sw.WriteLine("Jobs failed: " + this.batchRunner.JobsFailed);
            sw.WriteLine("Jobs requeued: " + this.batchRunner.JobsRequeued);
            sw.WriteLine("Estimate end time: " + this.batchRunner.ExpectedDone);
            sw.WriteLine();

            foreach(Worker worker in this.batchRunner.Workers)
            {
                sw.WriteLine(worker);
            }

            return sw.ToString();
        }

        private MailMessage ConstructEmailMessage()
        {
            // The sender is fixed and the recipient comes from the EmailAddress setting.
            MailMessage message = new MailMessage("batchrunner@notifier.example",
                                                  scenProcBatchRunner.scenProcBatchRunnerSettings.Default.EmailAddress);

            // The short local time in the subject tells apart notifications sent on the same day.
            message.Subject = "scenProc Batch Runner Progress Notification " + DateTime.Now.ToShortTimeString();
            message.Body = ConstructEmailContent();

            // embed tile status from workflow feeder
            if (this.workflowFeeder != null)
            {
                // Attaches the feeder's map capture with MIME type image/jpeg under a fixed file
                // name, so mail clients show it as a JPEG.
                Attachment image = new Attachment(this.workflowFeeder.GetMapCapture(), "image/jpeg");
                image.ContentDisposition.FileName = "tile_status.jpg";
                message.Attachments.Add(image);
            }

            return message;
        }

        /// <summary>
        /// Uses an SSL connection to the configured server, with user name and password from the
        /// settings. Send blocks until the server answers, so UI timers wait meanwhile.
        /// </summary>
        private static void SendEmail(MailMessage msg)
        {
            // prepare smtp connection and send email message
            SmtpClient smtp = new SmtpClient(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.SMTPServer);
            
            smtp.EnableSsl   = true;
            smtp.Credentials = new NetworkCredential(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.SMTPUser,
                                                     scenProcBatchRunner.scenProcBatchRunnerSettings.Default.SMTPPassword);
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;

            smtp.Send(msg);
        }

        private void TimNotificationTick(object sender, EventArgs e)
        {
            if(CheckSendEmail())
            {
                // Only SmtpException is caught; any other failure while building or sending the
                // message is not handled here.
                try
                {
                    SendEmail(ConstructEmailMessage());
                }
                catch (SmtpException)
                {
                    // This notification is skipped; the timer keeps running.
                }
            }
        }

        /// <summary>
        /// Shown without blocking; each click opens a new window.
        /// </summary>
        private void CmdCoffeeClick(object sender, EventArgs e)
        {
            CoffeeForm coffeForm = new CoffeeForm();

            coffeForm.Show();
        }

        private void MainFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves the settings, including LastQueueFile from the save and load handlers, before
            // the exit message is published.
            scenProcBatchRunner.scenProcBatchRunnerSettings.Default.Save();

            PublishRunnerExited();

            // Holds the closing thread for half a second after publishing, before the form
            // finishes closing.
            System.Threading.Thread.Sleep(500);
        }

        private void CmdWorkflowFeederClick(object sender, EventArgs e)
        {
            // Each click creates a new feeder and subscribes it. Feeders opened earlier keep their
            // subscriptions, but only the newest one is used for email captures.
            this.workflowFeeder = new WorkflowFeederForm();

            this.ReportStatus += this.workflowFeeder.OnReportedStatus;

            // Jobs the feeder raises go straight to the runner's OnNewJobs.
            this.workflowFeeder.NewJobsToProcess += batchRunner.OnNewJobs;

            this.workflowFeeder.Show();
        }

        private void UpdateEnabled()
        {
            // Cancel is enabled only when the selected worker's status is Running; the selected
            // index is looked up in batchRunner.Workers.
            this.cmdRemoveWorker.Enabled = this.lstWorker.SelectedIndices.Count > 0;
            this.cmdRemoveAllWorkers.Enabled = this.batchRunner.Workers.Count > 0;
            this.cmdCancelJob.Enabled = this.lstWorker.SelectedIndices.Count > 0 &&
                                        this.batchRunner.Workers[this.lstWorker.SelectedIndex].Status == WorkerStatus.Running;            
        }

        /// <summary>
        /// Also called on every list rebuild, because changing SelectedIndex there raises this
        /// event.
        /// </summary>
        private void LstWorkerSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        private void PublishRunnerStarted()
        {
            // publish message about new worker being started
            var msg = new RunnerStarted("ALL");
            // Addressed to "ALL", the same target used by the exit message.
            this.pubSub.PublishMessage(msg);
        }

        private void PublishRunnerExited()
        {
            var msg = new RunnerExited("ALL");
            this.pubSub.PublishMessage(msg);
        }

        private void cmdRemoveAllWorkers_Click(object sender, EventArgs e)
        {
            // Applies to every worker, so it needs no selection; its button is enabled whenever at
            // least one worker exists.
            this.batchRunner.CommandExitAllWorkers();
        }

        private void cmdCancelJob_Click(object sender, EventArgs e)
        {
            // Sends a cancel for the selected worker's position; UpdateEnabled enables this button
            // only while that worker is Running.
            this.batchRunner.CommandCancelJob(this.lstWorker.SelectedIndex);
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not during finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the worker list above a second split that holds the queue and done lists, with
        /// a status strip along the bottom. It wires every button and list event to the handlers
        /// above, starts the update timer at 250 ms, and leaves the notification timer off until
        /// the settings turn it on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.statusStrip = new StatusStrip();
            this.txtWorkers = new ToolStripStatusLabel();
            this.txtQueue = new ToolStripStatusLabel();
            this.txtDone = new ToolStripStatusLabel();
            this.txtFailed = new ToolStripStatusLabel();
            this.txtRequeued = new ToolStripStatusLabel();
            this.txtExpectedDone = new ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.txtCPU = new ToolStripStatusLabel();
            this.txtMem = new ToolStripStatusLabel();
            this.splitContainer1 = new SplitContainer();
            this.lstWorker = new ListBox();
            this.tlstWorker = new ToolStrip();
            this.cmdAddWorker = new ToolStripButton();
            this.cmdRemoveWorker = new ToolStripButton();
            this.cmdOptions = new ToolStripButton();
            this.cmdCoffee = new ToolStripButton();
            this.cmdRemoveAllWorkers = new ToolStripButton();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.cmdCancelJob = new ToolStripButton();
            this.splitContainer2 = new SplitContainer();
            this.lstJobQueue = new ListBox();
            this.tlstJobQueue = new ToolStrip();
            this.cmdProcessQueue = new ToolStripButton();
            this.cmdProcessRandomOrder = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.cmdAddJob = new ToolStripButton();
            this.cmdClearQueue = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.cmdSaveQueue = new ToolStripButton();
            this.cmdLoadQueue = new ToolStripButton();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.cmdWorkflowFeeder = new ToolStripButton();
            this.lstJobDone = new ListBox();
            this.tlstJobDone = new ToolStrip();
            this.cmdRemoveAll = new ToolStripButton();
            this.cmdRemoveSucceeded = new ToolStripButton();
            this.cmdRequeueFailedJobs = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.cmdSaveLogs = new ToolStripButton();
            this.timUpdate = new Timer(this.components);
            this.timNotification = new Timer(this.components);
            this.statusStrip.SuspendLayout();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tlstWorker.SuspendLayout();
            ((ISupportInitialize)this.splitContainer2).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tlstJobQueue.SuspendLayout();
            this.tlstJobDone.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new ToolStripItem[] {
                this.txtWorkers,
                this.txtQueue,
                this.txtDone,
                this.txtFailed,
                this.txtRequeued,
                this.txtExpectedDone,
                this.toolStripStatusLabel1,
                this.txtCPU,
                this.txtMem});
            this.statusStrip.Location = new System.Drawing.Point(0, 508);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(752, 22);
            this.statusStrip.TabIndex = 0;
            this.statusStrip.Text = "statusStrip1";
            // 
            // txtWorkers
            // 
            this.txtWorkers.Name = "txtWorkers";
            this.txtWorkers.Size = new System.Drawing.Size(62, 17);
            this.txtWorkers.Text = "Workers: 0";
            // 
            // txtQueue
            // 
            this.txtQueue.Name = "txtQueue";
            this.txtQueue.Size = new System.Drawing.Size(54, 17);
            this.txtQueue.Text = "Queue: 0";
            // 
            // txtDone
            // 
            this.txtDone.Name = "txtDone";
            this.txtDone.Size = new System.Drawing.Size(47, 17);
            this.txtDone.Text = "Done: 0";
            // 
            // txtFailed
            // 
            this.txtFailed.Name = "txtFailed";
            this.txtFailed.Size = new System.Drawing.Size(50, 17);
            this.txtFailed.Text = "Failed: 0";
            // 
            // txtRequeued
            // 
            this.txtRequeued.Name = "txtRequeued";
            this.txtRequeued.Size = new System.Drawing.Size(72, 17);
            this.txtRequeued.Text = "Requeued: 0";
            // 
            // txtExpectedDone
            // 
            this.txtExpectedDone.Name = "txtExpectedDone";
            this.txtExpectedDone.Size = new System.Drawing.Size(142, 17);
            this.txtExpectedDone.Text = "Expected done: Unknown";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(225, 17);
            this.toolStripStatusLabel1.Spring = true;
            // 
            // txtCPU
            // 
            this.txtCPU.Name = "txtCPU";
            this.txtCPU.Size = new System.Drawing.Size(40, 17);
            this.txtCPU.Text = "CPU%";
            // 
            // txtMem
            // 
            this.txtMem.Name = "txtMem";
            this.txtMem.Size = new System.Drawing.Size(45, 17);
            this.txtMem.Text = "MEM%";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.lstWorker);
            this.splitContainer1.Panel1.Controls.Add(this.tlstWorker);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(752, 508);
            this.splitContainer1.SplitterDistance = 135;
            this.splitContainer1.TabIndex = 1;
            // 
            // lstWorker
            // 
            this.lstWorker.Dock = DockStyle.Fill;
            this.lstWorker.FormattingEnabled = true;
            this.lstWorker.Location = new System.Drawing.Point(0, 25);
            this.lstWorker.Name = "lstWorker";
            this.lstWorker.Size = new System.Drawing.Size(752, 110);
            this.lstWorker.TabIndex = 1;
            this.lstWorker.SelectedIndexChanged += new EventHandler(this.LstWorkerSelectedIndexChanged);
            // 
            // tlstWorker
            // 
            this.tlstWorker.BackColor = System.Drawing.SystemColors.Control;
            this.tlstWorker.Items.AddRange(new ToolStripItem[] {
                this.cmdAddWorker,
                this.cmdRemoveWorker,
                this.cmdOptions,
                this.cmdCoffee,
                this.cmdRemoveAllWorkers,
                this.toolStripSeparator6,
                this.cmdCancelJob});
            this.tlstWorker.Location = new System.Drawing.Point(0, 0);
            this.tlstWorker.Name = "tlstWorker";
            this.tlstWorker.Size = new System.Drawing.Size(752, 25);
            this.tlstWorker.TabIndex = 0;
            this.tlstWorker.Text = "toolStrip1";
            // 
            // cmdAddWorker
            // 
            this.cmdAddWorker.Image = (System.Drawing.Image)resources.GetObject("cmdAddWorker.Image");
            this.cmdAddWorker.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAddWorker.Name = "cmdAddWorker";
            this.cmdAddWorker.Size = new System.Drawing.Size(88, 22);
            this.cmdAddWorker.Text = "Add worker";
            this.cmdAddWorker.Click += new EventHandler(this.CmdAddWorkerClick);
            // 
            // cmdRemoveWorker
            // 
            this.cmdRemoveWorker.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveWorker.Image");
            this.cmdRemoveWorker.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemoveWorker.Name = "cmdRemoveWorker";
            this.cmdRemoveWorker.Size = new System.Drawing.Size(109, 22);
            this.cmdRemoveWorker.Text = "Remove worker";
            this.cmdRemoveWorker.Click += new EventHandler(this.CmdRemoveWorkerClick);
            // 
            // cmdOptions
            // 
            this.cmdOptions.Alignment = ToolStripItemAlignment.Right;
            this.cmdOptions.Image = (System.Drawing.Image)resources.GetObject("cmdOptions.Image");
            this.cmdOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdOptions.Name = "cmdOptions";
            this.cmdOptions.RightToLeft = RightToLeft.No;
            this.cmdOptions.Size = new System.Drawing.Size(69, 22);
            this.cmdOptions.Text = "Options";
            this.cmdOptions.Click += new EventHandler(this.CmdOptionsClick);
            // 
            // cmdCoffee
            // 
            this.cmdCoffee.Alignment = ToolStripItemAlignment.Right;
            this.cmdCoffee.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.cmdCoffee.Image = (System.Drawing.Image)resources.GetObject("cmdCoffee.Image");
            this.cmdCoffee.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdCoffee.Name = "cmdCoffee";
            this.cmdCoffee.Size = new System.Drawing.Size(23, 22);
            this.cmdCoffee.Text = "Need a break?";
            this.cmdCoffee.Click += new EventHandler(this.CmdCoffeeClick);
            // 
            // cmdRemoveAllWorkers
            // 
            this.cmdRemoveAllWorkers.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveAllWorkers.Image");
            this.cmdRemoveAllWorkers.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemoveAllWorkers.Name = "cmdRemoveAllWorkers";
            this.cmdRemoveAllWorkers.Size = new System.Drawing.Size(129, 22);
            this.cmdRemoveAllWorkers.Text = "Remove all workers";
            this.cmdRemoveAllWorkers.Click += new EventHandler(this.cmdRemoveAllWorkers_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdCancelJob
            // 
            this.cmdCancelJob.Image = (System.Drawing.Image)resources.GetObject("cmdCancelJob.Image");
            this.cmdCancelJob.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdCancelJob.Name = "cmdCancelJob";
            this.cmdCancelJob.Size = new System.Drawing.Size(83, 22);
            this.cmdCancelJob.Text = "Cancel job";
            this.cmdCancelJob.Click += new EventHandler(this.cmdCancelJob_Click);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.lstJobQueue);
            this.splitContainer2.Panel1.Controls.Add(this.tlstJobQueue);
            this.splitContainer2.Panel2.Controls.Add(this.lstJobDone);
            this.splitContainer2.Panel2.Controls.Add(this.tlstJobDone);
            this.splitContainer2.Size = new System.Drawing.Size(752, 369);
            this.splitContainer2.SplitterDistance = 186;
            this.splitContainer2.TabIndex = 0;
            // 
            // lstJobQueue
            // 
            this.lstJobQueue.Dock = DockStyle.Fill;
            this.lstJobQueue.FormattingEnabled = true;
            this.lstJobQueue.Location = new System.Drawing.Point(0, 25);
            this.lstJobQueue.Name = "lstJobQueue";
            this.lstJobQueue.Size = new System.Drawing.Size(752, 161);
            this.lstJobQueue.TabIndex = 1;
            // 
            // tlstJobQueue
            // 
            this.tlstJobQueue.Items.AddRange(new ToolStripItem[] {
                this.cmdProcessQueue,
                this.cmdProcessRandomOrder,
                this.toolStripSeparator1,
                this.cmdAddJob,
                this.cmdClearQueue,
                this.toolStripSeparator2,
                this.cmdSaveQueue,
                this.cmdLoadQueue,
                this.toolStripSeparator5,
                this.cmdWorkflowFeeder});
            this.tlstJobQueue.Location = new System.Drawing.Point(0, 0);
            this.tlstJobQueue.Name = "tlstJobQueue";
            this.tlstJobQueue.Size = new System.Drawing.Size(752, 25);
            this.tlstJobQueue.TabIndex = 0;
            this.tlstJobQueue.Text = "toolStrip2";
            // 
            // cmdProcessQueue
            // 
            this.cmdProcessQueue.Image = (System.Drawing.Image)resources.GetObject("cmdProcessQueue.Image");
            this.cmdProcessQueue.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdProcessQueue.Name = "cmdProcessQueue";
            this.cmdProcessQueue.Size = new System.Drawing.Size(103, 22);
            this.cmdProcessQueue.Text = "Process queue";
            this.cmdProcessQueue.Click += new EventHandler(this.CmdProcessQueueClick);
            // 
            // cmdProcessRandomOrder
            // 
            this.cmdProcessRandomOrder.Image = (System.Drawing.Image)resources.GetObject("cmdProcessRandomOrder.Image");
            this.cmdProcessRandomOrder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdProcessRandomOrder.Name = "cmdProcessRandomOrder";
            this.cmdProcessRandomOrder.Size = new System.Drawing.Size(103, 22);
            this.cmdProcessRandomOrder.Text = "Random order";
            this.cmdProcessRandomOrder.Click += new EventHandler(this.CmdProcessRandomOrderClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdAddJob
            // 
            this.cmdAddJob.Image = (System.Drawing.Image)resources.GetObject("cmdAddJob.Image");
            this.cmdAddJob.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAddJob.Name = "cmdAddJob";
            this.cmdAddJob.Size = new System.Drawing.Size(69, 22);
            this.cmdAddJob.Text = "Add job";
            this.cmdAddJob.Click += new EventHandler(this.CmdAddJobClick);
            // 
            // cmdClearQueue
            // 
            this.cmdClearQueue.Image = (System.Drawing.Image)resources.GetObject("cmdClearQueue.Image");
            this.cmdClearQueue.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdClearQueue.Name = "cmdClearQueue";
            this.cmdClearQueue.Size = new System.Drawing.Size(90, 22);
            this.cmdClearQueue.Text = "Clear queue";
            this.cmdClearQueue.Click += new EventHandler(this.CmdClearQueueClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdSaveQueue
            // 
            this.cmdSaveQueue.Image = (System.Drawing.Image)resources.GetObject("cmdSaveQueue.Image");
            this.cmdSaveQueue.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSaveQueue.Name = "cmdSaveQueue";
            this.cmdSaveQueue.Size = new System.Drawing.Size(87, 22);
            this.cmdSaveQueue.Text = "Save queue";
            this.cmdSaveQueue.Click += new EventHandler(this.CmdSaveQueueClick);
            // 
            // cmdLoadQueue
            // 
            this.cmdLoadQueue.Image = (System.Drawing.Image)resources.GetObject("cmdLoadQueue.Image");
            this.cmdLoadQueue.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdLoadQueue.Name = "cmdLoadQueue";
            this.cmdLoadQueue.Size = new System.Drawing.Size(89, 22);
            this.cmdLoadQueue.Text = "Load queue";
            this.cmdLoadQueue.Click += new EventHandler(this.CmdLoadQueueClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdWorkflowFeeder
            // 
            this.cmdWorkflowFeeder.Image = (System.Drawing.Image)resources.GetObject("cmdWorkflowFeeder.Image");
            this.cmdWorkflowFeeder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdWorkflowFeeder.Name = "cmdWorkflowFeeder";
            this.cmdWorkflowFeeder.Size = new System.Drawing.Size(114, 22);
            this.cmdWorkflowFeeder.Text = "Workflow feeder";
            this.cmdWorkflowFeeder.Click += new EventHandler(this.CmdWorkflowFeederClick);
            // 
            // lstJobDone
            // 
            this.lstJobDone.Dock = DockStyle.Fill;
            this.lstJobDone.FormattingEnabled = true;
            this.lstJobDone.Location = new System.Drawing.Point(0, 25);
            this.lstJobDone.Name = "lstJobDone";
            this.lstJobDone.Size = new System.Drawing.Size(752, 154);
            this.lstJobDone.TabIndex = 1;
            this.lstJobDone.DoubleClick += new EventHandler(this.LstJobDoneDoubleClick);
            // 
            // tlstJobDone
            // 
            this.tlstJobDone.Items.AddRange(new ToolStripItem[] {
                this.cmdRemoveAll,
                this.cmdRemoveSucceeded,
                this.cmdRequeueFailedJobs,
                this.toolStripSeparator3,
                this.cmdSaveLogs});
            this.tlstJobDone.Location = new System.Drawing.Point(0, 0);
            this.tlstJobDone.Name = "tlstJobDone";
            this.tlstJobDone.Size = new System.Drawing.Size(752, 25);
            this.tlstJobDone.TabIndex = 0;
            this.tlstJobDone.Text = "toolStrip3";
            // 
            // cmdRemoveAll
            // 
            this.cmdRemoveAll.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveAll.Image");
            this.cmdRemoveAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemoveAll.Name = "cmdRemoveAll";
            this.cmdRemoveAll.Size = new System.Drawing.Size(110, 22);
            this.cmdRemoveAll.Text = "Remove all jobs";
            this.cmdRemoveAll.Click += new EventHandler(this.CmdRemoveAllClick);
            // 
            // cmdRemoveSucceeded
            // 
            this.cmdRemoveSucceeded.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveSucceeded.Image");
            this.cmdRemoveSucceeded.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemoveSucceeded.Name = "cmdRemoveSucceeded";
            this.cmdRemoveSucceeded.Size = new System.Drawing.Size(154, 22);
            this.cmdRemoveSucceeded.Text = "Remove succeeded jobs";
            this.cmdRemoveSucceeded.Click += new EventHandler(this.CmdRemoveSucceededClick);
            // 
            // cmdRequeueFailedJobs
            // 
            this.cmdRequeueFailedJobs.Image = (System.Drawing.Image)resources.GetObject("cmdRequeueFailedJobs.Image");
            this.cmdRequeueFailedJobs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRequeueFailedJobs.Name = "cmdRequeueFailedJobs";
            this.cmdRequeueFailedJobs.Size = new System.Drawing.Size(130, 22);
            this.cmdRequeueFailedJobs.Text = "Requeue failed jobs";
            this.cmdRequeueFailedJobs.Click += new EventHandler(this.CmdRequeueFailedJobsClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdSaveLogs
            // 
            this.cmdSaveLogs.Image = (System.Drawing.Image)resources.GetObject("cmdSaveLogs.Image");
            this.cmdSaveLogs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSaveLogs.Name = "cmdSaveLogs";
            this.cmdSaveLogs.Size = new System.Drawing.Size(76, 22);
            this.cmdSaveLogs.Text = "Save logs";
            this.cmdSaveLogs.Click += new EventHandler(this.CmdSaveLogsClick);
            // 
            // timUpdate
            // 
            this.timUpdate.Enabled = true;
            this.timUpdate.Interval = 250;
            this.timUpdate.Tick += new EventHandler(this.TimUpdateTick);
            // 
            // timNotification
            // 
            this.timNotification.Interval = 1000;
            this.timNotification.Tick += new EventHandler(this.TimNotificationTick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(752, 530);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "MainForm";
            this.Text = "scenProc Batch Runner";
            this.FormClosing += new FormClosingEventHandler(this.MainFormFormClosing);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tlstWorker.ResumeLayout(false);
            this.tlstWorker.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            ((ISupportInitialize)this.splitContainer2).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tlstJobQueue.ResumeLayout(false);
            this.tlstJobQueue.PerformLayout();
            this.tlstJobDone.ResumeLayout(false);
            this.tlstJobDone.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
