/*
 * Chooses a format reader for a texture file by trying a fixed list of readers in order and
 * returning the first image one of them produces. Each reader validates the file, reads it, and is
 * cleaned up afterwards. A NotSupportedException becomes an error log event, and any other
 * exception is swallowed so the next reader is tried. The instance registers with the event
 * distributor so its messages reach listeners.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Texture.Reader;

public class AllTextureReader : ITextureReader, ITransmitEventLogMessages
{
    private readonly List<ITextureFormatReader> _textureLoaderList;
    public event EventLogMessages? EventLogMessages;

    private void RaiseLogEvent(string message, EventLogLevel level)
    {
        EventLogMessages?.Invoke([
            new EventLogMessage(message, nameof(AllTextureReader), DateTime.Now, level, string.Empty)
        ]);
    }

    public AllTextureReader()
    {
        //Reihenfolge beachten!
        _textureLoaderList = new List<ITextureFormatReader>();
        // Order matters because Read stops at the first reader whose Validate passes and whose
        // Read returns an image, so a file accepted by several readers goes to whichever comes
        // first here.
        var ddsLoader = new DdsLoader();
        _textureLoaderList.Add(ddsLoader);
        var pfimLoader = new PfimLoader();
        _textureLoaderList.Add(pfimLoader);
        var ktx2Loader = new Ktx2Loader();
        _textureLoaderList.Add(ktx2Loader);

        var bmpLoader = new BmpLoader();
        _textureLoaderList.Add(bmpLoader);
        var psdLoader = new PsdLoader();
        _textureLoaderList.Add(psdLoader);

        var genericLoader = new GenericLoader();
        _textureLoaderList.Add(genericLoader);

        var rgbLoader = new RgbLoader();
        _textureLoaderList.Add(rgbLoader);

        var r8Loader = new R8Loader();
        _textureLoaderList.Add(r8Loader);

        EventDistributor.Instance.RegisterComponent(this);
    }

    ~AllTextureReader()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    public ITextureImage? Read(string filename)
    {
        foreach (var reader in _textureLoaderList)
        {
            try
            {
                if (reader.Validate(filename))
                {
                    var tex = reader.Read(filename);
                    // A null result does not end the search; the loop moves on to the next reader.
                    if (tex != null)
                    {
                        tex.Path = filename;
                        return tex;
                    }
                }
            }
            catch (NotSupportedException ex)
            {
                RaiseLogEvent(ex.Message + " (" + filename + ")", EventLogLevel.Error);
            }
            catch { }
            finally
            {
                // Runs after every attempt, including the successful return, so each reader's
                // stream is closed even when Validate or Read threw.
                reader.CleanUp();
            }
        }

        return null;
    }
}
