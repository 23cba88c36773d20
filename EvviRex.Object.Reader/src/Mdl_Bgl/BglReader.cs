/*
 * Reads BGL scenery files by handing each file to one of two injected readers, BglXReader first
 * and Bgl9Reader second, and forwards cleanup to both.
 */
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Object.Reader.Mdl_Bgl;

public class BglReader : ObjectReader
{
    private readonly BglXReader readerX;
    private readonly Bgl9Reader reader9;

    internal BglReader(BglXReader bglXReader, Bgl9Reader bgl9Reader) : base(false, ["bgl"],
        ["FS BGL object"], [ShortFormat.BGL], [], true, default, false, false)
    {
        readerX = bglXReader;
        reader9 = bgl9Reader;
    }

    public override bool CanRead(string filename)
    {
        // Lowercasing the whole name makes ".BGL" match too; only the extension is checked here.
        return Path.GetExtension(filename.ToLower()) == ".bgl";
    }

    internal override void CleanUp()
    {
        reader9.CleanUp();
        readerX.CleanUp();
    }

    internal override DataModel.Scenery ReadFormat(string filename, List<string> liveries = null)
    {
        var scenery = new DataModel.Scenery();
        // A file that both readers accept goes to readerX, since it is asked first.
        if (readerX.CanRead(filename))
        {
            scenery = readerX.Read(filename);
        }
        else if (reader9.CanRead(filename))
        {
            scenery = reader9.Read(filename);
        }
        else
        {
            // An unsupported file is logged as an error, and the method still returns an empty
            // Scenery, not null.
            RaiseLogEvent(
                $"The file {Path.GetFileName(filename)} is of a non-supported BGL format", EvviRex.Interfaces.Events.EventLogLevel.Error);
        }

        return scenery;
    }
}
