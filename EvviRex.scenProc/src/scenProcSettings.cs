/*
 * Holds the older editor's user-scoped settings in the same way as the newer settings class: each
 * property reads and writes the base indexer under its own name and casts the result to its
 * declared type. Values not yet saved come from the DefaultSettingValue strings, converted on
 * first read. A cast fails at run time if the stored value is not of the declared type, so a
 * property's type and its default string have to agree.
 */
namespace EvviRex.scenProc {
    
    /// <summary>
    /// User settings of the older scenery editor: paths, start-up checks, experimental steps, window
    /// positions and the last inputs of the batch run generator.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class scenProcSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        /// <summary>
        /// No validation happens here; any string assigned is stored as given and returned
        /// unchanged.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SDKPath {
            get { return ((string)(this["SDKPath"])); }
            set { this["SDKPath"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckPathAtStartup {
            get { return ((bool)(this["CheckPathAtStartup"])); }
            set { this["CheckPathAtStartup"] = value; }
        }
        
        /// <summary>
        /// Defaults to false, so experimental steps are off in a fresh profile until this is set to
        /// true.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseExperimentalSteps {
            get { return ((bool)(this["UseExperimentalSteps"])); }
            set { this["UseExperimentalSteps"] = value; }
        }
        
        /// <summary>
        /// Defaults to true here, the opposite of the editor settings class's property of the same
        /// name; the two values are stored separately.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckForUpdateAtStartUp {
            get { return ((bool)(this["CheckForUpdateAtStartUp"])); }
            set { this["CheckForUpdateAtStartUp"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CheckForUpdateUnstable {
            get { return ((bool)(this["CheckForUpdateUnstable"])); }
            set { this["CheckForUpdateUnstable"] = value; }
        }
        
        /// <summary>
        /// The default "0, 0" is converted to a Point by its type converter. Point is a value type,
        /// so the getter returns a copy: changing X or Y on it stores nothing until the whole Point
        /// is assigned back through the setter.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point BatchFormLocation {
            get { return ((global::System.Drawing.Point)(this["BatchFormLocation"])); }
            set { this["BatchFormLocation"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastBATSPC {
            get { return ((string)(this["LastBATSPC"])); }
            set { this["LastBATSPC"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastBATLogFolder {
            get { return ((string)(this["LastBATLogFolder"])); }
            set { this["LastBATLogFolder"] = value; }
        }
        
        /// <summary>
        /// Logging defaults to on; the folder in LastBATLogFolder is a separate setting with its
        /// own default and is not checked against this flag here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool LastBATLog {
            get { return ((bool)(this["LastBATLog"])); }
            set { this["LastBATLog"] = value; }
        }
        
        /// <summary>
        /// Defaults to 8; as an int with no range check, any saved level is returned as stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8")]
        public int LastBATTerrainLOD {
            get { return ((int)(this["LastBATTerrainLOD"])); }
            set { this["LastBATTerrainLOD"] = value; }
        }
        
        /// <summary>
        /// The four bounds each default to 0, so an untouched box is the single point at latitude
        /// 0, longitude 0. Being decimal, a value typed as 51.5 is kept exactly, without the binary
        /// rounding a double would apply.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastBATMinLat {
            get { return ((decimal)(this["LastBATMinLat"])); }
            set { this["LastBATMinLat"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastBATMaxLat {
            get { return ((decimal)(this["LastBATMaxLat"])); }
            set { this["LastBATMaxLat"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastBATMinLon {
            get { return ((decimal)(this["LastBATMinLon"])); }
            set { this["LastBATMinLon"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastBATMaxLon {
            get { return ((decimal)(this["LastBATMaxLon"])); }
            set { this["LastBATMaxLon"] = value; }
        }
        
        /// <summary>
        /// LastBATMinNum and LastBATMaxNum default to 0 and 10 and are stored independently of each
        /// other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastBATMinNum {
            get { return ((decimal)(this["LastBATMinNum"])); }
            set { this["LastBATMinNum"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public decimal LastBATMaxNum {
            get { return ((decimal)(this["LastBATMaxNum"])); }
            set { this["LastBATMaxNum"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastBATPrefix {
            get { return ((string)(this["LastBATPrefix"])); }
            set { this["LastBATPrefix"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastBATSuffix {
            get { return ((string)(this["LastBATSuffix"])); }
            set { this["LastBATSuffix"] = value; }
        }
    }
}
