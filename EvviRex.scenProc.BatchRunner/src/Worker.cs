/*
 * Tracks one worker, which is either Idle with no job or Running a Job it was given along with
 * that job's start time. AssignJob and AssignNoJob switch between the two states, log messages
 * reach only the current job, and ToString renders a tab-separated status line.
 */
using System;

namespace EvviRex.scenProc.BatchRunner
{
    public class Worker
    {
        public string ID { get; set; }

        // Status
        public WorkerStatus Status { get; set; }

        // CurrentJob only has a value when Status is Running
        public Job? CurrentJob { get; set; }

        public DateTime StartTime { get; set; }

        public Worker(string id)
        {
            ID = id;
            Status = WorkerStatus.Idle;
        }

        public void AssignJob(Job job)
        {
            CurrentJob = job;
            Status = WorkerStatus.Running;
            // AssignNoJob leaves StartTime alone, so after a job ends it still holds that job's
            // start.
            StartTime = DateTime.Now;
        }

        public void AssignNoJob()
        {
            CurrentJob = null;
            Status = WorkerStatus.Idle;
        }

        public void AddLogMessage(string message)
        {
            // Messages that arrive while no job is assigned are dropped.
            if (CurrentJob != null)
            {
                CurrentJob.Log.Add(message);
            }
        }

        public override string ToString()
        {
            if (CurrentJob != null)
            {
                var userVariables = string.Empty;
                // The variables are joined with a trailing space, so "a b " is produced for
                // variables a and b.
                foreach (string variable in CurrentJob.UserVariables)
                {
                    userVariables += variable + " ";
                }
                return $"{ID}\t{Status}\t{StartTime}\t{CurrentJob.ID}\t{CurrentJob.Script}\t{userVariables}";
            }

            // An idle worker prints only its ID and status.
            return $"{ID}\t{Status}";
        }
    }
}
