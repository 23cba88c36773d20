using System;

namespace EvviRex.Texture.Object {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class TextureSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        private static TextureSettings defaultInstance = ((TextureSettings)(Synchronized(new TextureSettings())));
        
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
        public global::EvviRex.Interfaces.Interfaces.TextureFormatWrite DefaultType {
            get {
                return ((global::EvviRex.Interfaces.Interfaces.TextureFormatWrite)(this["DefaultType"]));
            }
            set {
                this["DefaultType"] = value;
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
        [global::System.Configuration.DefaultSettingValueAttribute("[MCXTEMP];texture;..\\texture;..\\..\\texture;..\\..\\..\\texture;..\\..\\..\\..\\texture;[FSPAT" +
            "H]\\texture;[FSPATH]\\effects\\texture")]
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
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CompressTexture {
            get {
                return ((bool)(this["CompressTexture"]));
            }
            set {
                this["CompressTexture"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludeWhiteAlpha {
            get {
                return ((bool)(this["IncludeWhiteAlpha"]));
            }
            set {
                this["IncludeWhiteAlpha"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool BlackWhiteAlphaAsDxt1 {
            get {
                return ((bool)(this["BlackWhiteAlphaAsDxt1"]));
            }
            set {
                this["BlackWhiteAlphaAsDxt1"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Default")]
        public global::EvviRex.Interfaces.Interfaces.TextureOrigin TextureOriginRead {
            get {
                return ((global::EvviRex.Interfaces.Interfaces.TextureOrigin)(this["TextureOriginRead"]));
            }
            set {
                this["TextureOriginRead"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Default")]
        public global::EvviRex.Interfaces.Interfaces.TextureOrigin TextureOriginWrite {
            get {
                return ((global::EvviRex.Interfaces.Interfaces.TextureOrigin)(this["TextureOriginWrite"]));
            }
            set {
                this["TextureOriginWrite"] = value;
            }
        }
    }
}
