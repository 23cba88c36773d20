/*
 * Carries a texture conversion request, packed in one ConvertTexturesParameters object, from the
 * ConvertTextures event to receivers' OnConvertTextures.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void ConvertTextures(ConvertTexturesParameters convertTexturesParameters);

    public interface IReceiveConvertTextures
    {
        public void OnConvertTextures(ConvertTexturesParameters parameters);
    }

    public interface ITransmitConvertTextures
    {
        public event ConvertTextures ConvertTextures;
    }
}
