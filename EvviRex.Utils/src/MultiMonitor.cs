namespace EvviRex.Utils
{
    public static class MultiMonitor
    {
        /// <summary>
        /// True when some part of the rectangle lies on the working area of any screen.
        /// </summary>
        public static bool IsVisibleOnAnyScreen(Rectangle rectangle) =>
            Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(rectangle));
    }
}
