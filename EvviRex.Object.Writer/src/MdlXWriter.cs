/*
 * The four export formats share one pipeline whose only per-format differences are the XtoMDL path
 * and the X flavour, both picked by switches that fall back to FSX. WriteFormat runs strictly in
 * order: X file, blocking XtoMDL run, optional ASM patching and recompile, then deletion of the
 * intermediates the settings do not keep. CheckSettingsCorrectForUsage checks the decimal
 * separator, the tool path and the tool's prerequisites, stopping at the first failing stage.
 */
using System.Diagnostics;
using System.Threading;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Writes an FSX/P3D MDL: the model goes to an X file through XWriter, XtoMDL compiles it, and
    /// when a tweak is set the kept ASM files are patched by AsmTweaker and compiled again.
    /// </summary>
    public class MdlXWriter : ObjectWriter
    {
        private readonly XWriter _xWriter;

        /// <summary>
        /// The four arrays are parallel, index 0 FSX, 1 P3D v2, 2 P3D v4, 3 P3D v4.4, so
        /// extensions, descriptions and formats must stay in the same order.
        /// </summary>
        public MdlXWriter(ITextureCache textureCache) : base(["mdl", "mdl", "mdl", "mdl"],
            ["FSX MDL object", "P3D v2 MDL object", "P3D v4 MDL object", "P3D v4.4 MDL object"],
            [ShortFormat.MDL_X, ShortFormat.MDL_P2, ShortFormat.MDL_P4, ShortFormat.MDL_P44],
            new MultipleRepresentationSupport[4])
        {
            _xWriter = new XWriter(textureCache);
        }

        /// <summary>
        /// Any format not listed, MDL_X included, falls back to the FSX path, and GetXFormat
        /// likewise falls back to X_X.
        /// </summary>
        private static string GetXtoMdlPath(ShortFormat format) =>
            format switch
            {
                ShortFormat.MDL_P2 => ObjectWriterSettings.Default.P3Dv2_XtoMDLPath,
                ShortFormat.MDL_P4 => ObjectWriterSettings.Default.P3Dv4_XtoMDLPath,
                ShortFormat.MDL_P44 => ObjectWriterSettings.Default.P3Dv44_XtoMDLPath,
                _ => ObjectWriterSettings.Default.FSX_XtoMDLPath
            };

        private static ShortFormat GetXFormat(ShortFormat format) =>
            format switch
            {
                ShortFormat.MDL_P2 => ShortFormat.X_P2,
                ShortFormat.MDL_P4 => ShortFormat.X_P4,
                ShortFormat.MDL_P44 => ShortFormat.X_P44,
                _ => ShortFormat.X_X
            };

        /// <summary>
        /// True when any of the five tweaks is on; it both adds /KEEP so the ASM files exist to
        /// patch and starts the tweak stage after XtoMDL.
        /// </summary>
        private static bool TweakAsm =>
            ObjectWriterSettings.Default.NoShadow || ObjectWriterSettings.Default.RotateToUser ||
            ObjectWriterSettings.Default.RotateWithWind || ObjectWriterSettings.Default.LongAnimationTweak ||
            ObjectWriterSettings.Default.UnlimitedExportTweak;

        public override bool CheckSettingsCorrectForUsage(bool visualFeedback, ShortFormat format)
        {
            // The check reads the calling thread's culture, so its result depends on which thread
            // asks.
            if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".")
            {
                RaiseFeedback(visualFeedback, "The decimal character on your machine is not set to dot. This is required for XtoMDL to run, please change it in your Windows Regional settings in the Control Panel.");
                return false;
            }

            var toolPath = GetXtoMdlPath(format);
            // The path is lowercased before the extension test, so .EXE also passes.
            if (!File.Exists(toolPath) || Path.GetExtension(toolPath.ToLower()) != ".exe")
            {
                RaiseFeedback(visualFeedback, "Failed to locate XtoMDL, please update the path in the options.");
                return false;
            }

            var prerequisites = new XtoMdlPrerequisites();
            if (!prerequisites.CheckPrerequisites(toolPath))
            {
                foreach (var error in prerequisites.Errors)
                {
                    RaiseFeedback(visualFeedback, error.Key, error.Value);
                }
                return false;
            }

            return true;
        }

        private void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!string.IsNullOrEmpty(outLine.Data))
            {
                // Classification is by case-insensitive substring, so error wins over warning when
                // a line holds both, and a word merely containing error also logs as Error.
                var level = outLine.Data.Contains("error", StringComparison.OrdinalIgnoreCase) ? EventLogLevel.Error
                    : outLine.Data.Contains("warning", StringComparison.OrdinalIgnoreCase) ? EventLogLevel.Warning
                    : EventLogLevel.Information;
                RaiseLogEvent(outLine.Data, level, "XtoMDL");
            }
        }

        protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
        {
            // The X and ASM names come from the output name, so plane.mdl uses plane.x and
            // plane.asm in the same folder.
            var xFileName = Path.ChangeExtension(filename, ".x");
            var asmFileName = Path.ChangeExtension(filename, ".asm");
            _xWriter.Write(xFileName, objectModel, GetXFormat(format));

            using (var xtoMdl = new Process())
            {
                xtoMdl.StartInfo.WorkingDirectory = Path.GetDirectoryName(filename);
                xtoMdl.StartInfo.UseShellExecute = false;
                xtoMdl.StartInfo.RedirectStandardOutput = true;
                xtoMdl.StartInfo.CreateNoWindow = true;
                xtoMdl.StartInfo.FileName = GetXtoMdlPath(format);
                xtoMdl.StartInfo.ArgumentList.Add("/XANIM");
                // The tweaks patch the ASM files XtoMDL keeps.
                if (ObjectWriterSettings.Default.KeepASMFile || TweakAsm)
                    xtoMdl.StartInfo.ArgumentList.Add("/KEEP");
                if (ObjectWriterSettings.Default.NoCrash)
                    xtoMdl.StartInfo.ArgumentList.Add("/NOCRASH");
                if (ObjectWriterSettings.Default.SampleXML)
                    xtoMdl.StartInfo.ArgumentList.Add("/XMLSAMPLE");
                xtoMdl.StartInfo.ArgumentList.Add("/OUT:" + filename);
                xtoMdl.StartInfo.ArgumentList.Add(xFileName);
                xtoMdl.OutputDataReceived += ProcessOutputHandler;
                xtoMdl.Start();
                // BeginOutputReadLine must come after Start; the parameterless WaitForExit also
                // waits for redirected output to drain, so every line is logged before the tweaks
                // run.
                xtoMdl.BeginOutputReadLine();
                xtoMdl.WaitForExit();
            }

            if (TweakAsm)
            {
                // The tweaks run in a fixed order on one AsmTweaker, then CompileMdl rebuilds the
                // MDL once; a failed compile is logged, not thrown.
                var tweaker = new AsmTweaker(asmFileName);
                if (ObjectWriterSettings.Default.NoShadow)
                    tweaker.ApplyNoShadowTweak();
                if (ObjectWriterSettings.Default.RotateToUser)
                    tweaker.ApplyRotateToUserTweak();
                if (ObjectWriterSettings.Default.RotateWithWind)
                    tweaker.ApplyRotateWithWindTweak();
                if (ObjectWriterSettings.Default.LongAnimationTweak)
                    tweaker.ApplyAnimationTweak();
                if (ObjectWriterSettings.Default.UnlimitedExportTweak)
                {
                    // One call per LOD of each representation.
                    var external = objectModel.GetOnlyRepresentation(NodeRepresentation.External).GetLods().Select(_ => 1).ToList();
                    var inside = objectModel.HasRepresentation(NodeRepresentation.Internal)
                        ? objectModel.GetOnlyRepresentation(NodeRepresentation.Internal).GetLods().Select(_ => 1).ToList()
                        : new List<int>();
                    tweaker.ApplyUnlimitedExportTweak(external, inside);
                }
                if (!tweaker.CompileMdl())
                    RaiseLogEvent("Failed to compile the tweaked ASM file " + asmFileName, EventLogLevel.Error);
            }

            // Cleanup comes after the tweak stage so the ASM file still exists while patched; for
            // plane.mdl the second file removed is plane_0.asm.
            if (!ObjectWriterSettings.Default.KeepXFile)
                File.Delete(xFileName);
            if (!ObjectWriterSettings.Default.KeepASMFile)
            {
                File.Delete(asmFileName);
                File.Delete(Path.ChangeExtension(filename, null) + "_0.asm");
            }
        }
    }
}
