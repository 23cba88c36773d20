/*
 * Carries one unit of work: a script, its user variables, a log and a status. Only ID, Script and
 * UserVariables are marked as data members for serialization. Requeue and Copy build new jobs for
 * the queue and leave the ID to be set when the job is queued.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.BatchRunner
{
    [DataContract]
    public class Job
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string? Script { get; set; }

        [DataMember]
        public List<string>? UserVariables { get; set; }
        public List<string>? Log { get; set; }
        public JobStatus Status { get; set; }
        public int RequeueCount { get; set; }

        public Job()
        {
            UserVariables = [];
            Log = [];            
        }

        /// <summary>
        /// The original becomes Requeued, and the copy is Queued with one more RequeueCount.
        /// </summary>
        public Job Requeue()
        {            
            Job job = Copy();
            job.Status = JobStatus.Queued;
            ++job.RequeueCount;
            Status = JobStatus.Requeued;
            return job;
        }

        /// <summary>
        /// The copy shares the same UserVariables list object, starts with an empty Log, and keeps
        /// ID 0 until queued.
        /// </summary>
        public Job Copy()
        {
            Job job = new Job();            
            job.Script = Script;
            job.UserVariables = UserVariables;
            job.RequeueCount = RequeueCount;
            return job;
        }

        /// <summary>
        /// Tab-separated; each user variable is followed by a space, so the text ends with one.
        /// </summary>
        public override string ToString()
        {
            string userVariableString = string.Empty;
            foreach (string v in UserVariables)
            {
                userVariableString += $"{v} ";
            }

            return string.Format("{0}\t{1}\t{2} {3}", ID, Status, Script, userVariableString);
        }

        /// <summary>
        /// Writes ID.log and replaces any file of that name; a missing folder silently skips the
        /// save.
        /// </summary>
        public void SaveLogFile(string folder)
        {
            if (Directory.Exists(folder))
            {
                StreamWriter outFile = new StreamWriter(Path.Combine(folder, $"{ID}.log"));
                foreach (string l in Log)
                {
                    outFile.WriteLine(l);
                }
                outFile.Close();
            }
        }
    }

}
