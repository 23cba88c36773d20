/*
 * Parses the positional string arguments of a 3D building step into typed, read-only settings. The
 * constructor reads the fixed arguments first and then the optional ones by array length.
 * ParseRoofType must run before arguments 4 to 7 are read, because the roof type decides which
 * attribute properties those four fill. ParseModification and ParseOptions turn keyword strings
 * into flags and enum values; keywords that are not recognised are ignored. An unsupported roof
 * type is the only case that throws on purpose.
 */
using System;
using EvviRex.Object.Building;
using RoofType = EvviRex.Object.Building.RoofType;
using EvviRex.scenProc.Steps.Arguments;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Parsed arguments of Create3DBuilding; arguments 0 to 8 are required, 9 to 13 optional.
    /// </summary>
    public class Create3DBuildingSettings
    {
        /// <summary>
        /// Arguments 0 to 2 are stored exactly as given; nothing checks them here.
        /// </summary>
        public string Filter { get; }
        public string HeightAttr { get; }
        public string AltAttr { get; }
        public RoofType RoofType { get; private set; }

        /// <summary>
        /// Only the sloped-roof branch of the constructor fills these four, so for PARAPETS they
        /// stay null.
        /// </summary>
        public string SlopeAttr { get; }
        public string Slope2Attr { get; }
        public string Slope2DistAttr { get; }
        public string OverhangAttr { get; }
        /// <summary>
        /// These four are filled only when the roof type is PARAPETS and stay null for every other
        /// roof type.
        /// </summary>
        public string ParapetsHeightAttr { get; }
        public string ParapetsDepthAttr { get; }
        public string ParapetsWidthAttr { get; }
        public string ParapetsTextureTypeAttr { get; }

        /// <summary>
        /// Keeps the enum's default value when argument 8 names neither EXTRA_GABLE modification.
        /// </summary>
        public FootprintModification FootprintModification { get; private set; }

        public bool AddChimney { get; private set; }
        public bool AddDormer { get; private set; }
        public DormerRoofType DormerRoofType { get; private set; }

        /// <summary>
        /// All nine flags come from ParseOptions and stay false unless argument 13 is present and
        /// contains the matching option.
        /// </summary>
        public bool NoAutogenSuppression { get; private set; }
        public bool NoShadow { get; private set; }
        public bool NoCrash { get; private set; }
        public bool NoZWrite { get; private set; }
        public bool NoZTest { get; private set; }
        public bool NoFog { get; private set; }
        public bool AltIsMsl { get; private set; }
        public bool SnapToGround { get; private set; }
        public bool SnapToNormal { get; private set; }

        /// <summary>
        /// Stays None when argument 13 is missing or names no debug level.
        /// </summary>
        public WriteDebugLevel WriteDebugOutputLevel { get; private set; }

        /// <summary>
        /// Only ParseRoofType sets this; unparsed cases never occur since unknown roof types throw.
        /// </summary>
        public GableMode AutoGableMode { get; private set; } = GableMode.NoGable;
            
        /// <summary>
        /// These are empty rather than null when the matching optional argument (9 to 12) is
        /// absent.
        /// </summary>
        public string WallTextureConfig { get; } = string.Empty;
        public string WallGroupAttr { get; } = string.Empty;
        public string RoofTextureConfig { get; } = string.Empty;
        public string RoofGroupAttr { get; } = string.Empty;

        /// <summary>
        /// Only ParseOptions sets this, so without argument 13 it keeps the enum's default value.
        /// </summary>
        public EvviRex.Object.DataModel.ImageComplexity Complexity { get; private set; }

        public enum WriteDebugLevel
        {
            /// <summary>
            /// Order matters: a configured level also enables every lower one.
            /// </summary>
            None, BoundingBoxError, Error, ModificationError, Last
        }

        /// <summary>
        /// Needs at least nine entries, and a shorter array throws IndexOutOfRangeException at the
        /// first missing index. Entries after index 13 are never read.
        /// </summary>
        public Create3DBuildingSettings(string[] arguments)
        {
            //Mandatory
            Filter = arguments[0];
            HeightAttr = arguments[1];
            AltAttr = arguments[2];
            // An unsupported roof type throws here, so no later property is assigned.
            ParseRoofType(arguments[3]);
            // The roof type decides the meaning of arguments 4 to 7, so it must be parsed first.
            if (RoofType == RoofType.Parapets)
            {
                ParapetsHeightAttr = arguments[4];
                ParapetsDepthAttr = arguments[5];
                ParapetsWidthAttr = arguments[6];
                ParapetsTextureTypeAttr = arguments[7];
            }
            else
            {
                SlopeAttr = arguments[4];
                // For sloped roofs the order is slope, overhang, second slope, second slope
                // distance.
                OverhangAttr = arguments[5];
                Slope2Attr = arguments[6];
                Slope2DistAttr = arguments[7];
            }
            // Argument 8 is required even when no modification is wanted; a value such as NONE
            // matches no case and leaves every modification setting at its default.
            ParseModification(arguments[8]);

            //Optional
            if (arguments.Length > 9)
            {
                WallTextureConfig = arguments[9];
            }
            if (arguments.Length > 10)
            {
                WallGroupAttr = arguments[10];
            }
            if (arguments.Length > 11)
            {
                RoofTextureConfig = arguments[11];
            }
            if (arguments.Length > 12)
            {
                RoofGroupAttr = arguments[12];
            }
            if (arguments.Length > 13)
            {
                // Without argument 13 all flags stay false and the debug level stays None.
                ParseOptions(arguments[13]);
            }
        }

        /// <summary>
        /// Each option is checked on its own against the same string, so any mix of flags can be
        /// set in one argument.
        /// </summary>
        private void ParseOptions(string argument)
        {
            NoAutogenSuppression = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.NOAUTOGENSUPPRESSION);
            NoCrash = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.NOCRASH);
            NoZWrite = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.NOZWRITE);
            NoShadow = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.NOSHADOW);
            NoZTest = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.NOZTEST);
            NoFog = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.NOFOG);
            AltIsMsl = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.ALTISMSL);
            SnapToGround = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.SNAPTOGROUND);
            SnapToNormal = OptionsHelper.ContainsOption(argument, Building3DOptionsValues.SNAPTONORMAL);

            Complexity = OptionsHelper.ParseComplexity(argument);

            // The first matching check wins, so only one debug level is taken when several are
            // listed.
            if (argument.Contains("WRITEDEBUGOUTPUT_BBOX_ERROR"))
            {
                WriteDebugOutputLevel = WriteDebugLevel.BoundingBoxError;
            }
            else if (argument.Contains("WRITEDEBUGOUTPUT_ERROR"))
            {
                // This is a case-sensitive substring test. WRITEDEBUGOUTPUT_MOD_ERROR does not
                // contain this text, so it falls through to its own branch;
                // WRITEDEBUGOUTPUT_BBOX_ERROR is already caught above.
                WriteDebugOutputLevel = WriteDebugLevel.Error;
            }
            else if (argument.Contains("WRITEDEBUGOUTPUT_MOD_ERROR"))
            {
                WriteDebugOutputLevel = WriteDebugLevel.ModificationError;
            }
            else if (argument.Contains("WRITEDEBUGOUTPUT_LAST"))
            {
                WriteDebugOutputLevel = WriteDebugLevel.Last;
            }
        }

        /// <summary>
        /// The split tokens must match the case labels exactly, including case and spaces.
        /// </summary>
        private void ParseModification(string argument)
        {
            // Several modifications can be combined with ';'; for footprint and dormer type the
            // last one listed wins, and unknown names are ignored.
            foreach (string mod in argument.Split(';'))
            {
                // Example: "ADD_CHIMNEY; ADD_DORMER_FLAT" sets AddChimney, but the second token
                // starts with a space and so matches nothing.
                switch (mod)
                {
                    // Example: "EXTRA_GABLE_RECTANGLE;EXTRA_GABLE_LSHAPE" ends as
                    // ExtraGableLShape, because the later token overwrites the earlier one.
                    case "EXTRA_GABLE_RECTANGLE":
                        FootprintModification = FootprintModification.ExtraGableRectangle;
                        break;
                    case "EXTRA_GABLE_LSHAPE":
                        FootprintModification = FootprintModification.ExtraGableLShape;
                        break;
                    case "ADD_CHIMNEY":
                        AddChimney = true;
                        break;
                    // Every dormer case also sets AddDormer, so AddDormer is true only when some
                    // dormer keyword was parsed; without one, DormerRoofType keeps its default.
                    case "ADD_DORMER_FLAT":
                        AddDormer = true;
                        DormerRoofType = DormerRoofType.Flat;
                        break;
                    case "ADD_DORMER_SLOPED":
                        AddDormer = true;
                        DormerRoofType = DormerRoofType.Sloped;
                        break;
                    case "ADD_DORMER_HIPPED":
                        AddDormer = true;
                        DormerRoofType = DormerRoofType.Hipped;
                        break;
                    // ADD_DORMER_GABLED maps to the GabledHipped dormer type.
                    case "ADD_DORMER_GABLED":
                        AddDormer = true;
                        DormerRoofType = DormerRoofType.GabledHipped;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a roof name to a pair of RoofType and AutoGableMode. HIPPED and GABLED share one
        /// RoofType and differ only in gable mode, and so do the three MANSARD names. The match is
        /// exact and case-sensitive.
        /// </summary>
        private void ParseRoofType(string argument)
        {
            switch (argument)
            {
                case "FLAT":
                    RoofType = RoofType.Flat;
                    AutoGableMode = GableMode.NoGable;
                    break;
                case "HIPPED":
                    // HIPPED uses the gabled roof type without gable edges.
                    RoofType = RoofType.Hipped;
                    AutoGableMode = GableMode.NoGable;
                    break;
                case "GABLED":
                    RoofType = RoofType.Hipped;
                    AutoGableMode = GableMode.FullGable;
                    break;
                case "MANSARD":
                    RoofType = RoofType.Mansard;
                    AutoGableMode = GableMode.NoGable;
                    break;
                case "MANSARD_GABLED":
                    RoofType = RoofType.Mansard;
                    AutoGableMode = GableMode.FullGable;
                    break;
                // HalfGable can only be reached through MANSARD_HALFGABLED.
                case "MANSARD_HALFGABLED":
                    RoofType = RoofType.Mansard;
                    AutoGableMode = GableMode.HalfGable;
                    break;
                // PARAPETS is the only value that makes the constructor read arguments 4 to 7 as
                // parapet attributes.
                case "PARAPETS":
                    RoofType = RoofType.Parapets;
                    AutoGableMode = GableMode.NoGable;
                    break;
                default:
                    // An unknown roof type stops the step while settings are built, before any
                    // cell is processed.
                    throw new NotSupportedException("Rooftype " + argument + " is not supported");
            }
        }
    }
}
