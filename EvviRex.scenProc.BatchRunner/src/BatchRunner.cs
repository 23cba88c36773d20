/*
 * Keeps a queue of pending jobs and a list of finished ones, and hands the jobs to remote workers
 * through IMessagePubSub, where a message's Topic is a worker ID. Worker replies arrive in
 * PubSubOnMessageReceived, which updates the Worker records and moves finished jobs into the done
 * list. Queued jobs are only sent out when a caller runs CheckIdleWorkers while ProcessQueue is
 * on. Every change to either list is also pushed into GuiEvents for a UI to replay. Run options
 * live in scenProcBatchRunnerSettings.Default: OnNewJobs writes them, and ProcessJobDone and
 * PublishStartJob read them.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.Messages;

namespace EvviRex.scenProc.BatchRunner
{
	public class BatchRunner
	{
		private readonly IMessagePubSub	_pubSub;
        private readonly List<Job>	    _jobsQueue;
        /// <summary>
        /// Not readonly because RemoveSucceededJobs swaps in a filtered list.
        /// </summary>
        private List<Job>	            _jobsDone;
        /// <summary>
        /// Source of job IDs; nothing here resets it, so IDs keep rising across batches and
        /// requeues.
        /// </summary>
        private int                     _jobCount;

        public List<Worker> Workers { get; }

        /// <summary>
        /// StartNextJob switches this off as soon as an idle worker finds nothing to run.
        /// </summary>
        public bool ProcessQueue { get; set; }
		public DateTime	ProcessingStarted { get; private set; }

        public bool ProcessRandomOrder { get; set; }

		public IReadOnlyList<Job> JobsQueue => _jobsQueue.AsReadOnly();
		public IReadOnlyList<Job> JobsDone => _jobsDone.AsReadOnly();

		public int JobsFailed { get; private set; }
		public int JobsRequeued { get; private set; }

        /// <summary>
        /// Filled here and drained elsewhere; each entry mirrors one change to JobsQueue or
        /// JobsDone.
        /// </summary>
        public Queue<BatchRunnerGuiEvent> GuiEvents { get; }

		public BatchRunner(IMessagePubSub ps)
		{			
			Workers = [];
			_jobsQueue = [];
			_jobsDone = [];
            GuiEvents = [];

			_pubSub = ps;
			_pubSub.MessageReceived += PubSubOnMessageReceived;
		}

		/// <summary>
		/// GetWorker registers any unknown Topic as a new worker, so the first message from a
		/// worker adds it to Workers.
		/// </summary>
		private void PubSubOnMessageReceived(WorkerMessage message)
		{
			// Idle only updates the status; the next job is handed out later by CheckIdleWorkers.
			if (message is WorkerIdle)
			{
				Worker? worker = GetWorker(message.Topic);
				if (worker != null)
				{
                    worker.Status = WorkerStatus.Idle;
				}
			}
			else if (message is JobSucceeded)
			{
				Worker? worker = GetWorker(message.Topic);
				// The outcome is recorded before the worker is marked idle and its job cleared.
				ProcessJobDone(worker.CurrentJob, true);
				worker.Status = WorkerStatus.Idle;
                worker.CurrentJob = null;
			}
			else if (message is JobFailed)
			{
				Worker? worker = GetWorker(message.Topic);
                ProcessJobDone(worker.CurrentJob, false);
                worker.Status = WorkerStatus.Idle;
                worker.CurrentJob = null;
            }
			else if (message is WorkerExited)
			{
				RemoveWorker(message.Topic);
			}
			else if (message is LogMessage)
			{
				Worker? worker = GetWorker(message.Topic);
				worker.AddLogMessage(((LogMessage)message).Message);
			}
		}

		/// <summary>
		/// A job still running when its worker exits is marked Failed here directly and never goes
		/// through ProcessJobDone, so it is never auto-requeued and its log is not auto-saved.
		/// </summary>
		private void RemoveWorker(string id)
		{
			Worker? worker = GetWorker(id);

            if (worker.CurrentJob != null)
            {
                ++JobsFailed;
                worker.CurrentJob.Status = JobStatus.Failed;
                worker.CurrentJob.Log.Add("Worker exited");                
                _jobsDone.Add(worker.CurrentJob);
                GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobsDoneAddItem, worker.CurrentJob));
            }

            Workers.Remove(worker);
		}

		/// <summary>
		/// Example with the RequeueCount setting at 2: attempts with RequeueCount 0 and 1 fail and
		/// are requeued. The copy with 2 fails, 2 &lt; 2 is false, and it ends Failed, so there are
		/// three attempts in all.
		/// </summary>
		private void ProcessJobDone(Job job, bool success)
		{
			if (job == null) return; // a worker this runner gave no job (e.g. one it had not heard of)
			_jobsDone.Add(job);
            GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobsDoneAddItem, job));
            if (scenProcBatchRunner.scenProcBatchRunnerSettings.Default.AutoSaveLogs)
            {
                job.SaveLogFile(scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LogFileFolder);
            }

            if (success)
			{
				job.Status = JobStatus.Succeeded;
			}
			else
			{
				if (scenProcBatchRunner.scenProcBatchRunnerSettings.Default.AutoRequeueFailed &&
					job.RequeueCount < scenProcBatchRunner.scenProcBatchRunnerSettings.Default.RequeueCount)
				{
					// The original stays in the done list with status Requeued, while the copy
					// joins the queue under a fresh ID.
					Job job2 = job.Requeue();					
					AddJob(job2);
					++JobsRequeued;
				}
				else
				{
					job.Status = JobStatus.Failed;
					++JobsFailed;
				}
			}
		}

		/// <summary>
		/// Linear search by ID; it never returns null, because an unknown ID is added as a new
		/// Worker.
		/// </summary>
		private Worker GetWorker(string id)
		{
			foreach (Worker w in Workers)
			{
				if (w.ID == id)
				{
					return w;
				}
			}

			Worker worker = new Worker(id);            
            Workers.Add(worker);
			return worker;
		}

		private void StartNextJob(Worker worker)
		{
			if (ProcessQueue && JobsQueue.Count > 0)
			{
				// Index 0 makes the queue first-in first-out unless random order is on.
				int	i = 0;
				if (ProcessRandomOrder)
				{
					// The upper bound of Next is exclusive, so any queued job may be picked.
					i = Utils.RandomHelper.Instance.Next(0, _jobsQueue.Count);
				}

				Job job = JobsQueue[i];			
				worker.AssignJob(job);
				PublishStartJob(worker.ID, job);
				_jobsQueue.RemoveAt(i);

                GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobQueueRemoveItem, job));
			}
			else
			{
				// This turns processing off for the whole runner, so jobs added later wait until
				// ToggleProcessing(true).
				worker.AssignNoJob();
				ProcessQueue = false;
			}
		}

		private void PublishStartJob(string topic, Job job)
		{
			// MaxJobTime is in minutes; for example, 30 becomes a MaximumDurationSeconds of 1800.
			StartJob startJob = new StartJob(topic)
			{
				Script = job.Script,
				UserVariables = job.UserVariables.ToArray(),
				MaximumDurationSeconds = scenProcBatchRunner.scenProcBatchRunnerSettings.Default.MaxJobTime * 60
			};
			_pubSub.PublishMessage(startJob);
		}

		public void CommandExitAllWorkers()
		{			
			// Uses the topic "ALL" in place of a single worker ID.
			ExitWorker message = new ExitWorker("ALL");
			_pubSub.PublishMessage(message);            
		}

		/// <summary>
		/// index is a position in Workers, whose order shifts as workers register and exit.
		/// </summary>
		public void CommandExitWorker(int index)
		{
			Worker? worker = Workers[index];            
			ExitWorker message = new ExitWorker(worker.ID);
			_pubSub.PublishMessage(message);
		}

        public void CommandCancelJob(int index)
        {
            Worker? worker = Workers[index];
            CancelJob message = new CancelJob(worker.ID);
            _pubSub.PublishMessage(message);
        }

		/// <summary>
		/// True when Workers is empty.
		/// </summary>
		public bool AllWorkersIdle
		{
			get
			{
				foreach (Worker w in Workers)
				{
					if (w.Status != WorkerStatus.Idle)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void ClearJobsQueue()
		{
			_jobsQueue.Clear();
            GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobQueueCleared));
		}        

		public void AddJob(Job job)
		{
			job.ID = ++_jobCount;
			_jobsQueue.Add(job);
            GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobQueueAddItem, job));
        }

		/// <summary>
		/// Raises a single refresh event rather than one add event per job.
		/// </summary>
		public void AddJobs(List<Job> jobs)
		{
			foreach (Job j in jobs)
			{
				j.ID = ++_jobCount;
			}
			_jobsQueue.AddRange(jobs);
            GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobQueueRefresh));             
        }

		public void ClearJobsDone()
		{
			_jobsDone.Clear();
			JobsFailed = 0;
			JobsRequeued = 0;
            GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobsDoneCleared));
		}

		/// <summary>
		/// Failed and Requeued jobs are kept.
		/// </summary>
		public void RemoveSucceededJobs()
		{
			List<Job>	jobsDoneNew = new List<Job>();
			foreach (Job job in _jobsDone)
			{
				if (job.Status != JobStatus.Succeeded)
				{
					jobsDoneNew.Add(job);
				}
			}
			_jobsDone = jobsDoneNew;
            GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobsDoneRefresh));
        }

		/// <summary>
		/// Copies keep their RequeueCount, and the originals stay Failed in the done list; jobs
		/// marked Requeued are not copied.
		/// </summary>
		public void RequeueFailedJobs()
		{
			List<Job> requeuedJobs = new List<Job>();
			foreach (Job job in _jobsDone)
			{
				if (job.Status == JobStatus.Failed)
				{
					Job newJob = job.Copy();					
					requeuedJobs.Add(newJob);
				}
			}
            AddJobs(requeuedJobs);
		}

		/// <summary>
		/// Scales the elapsed time by the queued/done ratio. Example: 30 queued, 10 done and 600 s
		/// elapsed give 3 × 600 = 1800 s, so the result is now plus 30 minutes; it stays "unknown"
		/// until a job finishes.
		/// </summary>
		public string ExpectedDone
		{
			get
			{
				if (ProcessQueue && _jobsDone.Count > 0)
				{
					double progress = Convert.ToDouble(_jobsQueue.Count) / Convert.ToDouble(_jobsDone.Count);
					TimeSpan elapsed = (DateTime.Now - ProcessingStarted).Duration();
					TimeSpan t = new TimeSpan(0, 0, Convert.ToInt32(elapsed.TotalSeconds * progress));
					return $"{(DateTime.Now + t)}";
				}
				else
				{
					return "unknown";
				}
			}
		}       

		/// <summary>
		/// Resets the start time whether processing is turned on or off.
		/// </summary>
		public void ToggleProcessing(bool active)
        {
			ProcessQueue = active;
			ProcessingStarted = DateTime.Now;            
        }

        public void CheckIdleWorkers()
        {
            foreach (Worker w in Workers)
            {
                if (w.Status == WorkerStatus.Idle)
                {
                    StartNextJob(w);
                }
            }
        }

        /// <summary>
        /// A requeueCount of 0 or an empty logFolder turns that option off but leaves the old count
        /// or folder setting in place. Jobs already running on workers are untouched; only the done
        /// list and the queue are replaced.
        /// </summary>
        public void OnNewJobs(List<Job> jobs, int timeout, int requeueCount, string logFolder)
		{
            scenProcBatchRunner.scenProcBatchRunnerSettings.Default.MaxJobTime = timeout;
            scenProcBatchRunner.scenProcBatchRunnerSettings.Default.AutoRequeueFailed = (requeueCount > 0);
            if (scenProcBatchRunner.scenProcBatchRunnerSettings.Default.AutoRequeueFailed)
            {
                scenProcBatchRunner.scenProcBatchRunnerSettings.Default.RequeueCount = requeueCount;
            }
            // Automatically save logs if folder path is specified
            scenProcBatchRunner.scenProcBatchRunnerSettings.Default.AutoSaveLogs = (logFolder != string.Empty);
            if (scenProcBatchRunner.scenProcBatchRunnerSettings.Default.AutoSaveLogs)
            {
                scenProcBatchRunner.scenProcBatchRunnerSettings.Default.LogFileFolder = logFolder;
            }

			// Clear done jobs
			_jobsDone.Clear();
			JobsFailed = 0;
			JobsRequeued = 0;
            GuiEvents.Enqueue(new BatchRunnerGuiEvent(BatchRunnerGuiEventType.JobsDoneCleared));

			// Create new job queue
            _jobsQueue.Clear();
            AddJobs(jobs);

			ToggleProcessing(true);
        }

    }
}
