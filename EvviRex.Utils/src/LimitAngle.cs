namespace EvviRex.Utils
{
    public static class LimitAngle
    {
        /// <summary>
        /// The same direction as an angle in [0, 360): -90 gives 270, 450 gives 90.
        /// </summary>
        public static double LimitAngle360(this double angle)
        {
            angle %= 360.0;
            return angle < 0 ? angle + 360.0 : angle;
        }
    }
}
