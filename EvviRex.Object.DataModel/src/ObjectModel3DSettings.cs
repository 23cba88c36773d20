/*
 * Exposes user-level settings for the 3D object model code as typed properties over one shared
 * ApplicationSettingsBase store. These cover mesh clean-up thresholds, level-of-detail inputs,
 * seasonal texture suffixes and limits for empty animation tracks. Callers reach the single
 * instance through Default. Every accessor passes a string key to the base indexer and casts the
 * stored object to the property's type. Each property's fallback is written as a string in
 * DefaultSettingValueAttribute and converted to that type when no saved value exists.
 */
namespace EvviRex.Object.DataModel {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9." +
        "0.0")]
    internal sealed class ObjectModel3DSettings : global::EvviRex.Utils.SavedSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the single instance so reads and writes from several threads go
        /// through a lock. Every caller, including the wrapper, shares this one object.
        /// </summary>
        private static ObjectModel3DSettings defaultInstance = ((ObjectModel3DSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ObjectModel3DSettings())));

        /// <summary>
        /// defaultInstance is created once, when the class is first initialized. With no setter
        /// here, every caller gets that same object and sees a change made through any other
        /// reference.
        /// </summary>
        public static ObjectModel3DSettings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// UserScopedSetting gives each user their own value, kept in per-user configuration rather
        /// than the application's. DebuggerNonUserCode makes the debugger step over these
        /// accessors. Every property below carries the same pair of attributes.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CollapseModelParts {
            get {
                // The indexer key must equal the property name. Renaming the property, or only the
                // key, loses values already saved under the old name.
                return ((bool)(this["CollapseModelParts"]));
            }
            // ApplicationSettingsBase raises SettingChanging before storing, so a handler can
            // cancel the change, and PropertyChanged after it. The new value stays in memory until
            // Save is called, and no code in this class calls it.
            set {
                this["CollapseModelParts"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VERY_SPARSE")]
        public global::EvviRex.Object.DataModel.ImageComplexity DefaultImageComplexity {
            get {
                // The value is stored and defaulted by enum member name. Renaming VERY_SPARSE or
                // any other ImageComplexity member makes saved values and this default fail to
                // convert.
                return ((global::EvviRex.Object.DataModel.ImageComplexity)(this["DefaultImageComplexity"]));
            }
            // The setter does no check, so a number cast to the enum that matches no defined
            // member is stored as is.
            set {
                this["DefaultImageComplexity"] = value;
            }
        }
        
        /// <summary>
        /// Nothing here limits the range, so zero, negative or very large integers are accepted and
        /// returned unchanged.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DefaultLod {
            // The indexer returns object and the cast unboxes it, so the stored value must already
            // be an int. A long or a double in its place would make the cast throw.
            get {
                return ((int)(this["DefaultLod"]));
            }
            set {
                this["DefaultLod"] = value;
            }
        }
        
        /// <summary>
        /// No unit is recorded with this value. The default 45 is a plain number, and the getter
        /// returns whatever was last set or saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("45")]
        public double LodFov {
            get {
                return ((double)(this["LodFov"]));
            }
            set {
                this["LodFov"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FHD_1920x1080")]
        public global::EvviRex.Object.DataModel.ScreenResolution.ScreenResolutionValues LodResolution {
            get {
                // The default FHD_1920x1080 is a ScreenResolutionValues member name and must stay
                // in step with that enum.
                return ((global::EvviRex.Object.DataModel.ScreenResolution.ScreenResolutionValues)(this["LodResolution"]));
            }
            set {
                this["LodResolution"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1E-08")]
        public double SmallTriangleThreshold {
            get {
                // The default 1E-08 is 0.00000001 in exponent form, parsed only when no saved
                // value exists.
                return ((double)(this["SmallTriangleThreshold"]));
            }
            // Zero and negative values pass the setter without any check.
            set {
                this["SmallTriangleThreshold"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.99")]
        public double SplitSmoothPolygonsThreshold {
            get {
                // If 0.99 is a dot product of unit normals, any deviation above about 8.1 degrees
                // (acos 0.99) counts as smooth. Raising it toward 1 splits more polygons.
                return ((double)(this["SplitSmoothPolygonsThreshold"]));
            }
            // The setter accepts values above 1 or below -1 without a range check.
            set {
                this["SplitSmoothPolygonsThreshold"] = value;
            }
        }
        
        /// <summary>
        /// The string setters and getters apply no trimming, case change or null check, so whatever
        /// was stored reaches callers unchanged.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SP")]
        public string SpringTextureSuffix {
            get {
                return ((string)(this["SpringTextureSuffix"]));
            }
            set {
                this["SpringTextureSuffix"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SummerTextureSuffix {
            get {
                return ((string)(this["SummerTextureSuffix"]));
            }
            set {
                this["SummerTextureSuffix"] = value;
            }
        }
        
        /// <summary>
        /// Each season suffix is read on its own. Nothing here stops two seasons from sharing one
        /// suffix, so callers cannot rely on the suffixes being distinct.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FA")]
        public string AutumnTextureSuffix {
            get {
                return ((string)(this["AutumnTextureSuffix"]));
            }
            set {
                this["AutumnTextureSuffix"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("WI")]
        public string WinterTextureSuffix {
            get {
                return ((string)(this["WinterTextureSuffix"]));
            }
            set {
                this["WinterTextureSuffix"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HW")]
        public string HardWinterTextureSuffix {
            get {
                return ((string)(this["HardWinterTextureSuffix"]));
            }
            set {
                this["HardWinterTextureSuffix"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool RemoveMirrorTransform {
            get {
                return ((bool)(this["RemoveMirrorTransform"]));
            }
            set {
                this["RemoveMirrorTransform"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseMaterialName {
            get {
                return ((bool)(this["UseMaterialName"]));
            }
            set {
                this["UseMaterialName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisableOptimize {
            get {
                // This is false by default, so optimization runs unless the user turns it off.
                return ((bool)(this["DisableOptimize"]));
            }
            set {
                this["DisableOptimize"] = value;
            }
        }
        
        /// <summary>
        /// The default has 15 semicolon-separated fields. They form four groups of a True flag
        /// followed by two integers, then a final group of False;1;1. The integer pairs follow on
        /// from each other: 80–171, 172–263, 264–354, 355–79. In the fourth pair the first number,
        /// 355, is larger than the second, 79. So if a pair is read as a start and an end, that
        /// range wraps past its end and back to the first group's 80. The getter returns the raw
        /// string without splitting or checking it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True;80;171;True;172;263;True;264;354;True;355;79;False;1;1")]
        public string DefaultSeason {
            get {
                // Several values are packed into one semicolon-separated string rather than
                // separate settings, so they are saved and reset together.
                return ((string)(this["DefaultSeason"]));
            }
            // Any string is stored as given. A value with the wrong number of fields or with
            // non-numeric parts is accepted here and only fails when it is parsed.
            set {
                this["DefaultSeason"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public double SmoothShadingThresholdAngle {
            get {
                // Read as degrees, the default of 60 matches a normal dot product of 0.5, far
                // looser than the 0.99 split threshold.
                return ((double)(this["SmoothShadingThresholdAngle"]));
            }
            set {
                this["SmoothShadingThresholdAngle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PreserveNodeNames {
            get {
                return ((bool)(this["PreserveNodeNames"]));
            }
            set {
                this["PreserveNodeNames"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.025")]
        public double EmptyAnimationThresholdVector {
            get {
                // Position tracks use this threshold. Its default of 0.025 is 250 times the 0.0001
                // used for other tracks, so the two must not be swapped.
                return ((double)(this["EmptyAnimationThresholdVector"]));
            }
            set {
                this["EmptyAnimationThresholdVector"] = value;
            }
        }
        
        /// <summary>
        /// Like the vector threshold above, this accepts zero or negative values without any check.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.0001")]
        public double EmptyAnimationThreshold {
            get {
                return ((double)(this["EmptyAnimationThreshold"]));
            }
            set {
                this["EmptyAnimationThreshold"] = value;
            }
        }
    }
}
