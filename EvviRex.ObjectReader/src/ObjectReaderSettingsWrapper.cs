/*
 * Exposes the reader settings held by the generated ObjectReaderSettings class as plain instance
 * properties with description, display name and category attributes, so a property browser can
 * list and edit them grouped by the reader each applies to. Every getter and setter forwards
 * straight to the shared ObjectReaderSettings.Default instance, so the wrapper keeps no state of
 * its own and all wrapper objects read and write the same values. Values changed through the
 * setters stay in memory until Save is called, and Reset returns every setting to the default
 * declared in the generated class.
 */
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using System.Drawing.Design;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// This class contains the settings for the object readers
    /// </summary>
    public class ObjectReaderSettingsWrapper
    {
        /// <summary>
        /// An instance method even though it acts on the shared store: resetting through any
        /// wrapper object changes what every other wrapper and every reader sees.
        /// </summary>
        public void Reset()
        {
            // ApplicationSettingsBase.Reset restores each setting to the value in its
            // DefaultSettingValueAttribute, for example LineExtrudeRadius goes back to 0.1,
            // EmptyLODValue to 10 and Rotate180Degrees to True.
            ObjectReaderSettings.Default.Reset();
        }

        /// <summary>
        /// Static, unlike Reset; it must be called after editing through the setters, otherwise the
        /// changed values are not persisted and are gone when the process ends.
        /// </summary>
        public static void Save()
        {
            // Every property in ObjectReaderSettings is declared user-scoped, so all of them are
            // written by this call.
            ObjectReaderSettings.Default.Save();
        }

        /// <summary>
        /// Description, DisplayName, Category and Browsable are standard component-model attributes
        /// read by property browsers; the Category string names the reader the option belongs to,
        /// which is how the options end up grouped.
        /// </summary>
        [System.ComponentModel.Description("The radius to use when extruding lines into 3D shapes"),
        System.ComponentModel.DisplayName("Line extrude radius"),
        System.ComponentModel.Category("SCASMReader"),
        System.ComponentModel.Browsable(true)]
        public double LineExtrudeRadius
        {
            // The generated getter casts the stored object to double, so the stored value must be
            // a double; the default is 0.1.
            get { return ObjectReaderSettings.Default.LineExtrudeRadius; }
            set { ObjectReaderSettings.Default.LineExtrudeRadius = value; }
        }

        [System.ComponentModel.Description("The number of vertices to use when extruding lines into 3D shapes"),
        System.ComponentModel.DisplayName("Line extrude vertex count"),
        System.ComponentModel.Category("SCASMReader"),
        System.ComponentModel.Browsable(true)]
        public int LineExtrudeVertexCount
        {
            // Defaults to 3; the setter accepts any int, with no range check here.
            get { return ObjectReaderSettings.Default.LineExtrudeVertexCount; }
            set { ObjectReaderSettings.Default.LineExtrudeVertexCount = value; }
        }

        [System.ComponentModel.Description("Automatically add an empty LOD to the object"),
        System.ComponentModel.DisplayName("Create empty LOD"),
        System.ComponentModel.Category("SCASMReader"),
        System.ComponentModel.Browsable(true)]
        public bool EmptyLODCreate
        {
            // Off by default; when it is switched on, EmptyLODValue below supplies the LOD number
            // used for the added empty LOD.
            get { return ObjectReaderSettings.Default.EmptyLODCreate; }
            set { ObjectReaderSettings.Default.EmptyLODCreate = value; }
        }

        [System.ComponentModel.Description("LOD value to be used for the automatically created empty LOD"),
        System.ComponentModel.DisplayName("Empty LOD value"),
        System.ComponentModel.Category("SCASMReader"),
        System.ComponentModel.Browsable(true)]
        public int EmptyLODValue
        {
            // Defaults to 10 and only matters while EmptyLODCreate is true.
            get { return ObjectReaderSettings.Default.EmptyLODValue; }
            set { ObjectReaderSettings.Default.EmptyLODValue = value; }
        }

        [System.ComponentModel.Description("Show a GUI to enter the user variable values during import"),
        System.ComponentModel.DisplayName("Replace user variables"),
        System.ComponentModel.Category("SCASMReader"),
        System.ComponentModel.Browsable(true)]
        public bool ReplaceUserVariables
        {
            // Defaults to True, so the variable entry GUI described above is shown unless the user
            // turns it off.
            get { return ObjectReaderSettings.Default.ReplaceUserVariables; }
            set { ObjectReaderSettings.Default.ReplaceUserVariables = value; }
        }

        [System.ComponentModel.Description("If a default scale is found in the SCASM comments apply it after importing"),
        System.ComponentModel.DisplayName("Apply default scale"),
        System.ComponentModel.Category("SCASMReader"),
        System.ComponentModel.Browsable(true)]
        public bool ApplyDefaultScale
        {
            get { return ObjectReaderSettings.Default.ApplyDefaultScale; }
            set { ObjectReaderSettings.Default.ApplyDefaultScale = value; }
        }

        [System.ComponentModel.Description("How are conditions used: They can either be always assumed true or false, or the user can specify the value of each variable used"),
        System.ComponentModel.DisplayName("Use conditions"),
        System.ComponentModel.Category("SCASMReader"),
        System.ComponentModel.Browsable(true)]
        public ConditionOption UseCondition
        {
            // The generated class declares UserSpecified as the default member of ConditionOption.
            get { return ObjectReaderSettings.Default.UseCondition; }
            set { ObjectReaderSettings.Default.UseCondition = value; }
        }

        [System.ComponentModel.Description("Enable debug mode, this will print additional debug information to the event log."),
        System.ComponentModel.DisplayName("Debug mode"),
        System.ComponentModel.Category("General"),
        System.ComponentModel.Browsable(true)]
        public bool DebugMode
        {
            // Off by default; this wrapper only stores the flag, and extra logging depends on
            // readers checking it.
            get { return ObjectReaderSettings.Default.DebugMode; }
            set { ObjectReaderSettings.Default.DebugMode = value; }
        }

        [System.ComponentModel.Description("Specify which axis is considered as the upwards axis in the models being imported. Not all readers support this setting."),
        System.ComponentModel.DisplayName("Up axis"),
        System.ComponentModel.Category("General"),
        System.ComponentModel.Browsable(true)]
        public UpAxis UpAxis
        {
            // Stored as the UpAxis enum with ZAxis as its default; the generated getter casts the
            // stored object straight to that enum type.
            get { return ObjectReaderSettings.Default.UpAxis; }
            set { ObjectReaderSettings.Default.UpAxis = value; }
        }

        [System.ComponentModel.DescriptionAttribute("Do special parsing of the frame names. If MR_ is found the text after that is considered as a mouse rectangle name. If VT_ is found the text after is considered as visibility tag name."),
        System.ComponentModel.DisplayName("Parse frame name"),
        System.ComponentModel.Category("XReader"),
        System.ComponentModel.Browsable(true)]
        public bool ParseFrameNames
        {
            // Off by default, so frame names are used as they stand unless this is enabled.
            get { return ObjectReaderSettings.Default.ParseFrameNames; }
            set { ObjectReaderSettings.Default.ParseFrameNames = value; }
        }

        [System.ComponentModel.DescriptionAttribute("The gamepack exports X file with two scaling matrices that have small rounding errors, which can result in offsets. This option collapses those matrices into a unity matrix."),
        System.ComponentModel.DisplayName("Collapse gamepack matrices"),
        System.ComponentModel.Category("XReader"),
        System.ComponentModel.Browsable(true)]
        public bool CollapseGamepackMatrices
        {
            // Unlike most switches here this one defaults to True.
            get { return ObjectReaderSettings.Default.CollapseGamepackMatrices; }
            set { ObjectReaderSettings.Default.CollapseGamepackMatrices = value; }
        }

        /// <summary>
        /// The wrapper property name differs from the stored setting name.
        /// </summary>
        [System.ComponentModel.Description("When set to true the filename of the KMZ file is used for the model, else hte name in the KML file is used."),
        System.ComponentModel.DisplayName("Use filename"),
        System.ComponentModel.Category("KMZReader"),
        System.ComponentModel.Browsable(true)]
        public bool UseFilename
        {
            // UseFilename maps onto the KMZUseFilename entry, so code that reads
            // ObjectReaderSettings directly must use that key rather than the name shown here.
            get { return ObjectReaderSettings.Default.KMZUseFilename; }
            set { ObjectReaderSettings.Default.KMZUseFilename = value; }
        }

        [System.ComponentModel.DescriptionAttribute("The scaling to apply to the animation time when reading animations."),
        System.ComponentModel.DisplayName("Animation scaling"),
        System.ComponentModel.Category("General"),
        System.ComponentModel.Browsable(true)]
        public double AnimationScaling
        {
            // Defaults to 1.
            get { return ObjectReaderSettings.Default.AnimationScaling; }
            set { ObjectReaderSettings.Default.AnimationScaling = value; }
        }

        [System.ComponentModel.DescriptionAttribute("Replace light special effects file with a light or spot light attached object."),
        System.ComponentModel.DisplayName("Replace effects by lights"),
        System.ComponentModel.Category("General"),
        System.ComponentModel.Browsable(true)]
        public bool ReplaceEffectsByLights
        {
            // Off by default.
            get { return ObjectReaderSettings.Default.ReplaceEffectsByLights; }
            set { ObjectReaderSettings.Default.ReplaceEffectsByLights = value; }
        }

        /// <summary>
        /// The Editor attribute makes the property browser open SearchPathEditor for this value
        /// instead of offering a plain text box.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("The list of library.txt files used to find objects from libraries."),
        System.ComponentModel.DisplayName("Library list"),
        System.ComponentModel.Category("DSFReader"),
        System.ComponentModel.Browsable(true),
        System.ComponentModel.Editor(typeof(SearchPathEditor), typeof(UITypeEditor))]
        public string LibraryList
        {
            // A single string holds the whole list; splitting it into separate library files is
            // left to the code that reads it.
            get { return ObjectReaderSettings.Default.LibraryList; }
            set { ObjectReaderSettings.Default.LibraryList = value; }
        }

        [System.ComponentModel.DescriptionAttribute("Save the objects of library BGL files as MDL files while reading the library BGL."),
        System.ComponentModel.DisplayName("Save MDL files"),
        System.ComponentModel.Category("BGLXReader"),
        System.ComponentModel.Browsable(true)]
        public bool SaveMDLFiles
        {
            // Defaults to False.
            get { return ObjectReaderSettings.Default.SaveMDLFiles; }
            set { ObjectReaderSettings.Default.SaveMDLFiles = value; }
        }

        [System.ComponentModel.DescriptionAttribute("Determines if the objects are still imported in MCX when the option to save them to MDL files is enabled."),
        System.ComponentModel.DisplayName("Import while save MDL files"),
        System.ComponentModel.Category("BGLXReader"),
        System.ComponentModel.Browsable(true)]
        public bool ImportWhileSaveMDLFiles
        {
            // Per its description this only has an effect together with SaveMDLFiles; both default
            // to False.
            get { return ObjectReaderSettings.Default.ImportWhileSaveMDLFiles; }
            set { ObjectReaderSettings.Default.ImportWhileSaveMDLFiles = value; }
        }

        [System.ComponentModel.DescriptionAttribute("Determines if the object is loaded without textures"),
        System.ComponentModel.DisplayName("Load untextured"),
        System.ComponentModel.Category("General"),
        System.ComponentModel.Browsable(true)]
        public bool LoadUntextured
        {
            // Defaults to False, so textures are loaded unless the user turns this on.
            get { return ObjectReaderSettings.Default.LoadUntextured; }
            set { ObjectReaderSettings.Default.LoadUntextured = value; }
        }

        [System.ComponentModel.DescriptionAttribute("Rotate model 180 degrees on import"),
        System.ComponentModel.DisplayName("Rotate 180 degrees"),
        System.ComponentModel.Category("glTFReader"),
        System.ComponentModel.Browsable(true)]
        public bool Rotate180Degrees
        {
            // Defaults to True, so the 180 degree rotation on import is applied unless the user
            // turns it off.
            get { return ObjectReaderSettings.Default.Rotate180Degrees; }
            set { ObjectReaderSettings.Default.Rotate180Degrees = value; }
        }
    }
}
