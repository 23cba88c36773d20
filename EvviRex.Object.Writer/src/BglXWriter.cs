/*
 * Turns a scenery into a BGL file in three steps. It writes each object model to its own MDL file,
 * writes an XML placement file beside them, and runs the external BGLComp compiler on that XML in
 * the output folder. The requested ShortFormat is mapped to an FsVersion in _bglVersion. That one
 * field then picks the compiler path, the MDL sub-writer and its format, and the XML and TXT
 * variants. Both entry points call SetVersion before anything reads it. Compiler output goes to
 * the log, and the XML and MDL files are deleted afterwards unless settings keep them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer
{
    public class BglXWriter : SceneryWriter
    {
        /// <summary>
        /// FS2004 models go through this writer and every other version through _mdlXWriter; both
        /// are built once and reused for every model and call.
        /// </summary>
        private readonly Mdl9Writer _mdl9Writer;
        private readonly MdlXWriter _mdlXWriter;
        private readonly XmlWriter _xmlWriter = new XmlWriter();
        /// <summary>
        /// Shared state read by GetBglCompPath, CheckXtoMdlPath and WriteFormat, so SetVersion must
        /// run before any of them.
        /// </summary>
        private FsVersion _bglVersion;


        /// <summary>
        /// The four arrays are parallel: the same index gives one output choice's extension,
        /// description, format and representation support, five in all.
        /// </summary>
        public BglXWriter(ITextureCache textureCache) : base(["bgl", "bgl", "bgl", "bgl", "bgl"],
            ["FS2004 BGL file", "FSX BGL file", "P3D v2 BGL file", "P3D v4 BGL file", "P3D v4.4 BGL file"],
            [ShortFormat.BGL_9, ShortFormat.BGL_X, ShortFormat.BGL_P2, ShortFormat.BGL_P4, ShortFormat.BGL_P44],
            new MultipleRepresentationSupport[5])
        {
            _mdl9Writer = new Mdl9Writer(textureCache);
            _mdlXWriter = new MdlXWriter(textureCache);
        }
        public bool CheckSubWriterSettings { get; set; } = true;

        /// <summary>
        /// Called once per line the compiler prints; null or empty lines, such as the one raised
        /// when the stream closes, are dropped. Matching is case-insensitive and tests "error"
        /// first, so "1 error, 2 warnings" is logged as an error.
        /// </summary>
        private void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (!string.IsNullOrEmpty(outLine.Data))
            {
                var logLevel = EventLogLevel.Information;
                if (outLine.Data.Contains("error", StringComparison.OrdinalIgnoreCase))
                {
                    logLevel = EventLogLevel.Error;
                }
                else if (outLine.Data.Contains("warning", StringComparison.OrdinalIgnoreCase))
                {
                    logLevel = EventLogLevel.Warning;
                }

                RaiseLogEvent(outLine.Data, logLevel, "BGLComp");
            }
        }

        public override bool CheckSettingsCorrectForUsage(bool visualFeedback, ShortFormat format)
        {
            // Must come first because GetBglCompPath below reads the version it sets.
            SetVersion(format);
            // Only the calling thread's current culture is tested, and this check runs before the
            // compiler path is looked at.
            if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator != ".")
            {
                RaiseFeedback(visualFeedback, "The decimal character on your machine is not set to dot. This is required for XtoMDL to run, please change it in your Windows Regional settings in the Control Panel.");
                return false;
            }

            var compilerPath = GetBglCompPath();
            // The extension is compared in lower case, so "BGLComp.EXE" is accepted.
            if (!File.Exists(compilerPath) || Path.GetExtension(compilerPath.ToLower()) != ".exe")
            {
                RaiseFeedback(visualFeedback, $" Failed to locate {_bglVersion} BGLComp, please update the path in the options.");
                return false;
            }

            if (CheckSubWriterSettings)
            {
                CheckXtoMdlPath(visualFeedback);
            }

            return true;
        }

        /// <summary>
        /// Versions without their own case, which from SetVersion means FSX, use the FSX path.
        /// </summary>
        private string GetBglCompPath() =>
            _bglVersion switch
            {
                FsVersion.FS2004 => ObjectWriterSettings.Default.FS2004_BGLCompPath,
                FsVersion.Prepar3Dv2 => ObjectWriterSettings.Default.P3Dv2_BGLCompPath,
                FsVersion.Prepar3Dv4 => ObjectWriterSettings.Default.P3Dv4_BGLCompPath,
                FsVersion.Prepar3Dv44 => ObjectWriterSettings.Default.P3Dv44_BGLCompPath,
                _ => ObjectWriterSettings.Default.FSX_BGLCompPath
            };

        private void CheckXtoMdlPath(bool visualFeedback)
        {
            switch (_bglVersion)
            {
                case FsVersion.FS2004:
                    _mdl9Writer.CheckSettingsCorrectForUsage(visualFeedback, ShortFormat.MDL_9_SCENERY);
                    break;
                case FsVersion.Prepar3Dv2:
                    _mdlXWriter.CheckSettingsCorrectForUsage(visualFeedback, ShortFormat.MDL_P2);
                    break;
                case FsVersion.Prepar3Dv4:
                    _mdlXWriter.CheckSettingsCorrectForUsage(visualFeedback, ShortFormat.MDL_P4);
                    break;
                case FsVersion.Prepar3Dv44:
                    _mdlXWriter.CheckSettingsCorrectForUsage(visualFeedback, ShortFormat.MDL_P44);
                    break;
                default:
                    _mdlXWriter.CheckSettingsCorrectForUsage(visualFeedback, ShortFormat.MDL_X);
                    break;
            }
        }

        /// <summary>
        /// Runs BGLComp synchronously, with the output folder as working directory and the quoted
        /// bare XML file name as its argument. The compiler therefore resolves the file relative to
        /// that folder. Standard output needs shell execution off to be redirected.
        /// </summary>
        private void CompileBgl(string xmlFileName, string compilePath)
        {
            using (var compiler = new Process())
            {
                compiler.StartInfo.WorkingDirectory = compilePath;
                compiler.StartInfo.UseShellExecute = false;
                compiler.StartInfo.RedirectStandardOutput = true;
                compiler.StartInfo.FileName = GetBglCompPath();
                compiler.StartInfo.Arguments += "\"" + xmlFileName + "\"";
                compiler.StartInfo.CreateNoWindow = true;
                compiler.OutputDataReceived += ProcessOutputHandler;

                compiler.Start();

                // Asynchronous reading can start only after Start, and it must start before
                // WaitForExit so lines are logged while the compiler runs.
                compiler.BeginOutputReadLine();
                compiler.WaitForExit();
            }
        }

        // We only have the Short format, so we derive the version from that.
        private void SetVersion(ShortFormat format)
        {
            // BGL_X and any unlisted format map to FSX.
            _bglVersion = format switch
            {
                ShortFormat.BGL_9 => FsVersion.FS2004,
                ShortFormat.BGL_P2 => FsVersion.Prepar3Dv2,
                ShortFormat.BGL_P4 => FsVersion.Prepar3Dv4,
                ShortFormat.BGL_P44 => FsVersion.Prepar3Dv44,
                _ => FsVersion.FSX
            };
        }

        protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
        {
            SetVersion(format);
            // For C:\out\scene.bgl, baseName is C:\out\scene. Models go to C:\out\scene_0.mdl,
            // scene_1.mdl and so on, the XML goes to C:\out\scene.xml, and the compiler runs in
            // C:\out.
            var baseName = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
            var compilePath = Path.GetDirectoryName(filename);
            var objectList = scenery.ObjectModelList;
            string mdlName;
            for (var i = 0; i < objectList.Count; i++)
            {
                mdlName = $"{baseName}_{i}.mdl";
                if (File.Exists(mdlName))
                {
                    File.Delete(mdlName);
                }
                // Prepar3Dv2 has no case here and reaches default, which writes MDL_P2.
                switch (_bglVersion)
                {
                    case FsVersion.FS2004:
                        _mdl9Writer.Write(mdlName, objectList[i], ShortFormat.MDL_9_SCENERY);
                        break;
                    case FsVersion.FSX:
                        _mdlXWriter.Write(mdlName, objectList[i], ShortFormat.MDL_X);
                        break;
                    case FsVersion.Prepar3Dv4:
                        _mdlXWriter.Write(mdlName, objectList[i], ShortFormat.MDL_P4);
                        break;
                    case FsVersion.Prepar3Dv44:
                        _mdlXWriter.Write(mdlName, objectList[i], ShortFormat.MDL_P44);
                        break;
                    default:
                        _mdlXWriter.Write(mdlName, objectList[i], ShortFormat.MDL_P2);
                        break;
                }
            }

            var xmlName = baseName + ".xml";
            // FS2004 gets XML_9 and every other version XML_X.
            _xmlWriter.Write(xmlName, scenery,
                _bglVersion == FsVersion.FS2004 ?
                    ShortFormat.XML_9 : ShortFormat.XML_X
            );
            // The MDL and XML files must be on disk before this call, and the cleanup below only
            // runs after the compiler has exited. The cleanup rebuilds the same baseName_i names.
            CompileBgl(Path.GetFileName(xmlName), compilePath);
            if (!ObjectWriterSettings.Default.KeepXML)
            {
                File.Delete(xmlName);
            }
            if (!ObjectWriterSettings.Default.KeepMDL)
            {
                for (var i = 0; i < objectList.Count; i++)
                {
                    File.Delete($"{baseName}_{i}.mdl");
                }
            }

            if (ObjectWriterSettings.Default.CreateTXTList)
            {
                var txtName = Path.ChangeExtension(filename, ".txt");
                var txtWriter = new TxtWriter();
                txtWriter.Write(
                    txtName,
                    scenery,
                    _bglVersion == FsVersion.FS2004
                        ? ShortFormat.TXT_9
                        : ShortFormat.TXT_X
                );
            }

            RaiseLogEvent("Finished writing of file " + filename, EventLogLevel.Information);
            RaiseProgressEvent(1);
        }
    }
}
