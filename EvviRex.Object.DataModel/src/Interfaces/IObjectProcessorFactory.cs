/*
 * Pairs an enum of five processor kinds, with fixed numeric values, with a factory that returns an
 * IObjectProcessor for a kind.
 */
namespace EvviRex.Object.DataModel.Interfaces;

public enum ObjectProcessorType
{
    SetAlphaTextures = 0,
    SetFinalAlpha = 1,
    TextureConverter = 2,
    EmissiveTextureWhiteColor = 3,
    VerticalFlipDdsTextureMapping = 4
}

public interface IObjectProcessorFactory
{
    IObjectProcessor CreateObjectProcessor(ObjectProcessorType processType);
}
