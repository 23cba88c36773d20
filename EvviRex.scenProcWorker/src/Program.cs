/*
 * Runs either an options dialog or a scenery-processing worker that talks to a runner over
 * publish/subscribe ports. In worker mode, InitWorker reads optional ports and a host from the
 * arguments, keeps the system awake, and wires a SceneryProcessor and a MessagePubSub into a
 * Worker. It also registers a console control handler that cleans up and exits. It then polls the
 * worker until it is no longer alive, may launch a replacement process, cleans up and restores the
 * previous execution state.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Messages;
using EvviRex.scenProc.Processor;
using EvviRex.scenProc.Editor;
using EvviRex.Utils;
using EvviRex.Interfaces.Interfaces;
// ReSharper disable LocalizableElement

namespace EvviRex.scenProcWorker
{
    public class Program
    {
        private enum CtrlType
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT = 1,
            CTRL_CLOSE_EVENT = 2,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT = 6
        }

        private delegate bool EventHandler(CtrlType sig);
        /// <summary>
        /// Held in a static field so the delegate handed to SetConsoleCtrlHandler stays reachable
        /// and is not collected while native code can still call it.
        /// </summary>
        private static EventHandler _handler;

        [DllImport("Kernel32", EntryPoint = "SetConsoleCtrlHandler")]
        private static extern bool SetConsoleCtrlHandler(EventHandler handler, bool add);

        [STAThread]
        public static void Main(string[] args)
        {
            // Only a single argument equal to --options, in any letter case, opens the dialog; any
            // other arguments start a worker.
            if ((args.Length == 1) && (args[0].ToLower() == "--options"))
            {
                ShowOptions();
                return;
            }
            InitWorker(args);

        }

        private static void ShowOptions()
        {
            var dlg = new OptionsForm();
            dlg.ShowDialog();
        }

        private static void InitWorker(string[] args)
        {
            var publisherPort = 8000;
            var subscriberPort = 8001;
            var hostAddress = IpAddress.GetLocalIpAddress();
            // Arguments are positional: publisher port, subscriber port, host. For example, a
            // single argument 9000 changes only the publisher port and keeps subscriber port 8001
            // and the local address. Convert.ToInt32 throws on a non-numeric port.
            if (args.Length > 0)
            {
                publisherPort = Convert.ToInt32(args[0]);
            }

            if (args.Length > 1)
            {
                subscriberPort = Convert.ToInt32(args[1]);
            }

            if (args.Length > 2)
            {
                hostAddress = args[2];
            }

            // The previous state returned here is restored at the end of InitWorker.
            var sleepFlags = NativeMethods.SetThreadExecutionState(NativeMethods.ES_CONTINUOUS | NativeMethods.ES_SYSTEM_REQUIRED);
            Console.WriteLine(@"scenProc Worker starting...");
            ISceneryProcessor proc = new SceneryProcessor(null);
            var msgPs = new MessagePubSub(">tcp://" + hostAddress, publisherPort, false);
            Console.WriteLine($@"Publishing to runner on {hostAddress} using port {publisherPort}");

            var worker = new Worker(proc, msgPs, subscriberPort);

            // Environment.Exit ends the process, so the return is never reached.
            _handler += sig =>
            {
                Console.WriteLine(@"Ctrl-C or application close encountered");
                worker.Cleanup();
                System.Threading.Thread.Sleep(500);
                Environment.Exit(-1);
                return true;
            };

            SetConsoleCtrlHandler(_handler, true);


            // Worker clears Alive on an exit command, on a runner exit, or on the cancellation or
            // timeout of a busy job.
            while(worker.Alive)
            {
                System.Threading.Thread.Sleep(500);
            }

            if (worker.Restart)
            {
                // A cancelled or timed-out job leaves the processor in an unknown state, so a
                // fresh process is started with the same ports and host instead of reusing this
                // one.
                // Started from the batch runner's executable, the first argument selects worker mode.
                var workerMode = Assembly.GetEntryAssembly() == typeof(Program).Assembly ? "" : "worker ";
                Process.Start(Assembly.GetEntryAssembly().Location,$"{workerMode}{publisherPort} {subscriberPort} {hostAddress}");
            }
            worker.Cleanup();
            System.Threading.Thread.Sleep(500);
            NativeMethods.SetThreadExecutionState(sleepFlags);
        }
    }
}
