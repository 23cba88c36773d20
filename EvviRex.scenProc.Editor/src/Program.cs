using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Editor
{
    static class Program
    {
        /// <summary>
        /// Arguments: [file.spc] [/run] [/log logfile] [batch variables...], read by the main window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Gdal.Initialize();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow(args));
        }
    }
}
