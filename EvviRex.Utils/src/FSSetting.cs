/*
 * Exposes the stored simulator install folders, the ModelDef.xml path and the preferred simulator
 * version as properties with descriptions, a category and folder or file picker editors, so a
 * property grid can edit them. Each setter writes to the one wrapped FSSettings instance and saves
 * it at once. AutoDetectSettings fills in only the paths that do not point to an existing file or
 * folder, taking values from FSRegistry. Because it assigns through the same setters, every path
 * it fills causes its own save.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.IO;

namespace EvviRex.Utils
{
    /// <summary>
    /// Wraps FSSettings so that every change made through a property, for example from a property
    /// grid, is saved straight away.
    /// </summary>
    public class FSSetting
    {
        /// <summary>
        /// The only store behind every property. The constructor creates it, so it is never null
        /// afterwards.
        /// </summary>
        private FSSettings m_settings;

        public FSSetting()
        {
            m_settings = new FSSettings();
        }

        /// <summary>
        /// Tries to find the paths to all installed FS's
        /// </summary>
        public void AutoDetectSettings()
        {
            // File.Exists is used because this path names a file, not a folder. A path that
            // already exists is kept, so a user's choice is not replaced.
            if (!File.Exists(ModelDefPath))
            {
                // The FSX SDK is checked first, so the P3D v2 SDK path is used only when no FSX
                // SDK path is found.
                if (FSRegistry.FSXSDKPath != null)
                {
                    // Adds the SDK's relative layout to the registry root, for example C:\SDK
                    // gives C:\SDK\environment kit\modeling sdk\bin\modeldef.xml.
                    ModelDefPath = FSRegistry.FSXSDKPath + @"\environment kit\modeling sdk\bin\modeldef.xml";
                }
                else if (FSRegistry.P3Dv2SDKPath != null)
                {
                    // The P3D v2 SDK layout used here has no "environment kit" folder.
                    ModelDefPath = FSRegistry.P3Dv2SDKPath + @"\modeling sdk\bin\modeldef.xml";
                }
            }

            // An unset (null) path also fails Directory.Exists, so it is filled from FSRegistry as
            // well.
            if (!Directory.Exists(FSXPath))
            {
                // The null check stops a missing registry value from replacing the current path
                // and triggering a save.
                if (FSRegistry.FSXPath != null)
                {
                    FSXPath = FSRegistry.FSXPath;
                }
            }

            if (!Directory.Exists(P3DPath))
            {
                if (FSRegistry.P3DPath != null)
                {
                    P3DPath = FSRegistry.P3DPath;
                }
            }

            if (!Directory.Exists(P3Dv2Path))
            {
                if (FSRegistry.P3Dv2Path != null)
                {
                    P3Dv2Path = FSRegistry.P3Dv2Path;
                }
            }

            if (!Directory.Exists(FS2004Path))
            {
                if (FSRegistry.FS2004Path != null)
                {
                    FS2004Path = FSRegistry.FS2004Path;
                }
            }
        }

        [DescriptionAttribute("The folder where FS2004 is installed"),
        BrowsableAttribute(true), Category("FS"),
        Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string FS2004Path
        {
            get { return m_settings.FS2004Path; }
            // Saving right after the assignment means setting several properties in a row saves
            // once for each.
            set { m_settings.FS2004Path = value; m_settings.Save(); }
        }

        [DescriptionAttribute("The folder where FSX is installed"),
        BrowsableAttribute(true), Category("FS"),
        Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string FSXPath
        {
            get { return m_settings.FSXPath; }
            set { m_settings.FSXPath = value; m_settings.Save(); }
        }

        [DescriptionAttribute("The folder where P3D v1 is installed"),
        BrowsableAttribute(true), Category("FS"),
        Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3DPath
        {
            get { return m_settings.P3DPath; }
            set { m_settings.P3DPath = value; m_settings.Save(); }
        }

        [DescriptionAttribute("The folder where P3D v2 is installed"),
        BrowsableAttribute(true), Category("FS"),
        Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string P3Dv2Path
        {
            get { return m_settings.P3Dv2Path; }
            set { m_settings.P3Dv2Path = value; m_settings.Save(); }
        }

        [DescriptionAttribute("Define which version of FS is the prime target"),
        BrowsableAttribute(true), Category("FS")]
        public FSVersion PreferredFSVersion
        {
            get { return m_settings.PreferredFSVersion; }
            // AutoDetectSettings never changes this value, so it stays as last set.
            set { m_settings.PreferredFSVersion = value; m_settings.Save(); }
        }

        /// <summary>
        /// Uses FileNameEditor, where the folder properties use FolderNameEditor, because this
        /// value is a single file.
        /// </summary>
        [DescriptionAttribute("The path to the FSX ModelDef.xml file"),
        BrowsableAttribute(true), Category("FS"),
        Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string ModelDefPath
        {
            get { return m_settings.ModelDefPath; }
            set { m_settings.ModelDefPath = value; m_settings.Save(); }
        }
    }
}
