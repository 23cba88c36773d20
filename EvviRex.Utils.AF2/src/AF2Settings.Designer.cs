namespace EvviRex.Utils.AF2 {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class AF2Settings : global::EvviRex.Utils.SavedSettingsBase {
        
        private static AF2Settings defaultInstance = ((AF2Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new AF2Settings())));
        
        public static AF2Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files (x86)\\Steam\\steamapps\\common\\Aerofly FS 2 Flight Simulator")]
        public string AF2Path {
            get {
                return ((string)(this["AF2Path"]));
            }
            set {
                this["AF2Path"] = value;
            }
        }
    }
}
