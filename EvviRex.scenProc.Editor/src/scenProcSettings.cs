/*
 * Holds the editor's user-scoped preferences as ApplicationSettingsBase properties, so each one
 * can be changed at run time and saved per user. Each getter asks the base indexer for the key of
 * the same name and casts the result to the property type, and each setter stores through that
 * indexer. A value the user has not saved comes from the DefaultSettingValue string and is
 * converted to the property type on first read. Default hands out one shared instance created with
 * the class.
 */
namespace EvviRex.scenProc.Editor {
    
    /// <summary>
    /// User settings of the scenery processor editor: preferred simulator and the versions offered
    /// for auto completion, start-up checks, recent files and the splitter positions of the texture
    /// filter editor.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class scenProcSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        /// <summary>
        /// SettingsBase.Synchronized marks the new instance so that access through it is serialised
        /// by a lock, and returns it typed as SettingsBase, which is why the result is cast back to
        /// scenProcSettings.
        /// </summary>
        private static scenProcSettings defaultInstance = ((scenProcSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new scenProcSettings())));
        
        /// <summary>
        /// Default is built once, when the class is initialised, so every caller of Default sees
        /// the same values and the same unsaved changes.
        /// </summary>
        public static scenProcSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The default string names an FsVersion member and is converted by name on first read, so
        /// renaming that enum member means changing this string too.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Prepar3Dv4")]
        public global::EvviRex.Utils.FS.FsVersion PreferredVersion {
            get {
                // The indexer key must equal the property name, because the base class registers
                // each setting under its property's name; a misspelt key compiles but raises
                // SettingsPropertyNotFoundException when it is used.
                return ((global::EvviRex.Utils.FS.FsVersion)(this["PreferredVersion"]));
            }
            set {
                this["PreferredVersion"] = value;
            }
        }
        
        /// <summary>
        /// One auto completion flag per simulator version; of the eight flags only FSX_AutoComplete
        /// and P3Dv4_AutoComplete default to true, so a fresh profile has completion on for those
        /// two versions and off for FS2004, P3Dv1 to P3Dv3, P3Dv5 and P3Dv6.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FS2004_AutoComplete {
            get {
                return ((bool)(this["FS2004_AutoComplete"]));
            }
            set {
                this["FS2004_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FSX_AutoComplete {
            get {
                return ((bool)(this["FSX_AutoComplete"]));
            }
            set {
                this["FSX_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P3Dv1_AutoComplete {
            get {
                return ((bool)(this["P3Dv1_AutoComplete"]));
            }
            set {
                this["P3Dv1_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P3Dv2_AutoComplete {
            get {
                return ((bool)(this["P3Dv2_AutoComplete"]));
            }
            set {
                this["P3Dv2_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P3Dv3_AutoComplete {
            get {
                return ((bool)(this["P3Dv3_AutoComplete"]));
            }
            set {
                this["P3Dv3_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool P3Dv4_AutoComplete {
            get {
                return ((bool)(this["P3Dv4_AutoComplete"]));
            }
            set {
                this["P3Dv4_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P3Dv5_AutoComplete {
            get {
                return ((bool)(this["P3Dv5_AutoComplete"]));
            }
            set {
                this["P3Dv5_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool P3Dv6_AutoComplete {
            get {
                return ((bool)(this["P3Dv6_AutoComplete"]));
            }
            set {
                this["P3Dv6_AutoComplete"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckPathAtStartup {
            get {
                return ((bool)(this["CheckPathAtStartup"]));
            }
            set {
                this["CheckPathAtStartup"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to false in this class, while the older editor's settings class defaults its
        /// CheckForUpdateAtStartUp to true; the two are separate properties on separate types and
        /// do not affect each other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CheckForUpdateAtStartUp {
            get {
                return ((bool)(this["CheckForUpdateAtStartUp"]));
            }
            set {
                this["CheckForUpdateAtStartUp"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CheckForUpdateUnstable {
            get {
                return ((bool)(this["CheckForUpdateUnstable"]));
            }
            set {
                this["CheckForUpdateUnstable"] = value;
            }
        }
        
        /// <summary>
        /// No DefaultSettingValue attribute is given, so before a collection has been assigned and
        /// saved the getter returns null and callers must handle that case.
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
        /// A second recent-file list under its own key with the same null default, so paths added
        /// here do not appear in RecentFiles and the other way round.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection TfeRecentFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["TfeRecentFiles"]));
            }
            set {
                this["TfeRecentFiles"] = value;
            }
        }
        
        /// <summary>
        /// The four splitter positions default to 375, 241, 255 and 405; there is no range check
        /// here, so whatever int was last saved is returned unchanged.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("375")]
        public int SplitStepsPosition {
            get {
                return ((int)(this["SplitStepsPosition"]));
            }
            set {
                this["SplitStepsPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("241")]
        public int SplitImagesPosition {
            get {
                return ((int)(this["SplitImagesPosition"]));
            }
            set {
                this["SplitImagesPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255")]
        public int SplitPropertiesPosition {
            get {
                return ((int)(this["SplitPropertiesPosition"]));
            }
            set {
                this["SplitPropertiesPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("405")]
        public int SplitSampleImagesPosition {
            get {
                return ((int)(this["SplitSampleImagesPosition"]));
            }
            set {
                this["SplitSampleImagesPosition"] = value;
            }
        }
    }
}
