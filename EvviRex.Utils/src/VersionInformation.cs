using System.Reflection;

namespace EvviRex.Utils
{
    public static class VersionInformation
    {
        /// <summary>
        /// The assembly version of the program file (e.g. "1.4.2.0"); when the path is no .NET
        /// assembly (under Mono the process is the mono runtime), the version of the started program.
        /// </summary>
        public static string GetExecutingAssemblyVersion(string path)
        {
            try
            {
                return AssemblyName.GetAssemblyName(path).Version.ToString();
            }
            catch (Exception e) when (e is ArgumentException || e is IOException || e is BadImageFormatException)
            {
                return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
            }
        }

        /// <summary>
        /// A development (pre-)release carries a suffix in its informational version, e.g. "1.5.0-beta".
        /// </summary>
        public static bool IsDevelopmentRelease =>
            (Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "").Contains("-");
    }
}
