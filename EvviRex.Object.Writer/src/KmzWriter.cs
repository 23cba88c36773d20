/*
 * Packs a scenery into a KMZ archive by running KmlWriter into a temporary folder as doc.kml,
 * together with its model and images subfolders. It then zips that folder into the target file and
 * removes the folder.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System.IO.Compression;

namespace EvviRex.Object.Writer;

public class KmzWriter : SceneryWriter
{
    public KmzWriter() : base(new[] { "kmz" }, new[] { "Keyhole Markup Language Zipped" }, [ShortFormat.KMZ], new MultipleRepresentationSupport[1])
    {
    }

    protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
    {
        var tempFolder = TempFolder.TempFolderPath("KMZ");
        TempFolder.EnsureExists("KMZ", true);
        var kmlWriter = new KmlWriter();
        var kmlPath = Path.Combine(tempFolder, "doc.kml");
        kmlWriter.Write(kmlPath, scenery, ShortFormat.KML);
        // ZipFile.CreateFromDirectory fails if the target exists, so an old file is deleted first.
        if (File.Exists(filename))
            File.Delete(filename);
        
        ZipFile.CreateFromDirectory(tempFolder, filename);
        TempFolder.Remove("KMZ");
    }
}
