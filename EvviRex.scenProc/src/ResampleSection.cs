/*
 * Base for resample sections that take one command/value line at a time.
 */
namespace EvviRex.scenProc
{
    public abstract class ResampleSection
    {
        public abstract void AddLine(string command, string value);
    }
}
