/*
 * Provides validation and text-editor completion for several step argument types. The
 * add-attribute options argument hands both jobs to base-class helpers that work from the
 * AddAttributeOptionValues enum. Each AF2 argument instead reads one section of AF2_config.ini
 * from the application base directory, once, in its constructor. It keeps those strings in a
 * private list and offers them as completion entries, while its Validate accepts any value. The
 * five AF2 classes differ only in section name, argument type and, for the XREF argument, a false
 * third constructor flag.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.GUI;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps.Arguments
{
    /// <summary>
    /// Argument for the options to adding an attribute when it is used in a sub
    /// processing step.  Options come from AddAttributeOptionValues. Possible options are
    /// Create, CreateEmpty and Reference. Multiple options can
    /// be combined with a ';' in between them.
    /// </summary>
    public class AddAttributeOptions : StepArgument
    {
        public AddAttributeOptions(ProcStep step) : base(step, StepArgumentType.AddAttributeOptions, true)
        {
        }

        public override ValidationState Validate(string value, out string errorMessage)
        {
            // errorMessage is filled by the base helper, and the label tells it which kind of
            // option is being checked.
            return ValidateAllowedEnumValues<AddAttributeOptionValues>(value, "add attribute option", out errorMessage);
        }
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
        {
            // Completion entries come from the enum, so a new enum member is offered here without
            // further changes.
            return GetCompletionFromEnum<AddAttributeOptionValues>();
        }
    }

    /// <summary>
    /// Argument for a specific building roof type.
    /// </summary>
    public class AF2BuildingRoof : StepArgument
    {
        /// <summary>
        /// Set only by FillValues from the constructor, so an existing instance does not see later
        /// edits to the ini file.
        /// </summary>
        private List<string> values;
        public AF2BuildingRoof(ProcStep step) : base(step, StepArgumentType.AF2BuildingRoof, true)
        {
            // Loading here means GenerateCompletionData only walks the list and never touches the
            // file while the user types.
            FillValues();
        }
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Currently unchecked.
            errorMessage = string.Empty;
            // Any value passes, including ones not in the ini section, so the completion list
            // suggests values rather than restricting them.
            return ValidationState.Valid;
        }
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)

        {
            // Each section entry becomes one completion item, in the order the reader returned
            // them; a section with three entries yields an array of three items.
            var result = new List<ICompletionData>();
            foreach (string val in values)
            {
                // The entry string is passed twice, as the text and as its description, with image
                // index 0.
                result.Add(new DefaultCompletionData(val, val, 0));
            }
            return result.ToArray();
        }

        private void FillValues()
        {
            // BaseDirectory is the application's folder, so the file is found there whatever the
            // current working directory is.
            string folder = System.AppDomain.CurrentDomain.BaseDirectory;
            string file = System.IO.Path.Combine(folder, "AF2_config.ini");
            // Only the BUILDING_ROOF section is read; the other AF2 classes repeat this code with
            // their own section names.
            values = Utils.IniReader.ReadSectionValues(file, "BUILDING_ROOF");
        }


    }

    /// <summary>
    /// Argument for a specific building usage type.
    /// </summary>
    public class AF2BuildingUsage : StepArgument
    {
        private List<string> values;
        public AF2BuildingUsage(ProcStep step) : base(step, StepArgumentType.AF2BuildingUsage, true)
        {
            FillValues();
        }
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Currently unchecked.
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        private void FillValues()
        {
            string folder = System.AppDomain.CurrentDomain.BaseDirectory;
            string file = System.IO.Path.Combine(folder, "AF2_config.ini");
            // Same loading as the roof argument, but from the BUILDING_USAGE section.
            values = Utils.IniReader.ReadSectionValues(file, "BUILDING_USAGE");
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)

        {
            var result = new List<ICompletionData>();
            foreach (string val in values)
            {
                result.Add(new DefaultCompletionData(val, val, 0));
            }
            return result.ToArray();
        }


    }

    /// <summary>
    /// Argument for a specific plant group.
    /// </summary>
    public class AF2PlantGroup : StepArgument
    {
        private List<string> values;
        public AF2PlantGroup(ProcStep step) : base(step, StepArgumentType.AF2PlantGroup, true)
        {
            FillValues();
        }
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Currently unchecked.
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        private void FillValues()
        {
            string folder = System.AppDomain.CurrentDomain.BaseDirectory;
            string file = System.IO.Path.Combine(folder, "AF2_config.ini");
            // Same loading pattern, from the PLANT_GROUP section.
            values = Utils.IniReader.ReadSectionValues(file, "PLANT_GROUP");
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)

        {
            var result = new List<ICompletionData>();
            foreach (string val in values)
            {
                result.Add(new DefaultCompletionData(val, val, 0));
            }
            return result.ToArray();
        }


    }

    /// <summary>
    /// Argument for a specific plant species.
    /// </summary>
    public class AF2PlantSpecies : StepArgument
    {
        private List<string> values;
        public AF2PlantSpecies(ProcStep step) : base(step, StepArgumentType.AF2PlantSpecies, true)
        {
            FillValues();
        }
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Currently unchecked.
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }

        private void FillValues()
        {
            string folder = System.AppDomain.CurrentDomain.BaseDirectory;
            string file = System.IO.Path.Combine(folder, "AF2_config.ini");
            // Same loading pattern, from the PLANT_SPECIES section.
            values = Utils.IniReader.ReadSectionValues(file, "PLANT_SPECIES");
        }

        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)

        {
            var result = new List<ICompletionData>();
            foreach (string val in values)
            {
                result.Add(new DefaultCompletionData(val, val, 0));
            }
            return result.ToArray();
        }


    }

    /// <summary>
    /// Argument for a specific XREF type.
    /// </summary>
    public class AF2XRefName : StepArgument
    {
        private List<string> values;
        /// <summary>
        /// Unlike the other AF2 arguments, this one passes false as the third base constructor
        /// value.
        /// </summary>
        public AF2XRefName(ProcStep step) : base(step, StepArgumentType.AF2XRefName, false)
        {
            FillValues();
        }
        public override ValidationState Validate(string value, out string errorMessage)
        {
            // Currently unchecked.
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
        private void FillValues()
        {
            string folder = System.AppDomain.CurrentDomain.BaseDirectory;
            string file = System.IO.Path.Combine(folder, "AF2_config.ini");
            // Same loading pattern, from the XREF_OBJECTS section.
            values = Utils.IniReader.ReadSectionValues(file, "XREF_OBJECTS");
        }
        public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)

        {
            var result = new List<ICompletionData>();
            foreach (string val in values)
            {
                result.Add(new DefaultCompletionData(val, val, 0));
            }
            return result.ToArray();
        }

    }

}
