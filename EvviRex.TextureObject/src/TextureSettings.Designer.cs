namespace EvviRex.TextureObject
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class TextureSettings : global::System.Configuration.ApplicationSettingsBase {
        private static TextureSettings defaultInstance = ((TextureSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new TextureSettings())));
        
        public static TextureSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AddMipMap {
            get {
                return ((bool)(this["AddMipMap"]));
            }
            set {
                this["AddMipMap"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int AlphaDetectionThreshold {
            get {
                return ((int)(this["AlphaDetectionThreshold"]));
            }
            set {
                this["AlphaDetectionThreshold"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool BMPDDSEquivalence {
            get {
                return ((bool)(this["BMPDDSEquivalence"]));
            }
            set {
                this["BMPDDSEquivalence"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DDS")]
        public global::EvviRex.TextureObject.TextureFormatWrite DefaultType {
            get {
                return ((global::EvviRex.TextureObject.TextureFormatWrite)(this["DefaultType"]));
            }
            set {
                this["DefaultType"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FlipDDS {
            get {
                return ((bool)(this["FlipDDS"]));
            }
            set {
                this["FlipDDS"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("c:\\program files\\microsoft games\\microsoft flight simulator x sdk\\sdk\\environment ki" +
            "t\\terrain sdk\\imagetool.exe")]
        public string ImageToolPath {
            get {
                return ((string)(this["ImageToolPath"]));
            }
            set {
                this["ImageToolPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PNGDDSEquivalence {
            get {
                return ((bool)(this["PNGDDSEquivalence"]));
            }
            set {
                this["PNGDDSEquivalence"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("[MCXTEMP];texture;..\\texture;..\\..\\texture;[FSPATH]\\texture;[FSPATH]\\effects\\texture;[F" +
            "SPATH]\\Official\\OneStore\\asobo-modellib-texture\\Asobo_Buildings\\Texture;[FSPATH]\\Off" +
            "icial\\OneStore\\fs-base\\texture")]
        public string TextureSearchPath {
            get {
                return ((string)(this["TextureSearchPath"]));
            }
            set {
                this["TextureSearchPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TextureSearchDebugOutput {
            get {
                return ((bool)(this["TextureSearchDebugOutput"]));
            }
            set {
                this["TextureSearchDebugOutput"] = value;
            }
        }
    }
}
