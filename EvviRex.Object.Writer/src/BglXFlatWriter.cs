using System;
using System.Diagnostics;
using System.IO;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Writer
{
    /// <summary>
    ///     This class can be used to export scenery models to the FSX BGL file format. Each object model in the Scenery
    ///     class should have a valid placement specified. This class uses the shp2vec tool to compile the object models into
    ///     a valid BGL object.
    /// </summary>
    public class BglXFlatWriter : SceneryWriter
    {
        private readonly ShpWriter _shpWriter = new ShpWriter();

        #region Constructor

        /// <summary>
        ///     Initializes an instance of the BglXFlatWriter class, which can write FSX flatten BGL scenery files.
        /// </summary>
        public BglXFlatWriter() : base(new[] { "bgl" },
            new[] { "FSX flatten BGL file" }, new[] { ShortFormat.BGL_FLATTEN },
            new[] { MultipleRepresentationSupport.None })
        {
        }

        #endregion

        #region Private methods

        private void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            var message = outLine.Data;
            if (string.IsNullOrEmpty(message) == false)
            {
                RaiseLogEvent(message, EventLogLevel.Information, "shp2vec");
            }
        }

        #endregion

        #region Overridden Methods

        /// <inheritdoc />
        public override bool CheckSettingsCorrectForUsage(bool visualFeedback, ShortFormat format)
        {
            // The configured path must exist and end in .exe, compared without regard to case.
            // Otherwise the export is refused.
            if (File.Exists(ObjectWriterSettings.Default.shp2vecPath) == false ||
                Path.GetExtension(ObjectWriterSettings.Default.shp2vecPath.ToLower()) != ".exe")
            {
                RaiseLogEvent("Failed to locate shp2vec, please update the path in the options.", EventLogLevel.Error);
                return false;
            }

            return true;
        }

        private void CompileBgl(string basename, string compilePath)
        {
            using (var process = new Process())
            {
                // Init the process to run the compiler
                process.StartInfo.WorkingDirectory = compilePath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.FileName = ObjectWriterSettings.Default.shp2vecPath;

                // shp2vec runs in the output folder on ".", and the "_" prefix plus base name
                // becomes the output name. The input files written next to it carry the FLX_
                // prefix.
                process.StartInfo.ArgumentList.Add(".");
                process.StartInfo.ArgumentList.Add("_" + basename);
                process.StartInfo.ArgumentList.Add("-ADDTOCELLS");
                process.StartInfo.CreateNoWindow = true;

                process.OutputDataReceived += ProcessOutputHandler;

                process.Start();
                process.BeginOutputReadLine();
                // Only standard output is redirected, so stderr from shp2vec is not logged.
                process.WaitForExit();
            }
        }

        /// <inheritdoc />
        protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
        {
            // Get the directory of the BGL name, as well as the file name without the extension
            string path = Path.GetDirectoryName(filename);
            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filename);

            // The name of the temporary SHP and XML files.
            string shpFileName = Path.Combine(path, $"FLX_{filenameWithoutExtension}.shp");
            string xmlFileName = Path.Combine(path, $"FLX_{filenameWithoutExtension}.xml");

            // Check if all models in the scenery have a valid placement assigned
            foreach (ObjectModel model in scenery.ObjectModelList)
            {
                if (scenery.ContainsPlacement(model.Guid) == false)
                {
                    RaiseLogEvent("A placement should be specified for the object", EventLogLevel.Error);
                    return;
                }
            }

            // Call the shp2vec exporter
            _shpWriter.Write(shpFileName, scenery, ShortFormat.SHP);

            // Write the meta data
            WriteXml(xmlFileName);

            // Run the compiler
            CompileBgl(filenameWithoutExtension, path);

            // The SHP writer also produces .shx and .dbf companion files, so all four inputs are
            // removed once compiling finishes.
            File.Delete(xmlFileName);
            File.Delete(shpFileName);
            File.Delete(Path.ChangeExtension(shpFileName, ".shx"));
            File.Delete(Path.ChangeExtension(shpFileName, ".dbf"));
        }

        private static void WriteXml(string xmlName)
        {
            // Opens a file
            using var xmlWriter = new StreamWriter(xmlName);
            // Opens the files with pattern
            xmlWriter.WriteLine("<?xml version=\"1.0\"?>");
            xmlWriter.WriteLine("<metadata xml:lang=\"en\">");
            xmlWriter.WriteLine("<FlightSim>");
            xmlWriter.WriteLine("<Geometry clipLevel=\"11\"></Geometry>");
            xmlWriter.WriteLine("<AttributeSet>");
            // These attribute blocks and GUIDs are fixed metadata that shp2vec reads with the SHP
            // file. Keep them exactly as they are.
            xmlWriter.WriteLine("<AttributeBlock name=\"AirportBounds\" guid=\"{359C73E8-06BE-4FB2-ABCB-EC942F7761D0}\">");
            xmlWriter.WriteLine("<Field name=\"Uuid\" type=\"GUID\" />");
            xmlWriter.WriteLine("</AttributeBlock>");
            xmlWriter.WriteLine("<AttributeBlock name=\"Texture\" guid=\"{1B6A15BB-05FB-4401-A8D1-BB520E84904C}\">");
            xmlWriter.WriteLine("<Field name=\"Guid\" type=\"GUID\" />");
            xmlWriter.WriteLine("</AttributeBlock>");
            xmlWriter.WriteLine("</AttributeSet>");
            xmlWriter.WriteLine("</FlightSim>");
            xmlWriter.WriteLine("</metadata>");
            // File close
            xmlWriter.Close();
        }

        #endregion
    }
}
