/*
 * Gives static access to the shared default settings object. Reset and Save pass straight through
 * to it, and the two requeue properties read and write the same AutoRequeueFailed and RequeueCount
 * values that OptionsForm edits, so a change made either way is seen by the other.
 */
namespace EvviRex.scenProc.BatchRunner
{
    using EvviRex.scenProcBatchRunner;

    public static class scenProcBatchRunnerSettingsWrapper
    {
        public static void Reset()
        {
            scenProcBatchRunnerSettings.Default.Reset();
        }

        public static void Save()
        {
            scenProcBatchRunnerSettings.Default.Save();
        }

        public static bool AutoRequeueFailed
        {
            get
            {
                return scenProcBatchRunnerSettings.Default.AutoRequeueFailed;
            }
            set
            {
                scenProcBatchRunnerSettings.Default.AutoRequeueFailed = value;
            }
        }

        public static int RequeueCount
        {
            get
            {
                return scenProcBatchRunnerSettings.Default.RequeueCount;
            }
            set
            {
                scenProcBatchRunnerSettings.Default.RequeueCount = value;
            }
        }
    }
}
