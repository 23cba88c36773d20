/*
 * Exposes stored application settings as properties for a property grid. Each getter reads from a
 * scenProcSettings instance, and each setter writes the value and immediately calls Save, so every
 * single change is persisted at once. Category and Description group and label the entries, and
 * Browsable(true) keeps them visible in the grid.
 */
using System.ComponentModel;
using EvviRex.scenProc.Properties;

namespace EvviRex.scenProc
{
    class scenProcSetting
    {

        private scenProcSettings settings = new scenProcSettings();
        public scenProcSetting()
        {
            settings = new scenProcSettings();
        }

        /// <summary>
        /// The Editor attribute makes the grid open a folder picker for this path instead of a
        /// plain text box.
        /// </summary>
        [Browsable(true)]
        [Category("Paths"), Description("The folder where the FSX SDK is installed")]
        [Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SDKPath
        {
            get
            {
                return settings.SDKPath;
            }
            set
            {
                settings.SDKPath = value;
                settings.Save();
            }
        }

        [Category("General"), Browsable(true), Description("Check if all paths are specified correctly at startup")]
        public bool CheckPathAtStartup
        {
            get
            {
                return settings.CheckPathAtStartup;
            }
            set
            {
                settings.CheckPathAtStartup = value;
                settings.Save();
            }
        }

        [Category("General"), Browsable(true), Description("Allow the use of steps that are marked as experimental.")]
        public bool UseExperimentalSteps
        {
            get
            {
                return settings.UseExperimentalSteps;
            }
            set
            {
                settings.UseExperimentalSteps = value;
                settings.Save();
            }
        }

        [Category("Update"), Browsable(true), Description("Check for updates of ModelConverterX at startup")]
        public bool CheckForUpdateAtStartUp
        {
            get
            {
                return settings.CheckForUpdateAtStartUp;
            }
            set
            {
                settings.CheckForUpdateAtStartUp = value;
                settings.Save();
            }
        }

        [Category("Update"), Browsable(true), Description("Check for updates of unstable release as well, when using a stable release")]
        public bool CheckForUpdateUnstable
        {
            get
            {
                return settings.CheckForUpdateUnstable;
            }
            set
            {
                settings.CheckForUpdateUnstable = value;
                settings.Save();
            }
        }
    }
}
