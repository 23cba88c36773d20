namespace EvviRex.Object.Processor
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed partial class ObjectProcessorSettings : global::EvviRex.Utils.SavedSettingsBase
    {
        private static ObjectProcessorSettings defaultInstance = ((ObjectProcessorSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ObjectProcessorSettings())));

        public static ObjectProcessorSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("bump")]
        public string BumpTextureSuffix
        {
            get
            {
                return ((string)(this["BumpTextureSuffix"]));
            }
            set
            {
                this["BumpTextureSuffix"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("detail")]
        public string DetailTextureSuffix
        {
            get
            {
                return ((string)(this["DetailTextureSuffix"]));
            }
            set
            {
                this["DetailTextureSuffix"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("fresnel")]
        public string FresnelTextureSuffix
        {
            get
            {
                return ((string)(this["FresnelTextureSuffix"]));
            }
            set
            {
                this["FresnelTextureSuffix"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C")]
        public string MetallicTextureSuffix
        {
            get
            {
                return ((string)(this["MetallicTextureSuffix"]));
            }
            set
            {
                this["MetallicTextureSuffix"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LM")]
        public string NightTextureSuffix
        {
            get
            {
                return ((string)(this["NightTextureSuffix"]));
            }
            set
            {
                this["NightTextureSuffix"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("S")]
        public string SpecularTextureSuffix
        {
            get
            {
                return ((string)(this["SpecularTextureSuffix"]));
            }
            set
            {
                this["SpecularTextureSuffix"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TextureConverterRemoveDuplicateExtensions
        {
            get
            {
                return ((bool)(this["TextureConverterRemoveDuplicateExtensions"]));
            }
            set
            {
                this["TextureConverterRemoveDuplicateExtensions"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EmissiveTextureWhiteColor
        {
            get
            {
                return ((bool)(this["EmissiveTextureWhiteColor"]));
            }
            set
            {
                this["EmissiveTextureWhiteColor"] = value;
            }
        }
    }
}
