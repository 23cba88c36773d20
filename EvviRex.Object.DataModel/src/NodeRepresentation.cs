/*
 * Names external, internal and shadow node representations, valued 0 to 2.
 */
namespace EvviRex.Object.DataModel;

public enum NodeRepresentation
{
    External,
    Internal,
    Shadow
}
