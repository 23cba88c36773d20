/*
 * Defines two emissive mode enums: a two-value set for PBR, and an eight-value set that pairs each
 * mode with a user-controlled variant.
 */
namespace EvviRex.Object.DataModel;

public enum EmissiveModePbr
{
    Additive,
    AdditiveNightOnly
}

public enum EmissiveMode
{
    Additive,
    AdditiveUserControlled,
    AdditiveNightOnly,
    AdditiveNightOnlyUserControlled,
    Blend,
    BlendUserControlled,
    MultiplyBlend,
    MultiplyBlendUserControlled
}
