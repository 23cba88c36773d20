/*
 * Requests conversion of a single texture: the transmitter's ConvertSingleTexture event and the
 * receiver's OnConvertSingleTexture share one signature taking a ConvertSingleTextureParameters
 * object.
 */
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Interfaces.Events
{
    public delegate void ConvertSingleTexture(ConvertSingleTextureParameters convertSingleTextureParameters);

    public interface IReceiveConvertSingleTexture
    {
        public void OnConvertSingleTexture(ConvertSingleTextureParameters parameters);
    }

    public interface ITransmitConvertSingleTexture
    {
        public event ConvertSingleTexture ConvertSingleTexture;
    }
}
