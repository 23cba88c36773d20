/*
 * Exposes the Win32 SetThreadExecutionState call and two of its flags, which the worker combines
 * to keep the system from sleeping while it runs.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace EvviRex.scenProcWorker
{
    internal static class NativeMethods
    {
        // Import SetThreadExecutionState Win32 API and necessary flags
        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        public static extern uint SetThreadExecutionState(uint esFlags);
        public const uint ES_CONTINUOUS = 0x80000000;
        public const uint ES_SYSTEM_REQUIRED = 0x00000001;
    }
}
