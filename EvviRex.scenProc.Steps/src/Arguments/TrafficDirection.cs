namespace EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Class that describes the traffic direction.
/// </summary>
public class TrafficDirection : StepArgument
{
    /// <summary>
    /// This constructor makes sure to make the base
    /// class aware.
    /// </summary>
    /// <param name="step">The <see cref="ProcStep"/> object this instance is bound to.</param>
    public TrafficDirection(ProcStep step) : base(step,
                                       StepArgumentType.TrafficDirection, false)
    {

    }

    /// <inheritdoc />
    public override ValidationState Validate(string value, out string errorMessage)
    {
        // All values are accepted without checking the direction.
        errorMessage = string.Empty;
        return ValidationState.Valid;
    }
}
