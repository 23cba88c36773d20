/*
 * Checks for a .NET 8 runtime and gives its download page.
 */
using System;

namespace EvviRex.Utils
{
    public static class DotNetVersion
    {
        /// <summary>
        /// Only the runtime running this process counts.
        /// </summary>
        public static bool DotNet8Installed => Environment.Version.Major == 8;

        public static string DotNet8Link => @"https://dotnet.microsoft.com/en-us/download/dotnet/8.0";
    }
}
