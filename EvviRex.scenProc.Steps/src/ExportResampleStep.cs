/*
 * Gives export steps a scratch folder per cell index under the shared temp location, and runs the
 * external resample compiler on the resample.inf inside it. A subclass creates the folder, writes
 * its inputs, compiles, optionally copies the files out and removes the folder. Each helper
 * rebuilds the path from the index, so the same index must be used throughout.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Emgu.CV;

namespace EvviRex.scenProc.Steps
{
    public abstract class ExportResampleStep : ProcStep
    {
        protected ExportResampleStep(string name, string purpose, int[] numberAllowedAttributes) : base(name, purpose, numberAllowedAttributes, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
        }
        private static string BuildFolder(int index)
        {
            return TempFolder.TempFolderPath($"cell{index}");
        }

        internal string CreateTempFolder(int index)
        {
            string buildPath = BuildFolder(index);
            if (!Directory.Exists(buildPath))
            {
                Directory.CreateDirectory(buildPath);
            }
            return buildPath;
        }

        /// <summary>
        /// Copies only top-level files, overwriting same-named files in the output folder.
        /// </summary>
        internal void CopySourceFiles(int index, string outputFolder)
        {
            foreach (var file in Directory.GetFiles(BuildFolder(index)))
            {
                File.Copy(file, Path.Combine(outputFolder, Path.GetFileName(file)), true);
            }
        }

        internal void RemoveTempFolder(int index)
        {
            Directory.Delete(BuildFolder(index), true);
        }

        internal void CompileBgl(string compilePath)
        {
            using (var process = new Process())
            {
                // Running inside the build folder lets the bare name resample.inf resolve there.
                process.StartInfo.WorkingDirectory = compilePath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.FileName = ObjectWriterSettingsWrapper.resamplePath;
                process.StartInfo.Arguments += "resample.inf";
                process.StartInfo.CreateNoWindow = true;
                process.OutputDataReceived += ProcessOutputHandler;
                process.ErrorDataReceived += ProcessOutputHandler;

                // Asynchronous reads may only begin after Start; the parameterless WaitForExit
                // also waits for the redirected streams to drain, so every line reaches the
                // handler first.
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                process.WaitForExit();
            }
        }

        /// <summary>
        /// Lines containing Cell and a percent sign are treated as progress: the text inside the
        /// parentheses, minus its last character, is parsed, so (45.5%) gives 45.5, reported as
        /// 0.455. Other non-empty lines are logged, as errors when they contain resample failed in
        /// any case.
        /// </summary>
        private void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                if (outLine.Data.Contains("Cell") && outLine.Data.Contains("%"))
                {
                    var idx1 = outLine.Data.IndexOf('(');
                    var idx2 = outLine.Data.IndexOf(')');
                    var progressValue = Convert.ToDouble(outLine.Data.Substring(idx1 + 1, idx2 - idx1 - 2));
                    RaiseProgressMessage(progressValue / 100.0, "Resample compile");
                }
                else
                {
                    var msg = outLine.Data;
                    RaiseEventLogMessage(msg, msg.Contains("resample failed", StringComparison.OrdinalIgnoreCase) ? EventLogLevel.Error : EventLogLevel.Information);
                }
            }
        }
    }
}
