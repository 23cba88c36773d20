/*
 * Holds two per-user boolean settings for the data model, read and written through the shared
 * Default instance. Each property maps to a settings key of the same name and reads False until a
 * value is stored.
 */
namespace EvviRex.scenProc.DataModel {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9." +
        "0.0")]
    public sealed partial class scenProcDataModelSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        /// <summary>
        /// ApplicationSettingsBase.Synchronized wraps the single instance so that access from
        /// several threads is serialized.
        /// </summary>
        private static scenProcDataModelSettings defaultInstance = ((scenProcDataModelSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new scenProcDataModelSettings())));
        
        public static scenProcDataModelSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped: a value that is set and saved persists for the current user only.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NoGUIMode {
            get {
                return ((bool)(this["NoGUIMode"]));
            }
            set {
                this["NoGUIMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseExperimentalSteps {
            get {
                return ((bool)(this["UseExperimentalSteps"]));
            }
            set {
                this["UseExperimentalSteps"] = value;
            }
        }
    }
}
