namespace EvviRex.Object.Building {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class BuildingSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        private static BuildingSettings defaultInstance = ((BuildingSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new BuildingSettings())));
        
        public static BuildingSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultWallTextureConfiguration {
            get {
                return ((string)(this["DefaultWallTextureConfiguration"]));
            }
            set {
                this["DefaultWallTextureConfiguration"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public decimal DefaultWallTextureIndex {
            get {
                return ((decimal)(this["DefaultWallTextureIndex"]));
            }
            set {
                this["DefaultWallTextureIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultWallTextureGroup {
            get {
                return ((string)(this["DefaultWallTextureGroup"]));
            }
            set {
                this["DefaultWallTextureGroup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultRoofTextureConfiguration {
            get {
                return ((string)(this["DefaultRoofTextureConfiguration"]));
            }
            set {
                this["DefaultRoofTextureConfiguration"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public decimal DefaultRoofTextureIndex {
            get {
                return ((decimal)(this["DefaultRoofTextureIndex"]));
            }
            set {
                this["DefaultRoofTextureIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultRoofTextureGroup {
            get {
                return ((string)(this["DefaultRoofTextureGroup"]));
            }
            set {
                this["DefaultRoofTextureGroup"] = value;
            }
        }
    }
}
