/*
 * Describes a vegetation class argument whose value is never rejected, since Validate accepts
 * anything. A fixed table of seven entries keyed "0" to "6" drives code completion and tooltips.
 * The table is built once in the constructor and does not change afterwards.
 */
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.Snippets;
using DigitalRune.Windows.TextEditor.GUI;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Class representing a vegetation class.
/// </summary>
public class VegetationClass : StepArgument
{
    /// <summary>
    /// Keys are the digit strings a user types, and values are the names returned as tooltips.
    /// </summary>
    Dictionary<string, string> vegetationDictionary;

    /// <summary>
    /// Initializes a new instance of the <see cref="VegetationClass" /> class.
    /// </summary>
    /// <param name="step">The <see cref="ProcStep"/> object this instance is bound to.</param>
    public VegetationClass(ProcStep step) : base(step,
                               StepArgumentType.VegetationClass, true)
    {
        FillDictionary();
    }

    /// <inheritdoc />
    public override ValidationState Validate(string value, out string errorMessage)
    {
        errorMessage = string.Empty;
        return ValidationState.Valid;
    }

    private void FillDictionary()
    {
        vegetationDictionary = [];
        // Keys must stay unique, because Dictionary.Add throws on a duplicate.
        vegetationDictionary.Add("0", "None");
        vegetationDictionary.Add("1", "Deciduous");
        vegetationDictionary.Add("2", "Coniferous1");
        vegetationDictionary.Add("3", "Coniferous2");
        vegetationDictionary.Add("4", "Shrub wet");
        vegetationDictionary.Add("5", "Shrub dry");
        vegetationDictionary.Add("6", "Palm trees");
    }

    /// <inheritdoc />
    public override ICompletionData[] GenerateCompletionData(string fileName,
                                                     TextArea textArea,
                                                     char charTyped)
    {
        var d = new List<ICompletionData>();
        foreach (var entry in vegetationDictionary)
        {
            d.Add(new SnippetCompletionData(new Snippet(entry.Value, entry.Key), 0));
        }

        return [.. d];
    }

    /// <inheritdoc />
    public override string GetTooltipText(string argumentValue)
    {
        // For example, "4" gives "Shrub wet", while "7" or " 4" gives an empty string.
        if (vegetationDictionary.ContainsKey(argumentValue))
        {
            return vegetationDictionary[argumentValue];
        }
        else
        {
            return string.Empty;
        }
    }
}
