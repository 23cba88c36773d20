/*
 * Exposes the object reader's options as static properties whose getters and setters go straight
 * to the matching entries of ObjectReaderSettings.Default, so the class keeps no state of its own
 * and every caller shares the same stored values. Each property carries System.ComponentModel
 * metadata (description, display name, category) that a property-editing UI can use for labels and
 * grouping, while Browsable(false) keeps it out of a default PropertyGrid. The custom HasChild,
 * DependsOn and Supported attributes add further tags. LibraryList is the only property that
 * converts its value: it parses the stored text into a LibraryList on read and writes back the
 * list's ToString form. Reset and Save forward to the same settings object, and Save is the only
 * member here that asks it to save.
 */
using System;
using System.Linq;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader.Scasm;
using EvviRex.Utils;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// The Category strings group options by the reader they affect (General, SCASMReader, XReader,
    /// glTFReader, DSFReader, FltReader, ObjReader, BGLXReader), so a new option should reuse one
    /// of these exact spellings to sort with its peers.
    /// </summary>
    public class ObjectReaderSettingsWrapper : ISettingsWrapper
    {
        #region Functions

            /// <summary>
            /// Every property re-reads ObjectReaderSettings.Default on each access and nothing is
            /// cached here, so values read after this call reflect whatever the reset leaves in the
            /// store without any refresh step.
            /// </summary>
            public static void Reset()
            {
                ObjectReaderSettings.Default.Reset();
            }

            /// <summary>
            /// No setter in this class calls Save on its own, so callers that change several
            /// options and want them saved must call this afterwards.
            /// </summary>
            public static void Save()
            {
                ObjectReaderSettings.Default.Save();
            }

        #endregion

        #region Properties

            /// <summary>
            /// A factor on animation time, stored as a double with no range check here; zero or
            /// negative values are handed to the store unchanged.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("The scaling to apply to the animation time when reading animations.")]
            [System.ComponentModel.DisplayName("Animation scaling")]
            [System.ComponentModel.Category("General")]
            public static double AnimationScaling
            {
                get { return ObjectReaderSettings.Default.AnimationScaling; }
                set { ObjectReaderSettings.Default.AnimationScaling = value; }
            }

            /// <summary>
            /// One of several SCASMReader switches; it only decides whether a scale found in SCASM
            /// comments is applied, and the scale itself is not stored in these settings.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("If a default scale is found in the SCASM comments apply it after importing")]
            [System.ComponentModel.DisplayName("Apply default scale")]
            [System.ComponentModel.Category("SCASMReader")]
            public static bool ApplyDefaultScale
            {
                get { return ObjectReaderSettings.Default.ApplyDefaultScale; }
                set { ObjectReaderSettings.Default.ApplyDefaultScale = value; }
            }

            /// <summary>
            /// Only relevant to the XReader category; as a plain bool it has no tolerance or
            /// threshold setting of its own here.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("The gamepack exports X file with two scaling matrices that have small rounding errors, which can result in offsets. This option collapses those matrices into a unity matrix.")]
            [System.ComponentModel.DisplayName("Collapse gamepack matrices")]
            [System.ComponentModel.Category("XReader")]
            public static bool CollapseGamepackMatrices
            {
                get { return ObjectReaderSettings.Default.CollapseGamepackMatrices; }
                set { ObjectReaderSettings.Default.CollapseGamepackMatrices = value; }
            }

            /// <summary>
            /// Read on every access, so turning this on or off takes effect for the next code that
            /// reads DebugMode, without a restart step in this class.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Enable debug mode, this will print additional debug information to the event log.")]
            [System.ComponentModel.DisplayName("Debug mode")]
            [System.ComponentModel.Category("General")]
            public static bool DebugMode
            {
                get { return ObjectReaderSettings.Default.DebugMode; }
                set { ObjectReaderSettings.Default.DebugMode = value; }
            }

            /// <summary>
            /// HasChild(true) marks this flag as the parent of EmptyLODValue, which names it
            /// through its DependsOn attribute.
            /// </summary>
            [HasChild( true )]
            [System.ComponentModel.Browsable( false )]
            [System.ComponentModel.Description( "Automatically add an empty LOD to the object" )]
            [System.ComponentModel.DisplayName( "Create empty LOD" )]
            [System.ComponentModel.Category( "SCASMReader" )]
            public static bool EmptyLODCreate
            {
                get { return ObjectReaderSettings.Default.EmptyLODCreate; }
                set { ObjectReaderSettings.Default.EmptyLODCreate = value; }
            }

            /// <summary>
            /// DependsOn takes the parent's name as a plain string, not a nameof expression, so
            /// renaming EmptyLODCreate also needs this string changed to keep the pairing.
            /// </summary>
            [DependsOn( "EmptyLODCreate" )]
            [System.ComponentModel.Browsable( false )]
            [System.ComponentModel.Description( "LOD value to be used for the automatically created empty LOD" )]
            [System.ComponentModel.DisplayName( "Empty LOD value" )]
            [System.ComponentModel.Category( "SCASMReader" )] 
            public static int EmptyLODValue
            {
                // Stored as an int with no range check here; any value, including zero or
                // negative, passes through to the store unchanged.
                get { return ObjectReaderSettings.Default.EmptyLODValue; }
                set { ObjectReaderSettings.Default.EmptyLODValue = value; }
            }
            /// <summary>
            /// A glTFReader-only option; the rule it controls applies to nodes that have neither
            /// child nodes nor a mesh.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("When set to true an empty node with no child nodes or mesh will be read as an attachpoint.")]
            [System.ComponentModel.DisplayName("Empty Node as AttachPoint")]
            [System.ComponentModel.Category("glTFReader")]
            public static bool EmptyNodeAsAttachPoint
            {
                get { return ObjectReaderSettings.Default.EmptyNodeAsAttachPoint; }
                set { ObjectReaderSettings.Default.EmptyNodeAsAttachPoint = value; }
            }

            /// <summary>
            /// Unlike the other properties, the stored value is text rather than the exposed type.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("The list of library.txt files used to find objects from libraries.")]
            [System.ComponentModel.DisplayName("Library list")]
            [System.ComponentModel.Category("DSFReader")]
            public static LibraryList LibraryList
            {
                get 
                {
                    // Each get builds a fresh LibraryList from the stored text, so editing the
                    // returned object changes nothing in the settings until it is assigned back
                    // through the setter.
                    return new LibraryList( ObjectReaderSettings.Default.LibraryList );
                }
                // Stores the list's ToString form, which the LibraryList constructor in the getter
                // must parse back for a round trip to keep the same entries; a null value throws
                // NullReferenceException here.
                set { ObjectReaderSettings.Default.LibraryList = value.ToString(); }
            }

            /// <summary>
            /// Paired with LineExtrudeVertexCount to describe the extruded shape; stored as a
            /// double with no range check.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("The radius to use when extruding lines into 3D shapes")]
            [System.ComponentModel.DisplayName("Line extrude radius")]
            [System.ComponentModel.Category("SCASMReader")]
            public static double LineExtrudeRadius
            {
                get { return ObjectReaderSettings.Default.LineExtrudeRadius; }
                set { ObjectReaderSettings.Default.LineExtrudeRadius = value; }
            }

            /// <summary>
            /// Stored as an int with no lower bound enforced here, so zero or negative counts reach
            /// the store unchanged.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("The number of vertices to use when extruding lines into 3D shapes")]
            [System.ComponentModel.DisplayName("Line extrude vertex count")]
            [System.ComponentModel.Category("SCASMReader")]
            public static int LineExtrudeVertexCount
            {
                get { return ObjectReaderSettings.Default.LineExtrudeVertexCount; }
                set { ObjectReaderSettings.Default.LineExtrudeVertexCount = value; }
            }

            /// <summary>
            /// Of the General options, LoadUntextured, MergeObjectsFromMultipleFiles,
            /// NormalizeTextureCoordinates, PerformCleanUp and ReplaceEffectsByLights carry
            /// Supported&lt;ShortFormat&gt;(), and no other property in this class does; a new
            /// option needs the same tag only if it belongs with these.
            /// </summary>
            [ Supported<ShortFormat>() ]
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Determines if the object is loaded without textures")]
            [System.ComponentModel.DisplayName("Load untextured")]
            [System.ComponentModel.Category("General")]
            public static bool LoadUntextured
            {
                get { return ObjectReaderSettings.Default.LoadUntextured; }
                set { ObjectReaderSettings.Default.LoadUntextured = value; }
            }

            [ Supported<ShortFormat>() ]
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("When ethis option is enabled objects read from multiple files will be merged into one object.")]
            [System.ComponentModel.DisplayName("Merge objects from multiple files")]
            [System.ComponentModel.Category("General")]
            public static bool MergeObjectsFromMultipleFiles
            {
                get { return ObjectReaderSettings.Default.MergeObjectsFromMultipleFiles; }
                set { ObjectReaderSettings.Default.MergeObjectsFromMultipleFiles = value; }
            }

            [ Supported<ShortFormat>() ]
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Normalize the texture coordindates of all modelparts after import.")]
            [System.ComponentModel.DisplayName("Normalize texture coordinates")]
            [System.ComponentModel.Category("General")]
            public static bool NormalizeTextureCoordinates
            {
                get { return ObjectReaderSettings.Default.NormalizeTextureCoordinates; }
                set { ObjectReaderSettings.Default.NormalizeTextureCoordinates = value; }
            }

            /// <summary>
            /// A General option, so it is not tied to one reader's category the way the
            /// reader-specific switches are.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Only import the first animation from the model")]
            [System.ComponentModel.DisplayName("Only load first animation")]
            [System.ComponentModel.Category("General")]
            public static bool OnlyImportFirstAnimation
            {
                get { return ObjectReaderSettings.Default.OnlyImportFirstAnimation; }
                set { ObjectReaderSettings.Default.OnlyImportFirstAnimation = value; }
            }

            /// <summary>
            /// The MR_ and VT_ prefixes named in the description are matched by the XReader, not
            /// here; this property only stores the on/off flag.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Do special parsing of the frame names. If MR_ is found the text after that is considered as a mouse rectangle name. If VT_ is found the text after is considered as visibility tag name.")]
            [System.ComponentModel.DisplayName("Parse frame name")]
            [System.ComponentModel.Category("XReader")]
            public static bool ParseFrameNames
            {
                get { return ObjectReaderSettings.Default.ParseFrameNames; }
                set { ObjectReaderSettings.Default.ParseFrameNames = value; }
            }
            
            [ Supported<ShortFormat>() ]
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Perform clean-up of object after import")]
            [System.ComponentModel.DisplayName("Perform object clean-up")]
            [System.ComponentModel.Category("General")]
            public static bool PerformCleanUp
            {
                get { return ObjectReaderSettings.Default.PerformCleanUp; }
                set { ObjectReaderSettings.Default.PerformCleanUp = value; }
            }

            /// <summary>
            /// With this off the description says the DOF's current position is used instead, so
            /// the flag switches between two reading modes rather than adding an extra step.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Whether  animations should be created from DOF nodes. When set to false the current position of the DOF is used.")]
            [System.ComponentModel.DisplayName("Read DOF as animation")]
            [System.ComponentModel.Category("FltReader")]
            public static bool ReadDofAsAnimation
            {
                get { return ObjectReaderSettings.Default.ReadDofAsAnimation; }
                set { ObjectReaderSettings.Default.ReadDofAsAnimation = value; }
            }

            /// <summary>
            /// Applies to every face read by the ObjReader, with no per-face or per-material choice
            /// stored here.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Read all faces as double sided.")]
            [System.ComponentModel.DisplayName("Read double sided")]
            [System.ComponentModel.Category("ObjReader")]
            public static bool ReadDoubleSided
            {
                get { return ObjectReaderSettings.Default.ReadDoubleSided; }
                set { ObjectReaderSettings.Default.ReadDoubleSided = value; }
            }

            [ Supported<ShortFormat>() ]
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Replace light special effects file with a light or spot light attached object.")]
            [System.ComponentModel.DisplayName("Replace effects by lights")]
            [System.ComponentModel.Category("General")]
            public static bool ReplaceEffectsByLights
            {
                get { return ObjectReaderSettings.Default.ReplaceEffectsByLights; }
                set { ObjectReaderSettings.Default.ReplaceEffectsByLights = value; }
            }
         
            /// <summary>
            /// Turning this on means an import can stop for user input, since the description ties
            /// it to a GUI shown during import.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Show a GUI to enter the user variable values during import")]
            [System.ComponentModel.DisplayName("Replace user variables")]
            [System.ComponentModel.Category("SCASMReader")]
            public static bool ReplaceUserVariables
            {
                get { return ObjectReaderSettings.Default.ReplaceUserVariables; }
                set { ObjectReaderSettings.Default.ReplaceUserVariables = value; }
            }

            /// <summary>
            /// A plain bool, so the only rotation it can select is the fixed 180 degrees; no angle
            /// or axis is stored.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Rotate model 180 degrees on import")]
            [System.ComponentModel.DisplayName("Rotate 180 degrees")]
            [System.ComponentModel.Category("glTFReader")]
            public static bool Rotate180Degrees
            {
                get { return ObjectReaderSettings.Default.Rotate180Degrees; }
                set { ObjectReaderSettings.Default.Rotate180Degrees = value; }
            }

            /// <summary>
            /// HasChild(true) makes this the parent of ImportWhileSaveMDLFiles, the same pattern as
            /// EmptyLODCreate and EmptyLODValue.
            /// </summary>
            [HasChild( true )]
            [System.ComponentModel.Browsable( false )]
            [System.ComponentModel.Description( "Save the objects of library BGL files as MDL files while reading the library BGL." )]
            [System.ComponentModel.DisplayName("Save MDL files")]
            [System.ComponentModel.Category("BGLXReader")]
            public static bool SaveMDLFiles
            {
                get { return ObjectReaderSettings.Default.SaveMDLFiles; }
                set { ObjectReaderSettings.Default.SaveMDLFiles = value; }
            }

            /// <summary>
            /// The string must keep matching the SaveMDLFiles property name for this child to stay
            /// tied to its parent.
            /// </summary>
            [DependsOn( "SaveMDLFiles" )]
            [System.ComponentModel.Browsable( false )]
            [System.ComponentModel.Description( "Determines if the objects are still imported in MCX when the option to save them to MDL files is enabled." )]
            [System.ComponentModel.DisplayName("Import object while saving MDL files")]
            [System.ComponentModel.Category("BGLXReader")]
            public static bool ImportWhileSaveMDLFiles
            {
                get { return ObjectReaderSettings.Default.ImportWhileSaveMDLFiles; }
                set { ObjectReaderSettings.Default.ImportWhileSaveMDLFiles = value; }
            }

            /// <summary>
            /// Like the other BGLXReader options it only stores the choice; the selection itself
            /// happens in the reader.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Select which objects to load from the source file.")]
            [System.ComponentModel.DisplayName("Select objects to import")]
            [System.ComponentModel.Category("BGLXReader")]
            public static bool SelectObjects
            {
                get { return ObjectReaderSettings.Default.SelectObjects; }
                set { ObjectReaderSettings.Default.SelectObjects = value; }
            }

            /// <summary>
            /// Shares its DisplayName, Description and Category with UpAxisDefaultY, yet the two
            /// read and write separate entries, so only the property names tell them apart and
            /// callers must pick the right one by name.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Specify which axis is considered as the upwards axis in the models being imported. Not all readers support this setting.")]
            [System.ComponentModel.DisplayName("Up axis")]
            [System.ComponentModel.Category("General")]
            public static UpAxis UpAxisDefaultZ
            {
                get { return ObjectReaderSettings.Default.UpAxisDefaultZ; }
                set { ObjectReaderSettings.Default.UpAxisDefaultZ = value; }
            }

            /// <summary>
            /// Setting this one leaves UpAxisDefaultZ unchanged, and the reverse holds too, because
            /// each forwards to its own field on ObjectReaderSettings.Default.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("Specify which axis is considered as the upwards axis in the models being imported. Not all readers support this setting.")]
            [System.ComponentModel.DisplayName("Up axis")]
            [System.ComponentModel.Category("General")]
            public static UpAxis UpAxisDefaultY
            {
                get { return ObjectReaderSettings.Default.UpAxisDefaultY; }
                set { ObjectReaderSettings.Default.UpAxisDefaultY = value; }
            }

            /// <summary>
            /// Holds a ConditionOption rather than a bool because the description lists three
            /// modes: conditions always true, always false, or values entered by the user.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [System.ComponentModel.Description("How are conditions used: They can either be always assumed true or false, or the user can specify the value of each variable used")]
            [System.ComponentModel.DisplayName("Use conditions")]
            [System.ComponentModel.Category("SCASMReader")]
            public static ConditionOption UseCondition
            {
                get { return ObjectReaderSettings.Default.UseCondition; }
                set { ObjectReaderSettings.Default.UseCondition = value; }
            }

            #endregion

        }
}
