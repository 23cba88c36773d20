using System;
using System.Diagnostics;
using System.IO;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Writer
{
    /// <summary>
    ///     This class can be used to export a scenery file to the FSX/P3D ground polygon scenery file format. In order to be
    ///     able to export a file, a placement should be specified for each object model in the scenery using the SceneryModel
    ///     class. This class uses the SCASM tool (a text based tool for writing ground polygon scenery files) to do the
    ///     actual writing of the file.
    /// </summary>
    public class BglGpWriter : SceneryWriter
    {
        /// <summary>
        /// Writes the intermediate SCA text that scasm assembles into the BGL.
        /// </summary>
        private readonly ScaGpWriter _scaWriter = new ScaGpWriter();

        #region Constructor

        /// <summary>
        ///     Initializes an instance of the BglGpWriter class, which is used to write ground polygon scenery files.
        /// </summary>
        public BglGpWriter() : base(new[] { "bgl" },
            new[] { "FS2002 style ground polygon BGL file" }, new[] { ShortFormat.BGL_GP },
            new[] { MultipleRepresentationSupport.None })
        {
        }

        #endregion

        #region Private methods

        private void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            if (string.IsNullOrEmpty(outLine.Data) == false)
            {
                var messageLevel = EventLogLevel.Information;
                string message = outLine.Data;
                // Any output line containing "Error" is logged as an error. All other tool output
                // is logged as verbose.
                if (message.Contains("Error"))
                {
                    messageLevel = EventLogLevel.Error;
                }

                RaiseLogEvent(message, messageLevel, "SCASM");
            }
        }

        #endregion

        #region Implementation of ObjectWriter

        /// <inheritdoc />
        protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
        {
            // Check if all models in the scenery have a valid placement assigned
            foreach (ObjectModel model in scenery.ObjectModelList)
            {
                // One model without a placement aborts the whole export before any file is written
                // or any tool is run.
                if (scenery.ContainsPlacement(model.Guid) == false)
                {
                    RaiseLogEvent("Placement information needs to be specified when exporting as ground polygon BGL file.", EventLogLevel.Error);
                    return;
                }
            }

            // Get the BGL name
            string bglName = Path.Combine(Path.GetDirectoryName(filename), $"{Path.GetFileNameWithoutExtension(filename)}.bgl");

            // Get the SCA file name.
            string scaName = Path.Combine(Path.GetDirectoryName(filename), $"{Path.GetFileNameWithoutExtension(filename)}.sca");

            // Get the temporary SCA name
            string tempScaName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // Get the path.
            string path = Path.GetDirectoryName(filename);

            // Use the SCA writer to write the SCA file, and then use the scasm class to assemble the SCA file.
            _scaWriter.Write(tempScaName, scenery, ShortFormat.SCA_GP);

            // Both output streams are redirected and read asynchronously, so the tool cannot block
            // on a full pipe while WaitForExit waits.
            var procAssembler = new Process
            {
                StartInfo =
                {
                    WorkingDirectory = path,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    FileName = Path.Combine(AppContext.BaseDirectory, @"Tools\scasm.exe")
                }
            };

            procAssembler.StartInfo.ArgumentList.Add(tempScaName);
            procAssembler.StartInfo.ArgumentList.Add(bglName);
            procAssembler.StartInfo.CreateNoWindow = true;
            procAssembler.OutputDataReceived += ProcessOutputHandler;
            procAssembler.ErrorDataReceived += ProcessOutputHandler;

            procAssembler.Start();
            procAssembler.BeginOutputReadLine();
            procAssembler.BeginErrorReadLine();
            // The exit code is not checked; failures show up only through the logged tool output.
            procAssembler.WaitForExit();

            // Remove the temporary files
            if (ObjectWriterSettings.Default.KeepSCA)
            {
                // The temporary SCA is copied next to the BGL only when the setting asks for it.
                // In every case it is deleted afterwards.
                File.Copy(tempScaName, scaName, true);
            }
            File.Delete(tempScaName);
        }

        #endregion
    }
}
