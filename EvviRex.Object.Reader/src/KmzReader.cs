/*
 * Reads a KMZ archive by extracting it into a temporary folder and passing each .kml file at the
 * top level of that folder to the KML reader, merging their results. An archive that fails to
 * extract is logged as an error and yields an empty Scenery.
 */
using EvviRex.Utils;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader;

class KmzReader(ObjectReader kmlReader) : ObjectReader(false, ["kmz"], ["Keyhole Markup Language Zipped"],
    [Interfaces.Interfaces.ShortFormat.KMZ], [], false, TextureLayoutStyle.NotSpecified)
{
    private readonly ObjectReader _kmlReader = kmlReader;
    private Scenery? _scenery;
    public override bool CanRead(string filename) { return Path.GetExtension(filename.ToLower()) == ".kmz"; }

    internal override void CleanUp() { _kmlReader.CleanUp(); _scenery = null; }
    internal override Scenery ReadFormat(string filename, List<string>? liveries = null) 
    { 
        _scenery = [];
        string tempFolder = TempFolder.TempFolderPath(""); TempFolder.EnsureExists();
        try { ZipFile.ExtractToDirectory(filename, tempFolder); } catch { RaiseLogEvent("File can't be uncompressed and is probably corrupted", Interfaces.Events.EventLogLevel.Error); return _scenery; }
        // GetFiles without a search option lists only the top folder, so KML files in subfolders
        // are not read.
        foreach (string file in Directory.GetFiles(tempFolder, "*.kml")) { Scenery scenery = _kmlReader.Read(file); _scenery.InsertScenery(scenery); }
        return _scenery;
    }
}
