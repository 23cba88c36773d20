/*
 * Runs Tools\bglc_9.exe from the application's base directory with -mdl and the given file, hidden
 * and synchronously, and reports success only when the exit code is 0.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace EvviRex.Utils.FS;

/// <summary>
/// It runs the BGL compiler from the tools folder on a file.
/// </summary>
public static class Bglc9
{
    public static bool CompileAsm(string filename)
    {
        string startPath = Path.Combine(AppContext.BaseDirectory, "Tools");
        using Process process = new ();
        process.StartInfo.WorkingDirectory = startPath;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = false;
        process.StartInfo.FileName = $"{startPath}\\bglc_9.exe";
        process.StartInfo.ArgumentList.Add("-mdl");
        // A null filename is passed as an empty argument rather than omitted.
        process.StartInfo.ArgumentList.Add(filename ?? string.Empty);
        process.StartInfo.CreateNoWindow = true;
        process.Start();
        process.WaitForExit();

        return process.ExitCode == 0;
    }
}
