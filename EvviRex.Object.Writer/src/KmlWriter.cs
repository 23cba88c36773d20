/*
 * Exports a scenery as KML. Each object model with at least one placement is written as a COLLADA
 * file in a model folder beside the KML file, with its textures in an images folder, and each
 * placement becomes a Placemark that links to that file. WriteFormat creates the folders,
 * overrides the shared ObjectWriterSettings.Default texture options for the DAE exports, and
 * restores them after closing the document. WriteColladaModel writes each DAE with the
 * AssimpWriter, and PostProcessTriangles then edits the saved XML.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using System.Xml.Linq;

namespace EvviRex.Object.Writer;

public class KmlWriter : SceneryWriter
{
    /// <summary>
    /// One AssimpWriter instance performs every DAE export of a run, two per model.
    /// </summary>
    private readonly AssimpWriter _assimpWriter = new AssimpWriter();
    private StreamWriter _kmlWriter;
    private string _modelFolder;
    /// <summary>
    /// Set by CheckFolders and handed to the texture export through WriteTextureFolder.
    /// </summary>
    private string _imagesFolder;

    public KmlWriter() : base(new[] { "kml" }, new[] { "Keyhole Markup Language" }, [ShortFormat.KML], new MultipleRepresentationSupport[1])
    {
    }

    protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
    {
        // Check if the needed sub-folders are present
        CheckFolders(filename);
        // The three shared settings are saved here and put back after the file is closed.
        // CheckFolders has to run first because the texture folder assigned below comes from it.
        var oldWriteTextures = ObjectWriterSettings.Default.WriteTextures;
        var oldWriteTextureFolder = ObjectWriterSettings.Default.WriteTextureFolder;
        var oldTextureFormat = ObjectWriterSettings.Default.WriteTextureFormat;
        ObjectWriterSettings.Default.WriteTextures = true;
        ObjectWriterSettings.Default.WriteTextureFolder = _imagesFolder;
        ObjectWriterSettings.Default.WriteTextureFormat = TextureFormatWrite.PNG;
        _kmlWriter = new StreamWriter(filename);
        _kmlWriter.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        _kmlWriter.WriteLine("<kml xmlns=\"http://www.opengis.net/kml/2.2\">");
        _kmlWriter.WriteLine("<Document>");
        // Write the scenery object list
        foreach (var objModel in scenery.ObjectModelList)
        {
            var placementList = scenery.GetPlacementList(objModel.Guid);
            // A model without placements gets neither a DAE file nor a placemark.
            if (placementList.Count == 0)
            {
                RaiseLogEvent($"Skipping object {objModel.Name} because it has no placement information", EventLogLevel.Warning, "");
                continue;
            }

            // The DAE is written once per model and shared by all of its placemarks.
            WriteColladaModel(objModel);
            foreach (var placement in placementList)
            {
                AddModel(placement, objModel.Name);
            }
        }

        _kmlWriter.WriteLine("</Document>");
        _kmlWriter.WriteLine("</kml>");
        _kmlWriter.Close();
        ObjectWriterSettings.Default.WriteTextures = oldWriteTextures;
        ObjectWriterSettings.Default.WriteTextureFolder = oldWriteTextureFolder;
        ObjectWriterSettings.Default.WriteTextureFormat = oldTextureFormat;
    }

    #region DAE writing methods

    private void CheckFolders(string filename)
    {
        // Create the model folder
        _modelFolder = Path.Combine(Path.GetDirectoryName(filename), "model");
        if (!Directory.Exists(_modelFolder))
        {
            Directory.CreateDirectory(_modelFolder);
        }

        // Create the images folder
        _imagesFolder = Path.Combine(Path.GetDirectoryName(filename), "images");
        if (!Directory.Exists(_imagesFolder))
        {
            Directory.CreateDirectory(_imagesFolder);
        }
    }

    private void AddModel(ObjectPlacement placement, string objectName)
    {
        // The href is relative to the KML file and names the DAE by model name alone, so models
        // with the same Name share one path.
        var daeLocation = Path.Combine("model", $"{objectName}.dae");
        _kmlWriter.WriteLine($"  <Placemark>");
        _kmlWriter.WriteLine($"    <Model>");
        _kmlWriter.WriteLine($"      <Link>");
        _kmlWriter.WriteLine($"        <href>{daeLocation}</href>");
        _kmlWriter.WriteLine($"      </Link>");
        // When the altitude is above ground level, relativeToGround is stated; otherwise no
        // altitudeMode is written and the KML default applies.
        if (placement.AltIsAgl)
        {
            _kmlWriter.WriteLine($"      <altitudeMode>relativeToGround</altitudeMode>");
        }

        _kmlWriter.WriteLine($"      <Location>");
        // Numbers are formatted with the invariant culture so they parse as KML numbers.
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <longitude>{placement.Longitude}</longitude>"));
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <latitude>{placement.Latitude}</latitude>"));
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <altitude>{placement.Altitude}</altitude>"));
        _kmlWriter.WriteLine($"      </Location>");
        _kmlWriter.WriteLine($"      <Orientation>");
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <heading>{placement.Heading}</heading>"));
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <tilt>{placement.Pitch}</tilt>"));
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <roll>{placement.Roll}</roll>"));
        _kmlWriter.WriteLine($"      </Orientation>");
        _kmlWriter.WriteLine($"      <Scale>");
        // A single scale value is written for all three axes.
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <x>{placement.Scale}</x>"));
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <y>{placement.Scale}</y>"));
        _kmlWriter.WriteLine(FormattableString.Invariant($"        <z>{placement.Scale}</z>"));
        _kmlWriter.WriteLine($"      </Scale>");
        _kmlWriter.WriteLine($"    </Model>");
        _kmlWriter.WriteLine($"  </Placemark>");
    }

    /// <summary>
    /// Writes the DAE twice. The first pass runs with WriteTextures on, so textures go to the
    /// images folder as PNG; the second overwrites the same file after each material's texture
    /// references have been swapped for relative paths.
    /// </summary>
    private void WriteColladaModel(ObjectModel objectModel)
    {
        // Write the collada model with textures
        var daeFile = Path.Combine(_modelFolder, $"{objectModel.Name}.dae");
        _assimpWriter.Write(daeFile, objectModel, ShortFormat.DAE);
        // Update the material list to point to the correct location
        foreach (var texture in objectModel.TextureList)
        {
            // For a texture foo.jpg the new reference is ..\images\foo.png, which leads from the
            // model folder to the images folder with the PNG format set in WriteFormat.
            var relLocation = Path.Combine(@"..\images", $"{Path.GetFileNameWithoutExtension(texture)}.png");
            foreach (var material in objectModel.MaterialList)
            {
                material.ReplaceTexture(texture, relLocation);
            }
        }

        // Write the collada model without textures
        ObjectWriterSettings.Default.WriteTextures = false;
        _assimpWriter.Write(daeFile, objectModel, ShortFormat.DAE);
        // Restore the initial state
        ObjectWriterSettings.Default.WriteTextures = true;
        // The saved DAE is reloaded and rewritten with its polylist elements turned into
        // triangles.
        PostProcessTriangles(daeFile);
    }

    private static void PostProcessTriangles(string filename)
    {
        var doc   = XDocument.Load(filename);
        XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";

        foreach (var polylist in doc.Descendants(ns + "polylist"))
        {
            ConvertPolylistToTriangles(polylist, ns);
        }

        doc.Save(filename);
    }

    /// <summary>
    /// Removes the vcount child and renames the element; the p index list stays as it is, so the
    /// result reads as triangles when every vcount entry is 3.
    /// </summary>
    private static void ConvertPolylistToTriangles(XElement polylist, XNamespace ns)
    {
        // Remove <vcount> entirely
        polylist.Element(ns + "vcount").Remove();

        // Rename <polylist> to <triangles>
        polylist.Name                  = ns + "triangles";
    }

    #endregion
}
