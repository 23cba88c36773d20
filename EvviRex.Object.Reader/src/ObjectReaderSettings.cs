/*
 * Holds the reader options as 28 typed, user-scoped properties, each a cast over the string-keyed
 * indexer inherited from SavedSettingsBase. All access goes through the one synchronized instance
 * that Default returns, so every reader in the process sees the same values. ObjectReader.Read
 * consults ReplaceEffectsByLights, NormalizeTextureCoordinates, PerformCleanUp and DebugMode for
 * each object it finishes, and the other settings are not read by ObjectReader. Of the twenty bool
 * settings, seven default to true, among them PerformCleanUp, so cleanup runs unless a user turns
 * it off.
 */
using System;
using System.Configuration;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader.Scasm;

namespace EvviRex.Object.Reader;

[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
internal sealed partial class ObjectReaderSettings : EvviRex.Utils.SavedSettingsBase {
    
    /// <summary>
    /// A single shared instance, wrapped by Synchronized so that access from several threads is
    /// serialized. Each property reads and writes through the indexer by its own name, so a key
    /// string must stay identical to its property name whenever either is renamed.
    /// </summary>
    private static ObjectReaderSettings defaultInstance = ((ObjectReaderSettings)(Synchronized(new ObjectReaderSettings())));

    /// <summary>
    /// Default returns the same instance on every call, created once by the static field
    /// initializer. ObjectReader.Read reads its flags through it inside the per-object loop, so a
    /// value changed while a Read is running applies to the objects that loop has not yet reached.
    /// </summary>
    public static ObjectReaderSettings Default {
        get {
            // No copy is made, so a setter called through any reference to Default changes the
            // value for all callers at once.
            return defaultInstance;
        }
    }

    /// <summary>
    /// User-scoped: a value changed at runtime and saved replaces the default for that user. Until
    /// then, the default string is converted to the property type.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("1")]
    public double AnimationScaling {
        get {
            // The cast unboxes, so it works only when the indexer holds a boxed double. The
            // default "1" yields 1.0. A boxed int or float stored under this key would make the
            // getter throw InvalidCastException instead of converting.
            return ((double)(this["AnimationScaling"]));
        }
        set {
            // The setter boxes the value and stores it under the same literal the getter reads. If
            // the two literals ever differ, the getter no longer sees what the setter wrote.
            this["AnimationScaling"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("True")]
    public bool ApplyDefaultScale {
        get {
            // The default string "True" becomes true, so this flag is on for a user who has never
            // saved a value.
            return ((bool)(this["ApplyDefaultScale"]));
        }
        set {
            this["ApplyDefaultScale"] = value;
        }
    }

    /// <summary>
    /// When true, Read logs an extra line per object before cleanup, but only while PerformCleanUp
    /// is also true.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool DebugMode {
        get {
            // Unboxing to bool throws NullReferenceException if the indexer yields null. Every
            // bool, int, double and enum getter in this class shares that rule.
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
            // Defaults to false. Nothing in this class ties it to EmptyLODValue, so each one is
            // read and saved on its own.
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
            // The default "10" converts to the int 10. The getter unboxes, so the stored value
            // must be a boxed int, not a long or double.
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
            // Unlike the other getters, this cast is a reference conversion. A null from the
            // indexer passes through as null rather than throwing, so callers must handle null
            // themselves.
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
            // The default "0.1" is converted from text to the double 0.1 the first time it is read
            // without a saved value.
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
            // Defaults to 3. The getter unboxes an int and does no range check, so zero or a
            // negative saved value is returned as is.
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

    /// <summary>
    /// Read checks this once per object. When true, the replacement happens before cleanup and
    /// post-processing, so both see the lights rather than the effects.
    /// </summary>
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
            // Defaults to true, so this behaviour is on unless a user turns it off and saves.
            return ((bool)(this["ReplaceUserVariables"]));
        }
        set {
            this["ReplaceUserVariables"] = value;
        }
    }

    /// <summary>
    /// The default names an UpAxis member, so renaming that member breaks conversion of the default
    /// and of any saved value.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("RightHandedZUp")]
    public UpAxis UpAxisDefaultZ {
        get {
            // A stored value must unbox to UpAxis. The default text is parsed by member name,
            // which is why the rename rule above applies.
            return ((UpAxis)(this["UpAxisDefaultZ"]));
        }
        set {
            this["UpAxisDefaultZ"] = value;
        }
    }

    /// <summary>
    /// The default names a ConditionOption member, so the same rule about renaming applies.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("VisibilityCondition")]
    public ConditionOption UseCondition {
        get {
            // Returns whatever ConditionOption value is stored, with no check that it is a defined
            // member of that enum.
            return ((ConditionOption)(this["UseCondition"]));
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
            // Defaults to true, while the two MDL flags below default to false. Each key is
            // independent, and no setter here changes another setting.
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
            // Defaults to false. Setting it does not change SaveMDLFiles, because every setter in
            // this class writes only its own key.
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
            // Defaults to true, so this one is on until a user saves false.
            return ((bool)(this["Rotate180Degrees"]));
        }
        set {
            this["Rotate180Degrees"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("True")]
    public bool ReadDofAsAnimation {
        get {
            // Defaults to true and, like every bool here, is stored as a boxed bool under its own
            // property name.
            return ((bool)(this["ReadDofAsAnimation"]));
        }
        set {
            this["ReadDofAsAnimation"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool ReadDoubleSided {
        get {
            return ((bool)(this["ReadDoubleSided"]));
        }
        set {
            this["ReadDoubleSided"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool EmptyNodeAsAttachPoint {
        get {
            // Defaults to false. The setter accepts any bool with no side effects beyond storing
            // it.
            return ((bool)(this["EmptyNodeAsAttachPoint"]));
        }
        set {
            this["EmptyNodeAsAttachPoint"] = value;
        }
    }

    /// <summary>
    /// The default names an UpAxis member, so the same rule about renaming applies.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("RightHandedYUp")]
    public UpAxis UpAxisDefaultY {
        get {
            // Its default differs from UpAxisDefaultZ: "RightHandedYUp" here and "RightHandedZUp"
            // there. They are separate keys, so changing one leaves the other as it was.
            return ((UpAxis)(this["UpAxisDefaultY"]));
        }
        set {
            this["UpAxisDefaultY"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool OnlyImportFirstAnimation {
        get {
            // Defaults to false, so without a saved value the getter returns false.
            return ((bool)(this["OnlyImportFirstAnimation"]));
        }
        set {
            this["OnlyImportFirstAnimation"] = value;
        }
    }

    /// <summary>
    /// When true, Read normalizes texture coordinates before cleanup, so cleanup and the
    /// post-processors work on the normalized values.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool NormalizeTextureCoordinates {
        get {
            return ((bool)(this["NormalizeTextureCoordinates"]));
        }
        set {
            this["NormalizeTextureCoordinates"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool SelectObjects {
        get {
            // Defaults to false. Like every setter here, it changes only the in-memory value held
            // by the shared instance.
            return ((bool)(this["SelectObjects"]));
        }
        set {
            this["SelectObjects"] = value;
        }
    }

    /// <summary>
    /// When false, Read skips obj.CleanUp entirely and reports no cleanup messages. The DebugMode
    /// line is skipped as well.
    /// </summary>
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("True")]
    public bool PerformCleanUp {
        get {
            // Read calls this once per object through PerformCleanUp. Turning it off mid-read
            // leaves the earlier objects cleaned and the later ones untouched.
            return ((bool)(this["PerformCleanUp"]));
        }
        set {
            this["PerformCleanUp"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool MergeObjectsFromMultipleFiles {
        get {
            // Defaults to false and is the last of the 28 keys. A new setting needs the same
            // attribute set, and its key literal must match its property name.
            return ((bool)(this["MergeObjectsFromMultipleFiles"]));
        }
        set {
            this["MergeObjectsFromMultipleFiles"] = value;
        }
    }
}
