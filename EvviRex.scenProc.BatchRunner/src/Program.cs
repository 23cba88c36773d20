using System;
using System.Linq;
using System.Windows.Forms;

namespace EvviRex.scenProc.BatchRunner
{
    static class Program
    {
        /// <summary>
        /// The runner starts its own executable as "worker &lt;pub&gt; &lt;sub&gt;" and "worker --options": a
        /// leading "worker" runs the scenProc worker with the remaining arguments, anything else the
        /// runner window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "worker")
            {
                EvviRex.scenProcWorker.Program.Main(args.Skip(1).ToArray());
                return;
            }
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
