// Stand-in for Microsoft.WindowsAPICodePack.Taskbar: the taskbar progress is the Windows shell's; here the platform
// reports itself unsupported and the calls do nothing.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState
    {
        NoProgress,
        Normal
    }

    public class TaskbarManager
    {
        public static bool IsPlatformSupported => false;

        public static TaskbarManager Instance { get; } = new TaskbarManager();

        public void SetProgressState(TaskbarProgressBarState state, IntPtr windowHandle)
        {
        }

        public void SetProgressValue(int currentValue, int maximumValue, IntPtr windowHandle)
        {
        }
    }
}
