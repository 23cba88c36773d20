// Stand-in for OpenTK 4's OpenTK.Windowing.Common enums that the designer sets on a GLControl.
namespace OpenTK.Windowing.Common
{
    public enum ContextAPI
    {
        OpenGL
    }

    public enum ContextFlags
    {
        Default
    }

    public enum ContextProfile
    {
        Compatability
    }
}
