/*
 * Typed wrapper over the user-scoped settings store. Each property reads or writes the base
 * indexer under its own name and casts to its declared type, so the key string and the property
 * name must stay equal. Default exposes one synchronized instance shared by all callers.
 */
namespace EvviRex.LibraryCreatorXML {
    
    
    /// <summary>
    /// User settings of the library creator: last used files, previous exports, recent files and
    /// the save options. Kept in memory until Save.
    /// </summary>
    internal sealed partial class LibraryCreatorXMLSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        /// <summary>
        /// Synchronized serializes access to the settings object across threads. The cast is needed
        /// because it returns the base settings type.
        /// </summary>
        private static LibraryCreatorXMLSettings defaultInstance = ((LibraryCreatorXMLSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new LibraryCreatorXMLSettings())));
        
        public static LibraryCreatorXMLSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The empty-string default means a fresh profile reads "" here rather than null.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastOpenedFile {
            get {
                return ((string)(this["LastOpenedFile"]));
            }
            set {
                this["LastOpenedFile"] = value;
            }
        }
        
        /// <summary>
        /// Same as LastOpenedFile: a fresh profile reads "".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastOpenedObject {
            get {
                return ((string)(this["LastOpenedObject"]));
            }
            set {
                this["LastOpenedObject"] = value;
            }
        }
        
        /// <summary>
        /// Pairs "xml|bgl;" of earlier exports (SaveForm).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreviousExport {
            get {
                return ((string)(this["PreviousExport"]));
            }
            set {
                this["PreviousExport"] = value;
            }
        }
        
        /// <summary>
        /// No DefaultSettingValue is given, so on a fresh profile this returns null. A caller must
        /// assign a collection before adding to it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection RecentFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["RecentFiles"]));
            }
            set {
                this["RecentFiles"] = value;
            }
        }
        
        /// <summary>
        /// The "True" text is converted to bool on first read, so both options start enabled.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RelativePaths {
            get {
                return ((bool)(this["RelativePaths"]));
            }
            set {
                this["RelativePaths"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoCreateEZSceneryTXT {
            get {
                return ((bool)(this["AutoCreateEZSceneryTXT"]));
            }
            set {
                this["AutoCreateEZSceneryTXT"] = value;
            }
        }
    }
}
