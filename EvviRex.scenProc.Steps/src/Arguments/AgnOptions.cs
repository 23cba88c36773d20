using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Argument for adding the import AGN options. Options are taken from AgnOptionsValues.
    /// This can be one of the following: None, NoBaked, LMOptions or MSOptions.
    /// </summary>
    public class AgnOptions : StepArgument
    {
        public AgnOptions(ProcStep step) : base(step, StepArgumentType.AgnOptions, true)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Validation and completion both read AgnOptionsValues, so the two stay consistent.
            return ValidateAllowedEnumValues<AgnOptionsValues>(value, "import AGN option", out errorMessage);
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<AgnOptionsValues>();
        }
    }

    /// <summary>
    /// <para>
    /// Argument for adding an attribute type.
    /// </para>
    /// <para>
    /// Requires both the type of the attribute and the category.
    /// </para>
    /// <br></br>
    /// Example:<br/>
    /// - Double;Alt<br/>
    /// </summary>
    public class AttributeCategory : StepArgument
    {
        /// <summary>
        /// This argument passes false to the base constructor and does not override completion.
        /// </summary>
        public AttributeCategory(ProcStep step) : base(step, StepArgumentType.AttributeCategory, false)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // A value with no ';' is only a warning, and the type String is assumed.
            if (!value.Contains(";"))
            {
                errorMessage = $"No attribute type specified for category {value}, assuming String";
                return ValidationState.Warning;
            }

            // Only the text before the first ';' is checked as the type. For example, "Double;Alt"
            // is valid and "Float;Alt" is an error.
            string[] values = value.Split(';');
            // The comparison is case-sensitive, so "double" is rejected.
            if (values[0] == "String" || values[0] == "Integer" || values[0] == "Double")
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }
            else
            {
                // values[1] always exists here, because the value is known to contain a ';'.
                errorMessage = $"{values[0]} is not a valid attribute type for category {values[1]}";
                return ValidationState.Error;
            }
        }
    }

    /// <summary>
    /// Argument for a filename that does not contain an extension and does not contain path information.
    /// </summary>
    public class BaseFilename : StepArgument
    {
        public BaseFilename(ProcStep step) : base(step, StepArgumentType.BaseFilename, false)
        {
        }

        /// <summary>
        /// Returns an error message if the value is not exactly a filename.
        /// </summary>
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Only the empty string is rejected at this point. A null value would fail in the
            // calls below.
            if (value == string.Empty)
            {
                errorMessage = $"Argument {value} is not a valid base filename";
                return ValidationState.Error;
            }
            else if (System.IO.Path.GetDirectoryName(value) != string.Empty)
            {
                errorMessage = $"Argument {value} should not contain path information";
                return ValidationState.Error;
            }
            else if (System.IO.Path.GetExtension(value) != string.Empty || value.Contains("."))
            {
                errorMessage = $"Argument {value} should not contain a file extension";
                return ValidationState.Error;
            }
            else
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }
        }
    }

    /// <summary>
    /// Argument for the feature requirements after doing a boolean operation. Options
    /// are taken from BooleanFeaturesOptions. Possible options are KeepContainingAttributes,
    /// KeepContainedAttributes, KeepMergedAttributes and KeepUuid.
    /// </summary>
    public class BooleanFeatureOptions : StepArgument
    {
        public BooleanFeatureOptions(ProcStep step) : base(step, StepArgumentType.BooleanFeaturesOptions, true)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // The argument type passed to the base is BooleanFeaturesOptions, while the enum is
            // BooleanFeatureOptionsValues. These two names differ by one letter.
            return ValidateAllowedEnumValues<BooleanFeatureOptionsValues>(value, "boolean feature option", out errorMessage);
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<BooleanFeatureOptionsValues>();
        }

    }

    /// <summary>
    /// Argument for the related boolean operation. Options are taken from the BooleanOperationValues.
    /// Possible options are: Union, Intersection and Difference.
    /// </summary>
    public class BooleanOperation : StepArgument
    {
        public BooleanOperation(ProcStep step) : base(step, StepArgumentType.BooleanOperation, true)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // The value is checked against BooleanOperationValues, and the same enum feeds
            // completion.
            return ValidateAllowedEnumValues<BooleanOperationValues>(value, "boolean operation", out errorMessage);
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<BooleanOperationValues>();
        }
    }

    /// <summary>
    /// <para>
    /// Argument to specify a bounding box for a selection. This can either be a semi
    /// colon separated list of floating point numbers, or "*". If set to "*" the bounding box
    /// for the entire grid cell will be used.
    /// </para>
    /// <para>
    /// The list of floating point numbers should always have 4 values.
    /// </para>
    /// <para>
    /// Example:
    /// 5.56156802177429199;52.3641014099121094;5.56156837940216064;52.36755
    /// </para>
    /// </summary>
    public class BoundingBox : StepArgument
    {
        /// <summary>
        /// This argument passes false to the base constructor and does not override completion.
        /// </summary>
        public BoundingBox(ProcStep step) : base(step, StepArgumentType.BoundingBox, false)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // "*" means the whole grid cell, so it is accepted without further checks.
            if (value == "*")
            {
                errorMessage = string.Empty;
                return ValidationState.Valid;
            }
            if (value.Contains(";"))
            {
                // ValidateNumberList sets errorMessage, so on failure the Error state is returned
                // with that list message.
                if (ValidateNumberList(value, 4, true, out errorMessage) == ValidationState.Valid)
                {
                    // The order is minX;maxX;minY;maxY, not the min and max of one corner then the
                    // other. For example, 5.1;5.2;52.3;52.4 spans x from 5.1 to 5.2 and y from
                    // 52.3 to 52.4.
                    string[] parts = value.Split(';');
                    double minX = Utils.Converter.ToDouble(parts[0]);
                    double maxX = Utils.Converter.ToDouble(parts[1]);
                    double minY = Utils.Converter.ToDouble(parts[2]);
                    double maxY = Utils.Converter.ToDouble(parts[3]);
                    // Equal minimum and maximum values pass, so a box of zero width or height is
                    // valid.
                    if (minX > maxX)
                    {
                        errorMessage = $"Bounding box maximum X value ({maxX}) should be larger than minimum X value ({minX}).";
                        return ValidationState.Error;
                    }
                    if (minY > maxY)
                    {
                        errorMessage = $"Bounding box maximum Y value ({maxY}) should be larger than minimum Y value ({minY}).";
                        return ValidationState.Error;
                    }
                    errorMessage = string.Empty;
                    return ValidationState.Valid;
                }
                else
                {
                    return ValidationState.Error;
                }
            }
            else
            {
                // A value without any ';' is not rejected. It is treated as a search string and
                // only gives a warning.
                errorMessage = $"Assuming bounding box value {value} is search string";
                return ValidationState.Warning;
            }
        }
    }

    /// <summary>
    /// <para>
    /// Argument for 3D building options in the Exclusion2D report. This can be one of: 
    /// All3D, Width3D, Height3D or CornerElevation. It is important to remember which variables
    /// have been added to the intermediate object, so the database default values for them can be
    /// added if they don't exist.
    /// </para>
    /// </summary>
    public class Building3DOptions : StepArgument
    {
        public Building3DOptions(ProcStep step) : base(step, StepArgumentType.Building3DOptions, true)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // The value is checked against Building3DOptionsValues, and the same enum feeds
            // completion.
            return ValidateAllowedEnumValues<Building3DOptionsValues>(value, "Building 3D option", out errorMessage);
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            return GetCompletionFromEnum<Building3DOptionsValues>();
        }

    }

    /// <summary>
    /// <para>
    /// Argument for the contents of the building modifications. Possible values are: 
    /// NoneBase, NoShell, Patio, AddedFloor, Store or Overhang. If the value contains more
    /// then one split them with a semi colon sign.
    /// </para>
    /// <para>
    /// In the AGN this translates to the following AGN file BldgOptions enum values. NoneBase will only
    /// add the maximum height as an attribute (Height). NoShell translates directly to mecFlatShell, the
    /// rest will return a float value strait from the related model config file.
    /// </para>
    /// <para>
    /// Patio -> mecPatio (betaPatioAlpha)<br/>
    /// AddedFloor -> mecFlatExtraFloor(betaFlatExtraFloorAlpha)<br/>
    /// Store -> mecFlatStore (betaFlatStoreAlpha)<br/>
    /// Overhang -> mecOverhangBldg(betaOverhangBldgAlpha)
    /// </para>
    /// </summary>
    public class BuildingModifications : StepArgument
    {
        public BuildingModifications(ProcStep step) : base(step, StepArgumentType.BuildingModifications, true)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Each ';' separated part is checked on its own, and the first part that is not valid
            // decides the state returned.
            if (value.Contains(";"))
            {
                string[] values = value.Split(';');
                foreach (string val in values)
                {
                    // errorMessage is overwritten for each part, so after the loop it holds the
                    // message from the last part checked.
                    ValidationState vs = ValidateAllowedEnumValues<BuildingModificationsValues>(val, "Building modification option", out errorMessage);

                    if (vs != ValidationState.Valid)
                    {
                        return vs;
                    }
                }
            }
            else
            {
                ValidationState vs = ValidateAllowedEnumValues<BuildingModificationsValues>(value, "Building modification option", out errorMessage);
                if (vs != ValidationState.Valid)
                {
                    return vs;
                }
            }
            // This check is a substring test on the whole value, so it runs after every part has
            // passed enum validation.
            if(value.Contains(BuildingModificationsValues.EXTRA_GABLE_LSHAPE.ToString()))
            {
                if (value.Contains(BuildingModificationsValues.EXTRA_GABLE_RECTANGLE.ToString()))
                {
                    errorMessage = $"Having modifications {BuildingModificationsValues.EXTRA_GABLE_LSHAPE.ToString()} and {BuildingModificationsValues.EXTRA_GABLE_RECTANGLE.ToString()} together is not allowed.";
                    return ValidationState.Error;
                }
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Completion offers single values only. Combined values must be typed with ';' between
            // them.
            return GetCompletionFromEnum<BuildingModificationsValues>();
        }
    }
}
