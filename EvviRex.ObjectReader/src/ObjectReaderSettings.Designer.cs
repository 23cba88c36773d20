namespace EvviRex.ObjectReader {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class ObjectReaderSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static ObjectReaderSettings defaultInstance = ((ObjectReaderSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ObjectReaderSettings())));
        
        public static ObjectReaderSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double AnimationScaling {
            get {
                return ((double)(this["AnimationScaling"]));
            }
            set {
                this["AnimationScaling"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ApplyDefaultScale {
            get {
                return ((bool)(this["ApplyDefaultScale"]));
            }
            set {
                this["ApplyDefaultScale"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugMode {
            get {
                return ((bool)(this["DebugMode"]));
            }
            set {
                this["DebugMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EmptyLODCreate {
            get {
                return ((bool)(this["EmptyLODCreate"]));
            }
            set {
                this["EmptyLODCreate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int EmptyLODValue {
            get {
                return ((int)(this["EmptyLODValue"]));
            }
            set {
                this["EmptyLODValue"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool KMZUseFilename {
            get {
                return ((bool)(this["KMZUseFilename"]));
            }
            set {
                this["KMZUseFilename"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LibraryList {
            get {
                return ((string)(this["LibraryList"]));
            }
            set {
                this["LibraryList"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.1")]
        public double LineExtrudeRadius {
            get {
                return ((double)(this["LineExtrudeRadius"]));
            }
            set {
                this["LineExtrudeRadius"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int LineExtrudeVertexCount {
            get {
                return ((int)(this["LineExtrudeVertexCount"]));
            }
            set {
                this["LineExtrudeVertexCount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ParseFrameNames {
            get {
                return ((bool)(this["ParseFrameNames"]));
            }
            set {
                this["ParseFrameNames"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReplaceEffectsByLights {
            get {
                return ((bool)(this["ReplaceEffectsByLights"]));
            }
            set {
                this["ReplaceEffectsByLights"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ReplaceUserVariables {
            get {
                return ((bool)(this["ReplaceUserVariables"]));
            }
            set {
                this["ReplaceUserVariables"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ZAxis")]
        public global::EvviRex.ObjectModel3D.UpAxis UpAxis {
            get {
                return ((global::EvviRex.ObjectModel3D.UpAxis)(this["UpAxis"]));
            }
            set {
                this["UpAxis"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("UserSpecified")]
        public global::EvviRex.ObjectReader.ConditionOption UseCondition {
            get {
                return ((global::EvviRex.ObjectReader.ConditionOption)(this["UseCondition"]));
            }
            set {
                this["UseCondition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CollapseGamepackMatrices {
            get {
                return ((bool)(this["CollapseGamepackMatrices"]));
            }
            set {
                this["CollapseGamepackMatrices"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SaveMDLFiles {
            get {
                return ((bool)(this["SaveMDLFiles"]));
            }
            set {
                this["SaveMDLFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ImportWhileSaveMDLFiles {
            get {
                return ((bool)(this["ImportWhileSaveMDLFiles"]));
            }
            set {
                this["ImportWhileSaveMDLFiles"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LoadUntextured {
            get {
                return ((bool)(this["LoadUntextured"]));
            }
            set {
                this["LoadUntextured"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Rotate180Degrees {
            get {
                return ((bool)(this["Rotate180Degrees"]));
            }
            set {
                this["Rotate180Degrees"] = value;
            }
        }
    }
}
