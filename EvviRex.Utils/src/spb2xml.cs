/*
 * Converts a binary .spb file to XML by running spb2xml.exe from the tools folder beside the
 * executable and waiting for it to finish.
 */
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace EvviRex.Utils
{
    public class spb2xml
    {
        public static void ExtractXML(string spbFile, string xmlFile, string fsxPath)
        {
            string directory = Path.GetDirectoryName(Application.ExecutablePath) + @"\tools";
            using (Process unzipProcess = new Process())
            {
                string param = fsxPath + @"\propdefs";

                // specify where the unzip tool is located...
                unzipProcess.StartInfo.WorkingDirectory = directory;
                unzipProcess.StartInfo.UseShellExecute = false;
                unzipProcess.StartInfo.RedirectStandardOutput = false;
                unzipProcess.StartInfo.FileName = directory + @"\spb2xml.exe";

                // Passes -s with the propdefs folder under fsxPath, then the input and output
                // paths, each quoted so paths with spaces survive.
                unzipProcess.StartInfo.Arguments = string.Format(@"-s ""{2}"" ""{0}"" ""{1}""", spbFile, xmlFile, param);
                unzipProcess.StartInfo.CreateNoWindow = true;

                unzipProcess.Start();
                // The exit code is not read, so a failed conversion shows up only when the caller
                // loads the output XML.
                unzipProcess.WaitForExit();
            }
        }
    }
}
