/*
 * Reads a 3MF file, which is a zip archive, and turns each .model XML part in its 3D folder into
 * one ObjectModel added to a Scenery. For each model, ParseModel resets the shared dictionaries
 * and sets a unit scale on the root node. It then fills the dictionaries from the resources node
 * in a fixed order: textures, color groups, texture groups and then objects. Meshes and components
 * are stored by object id, and the build items finally attach the stored parts under the root
 * node. The order matters because texture groups look up textures and components look up objects
 * that must already be stored.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using System.IO.Compression;

namespace EvviRex.Object.Reader;

internal class M3MfReader : ObjectReader
{
    #region Private_Variables

    /// <summary>
    /// Pairs a material with a flag that tells AddMesh whether to pass the mesh's per-vertex color
    /// array to the part's geometry.
    /// </summary>
    private struct MaterialInfo
    {
        public Material material;
        public bool hasVertexColors;
    }

    private Scenery _scenery;
    private ObjectModel _obj;
    /// <summary>
    /// Maps an object id to the parts built from its mesh, or to the parts gathered from the
    /// objects its components reference.
    /// </summary>
    private Dictionary<int, List<ModelPart>> _partDict;
    /// <summary>
    /// Maps a texture group id to its coordinates, stored flat as u,v pairs in child order.
    /// </summary>
    private Dictionary<int, float[]> _texCoordDict;
    /// <summary>
    /// Maps a color group id to its colors, stored flat as RGBA quads in child order.
    /// </summary>
    private Dictionary<int, float[]> _vertexColorDict;
    /// <summary>
    /// Maps a property group id, which is what a triangle's pid names, to its material; key 0 holds
    /// the default material used by triangles without a valid pid.
    /// </summary>
    private Dictionary<int, MaterialInfo> _materialDict;
    private Dictionary<int, string> _textureDict;

    #endregion Private_Variables

    #region Public_constructor

    internal M3MfReader() : base(false, ["3mf"], ["3D Manufacturing Format"], [ShortFormat.M3MF], [], false, TextureLayoutStyle.NotSpecified,
        false, false)
    {
    }

    #endregion Public_constructor

    #region Public_Methods

    /// <summary>
    /// Compares the lower-cased extension, so "Part.3MF" is accepted as well.
    /// </summary>
    public override bool CanRead(string filename)
    {
        if (Path.GetExtension(filename.ToLower()) == ".3mf")
        {
            return true;
        }

        return false;
    }

    #endregion Public_Methods

    #region Internal_Methods

    internal override void CleanUp()
    {
        _scenery = null;
        _obj = null;
        _partDict = null;
        _materialDict = null;
        _texCoordDict = null;
        _vertexColorDict = null;
    }

    /// <summary>
    /// Extracts the archive into the temp folder and parses every .model file in its 3D subfolder
    /// into the same scenery.
    /// </summary>
    internal override Scenery ReadFormat(string filename, List<string> liveries = null)
    {
        _scenery = new Scenery();
        var tempModelFolder = "3D";
        var tempFolder = TempFolder.TempFolderPath("");
        TempFolder.EnsureExists("", false);
        try
        {
            ZipFile.ExtractToDirectory(filename, tempFolder);
        }
        catch
        {
            RaiseLogEvent($"File can't be uncompressed and is probably corrupted", EventLogLevel.Error);
            return _scenery;
        }

        var modelFiles = Directory.GetFiles(Path.Combine(tempFolder, tempModelFolder));
        foreach (string modelFile in modelFiles)
        {
            if (string.Equals(Path.GetExtension(modelFile), ".model", StringComparison.OrdinalIgnoreCase))
            {
                ParseModel(modelFile);
            }
        }

        return _scenery;
    }

    #endregion Internal_Methods

    #region Private_Methods

    private static MaterialInfo GetMaterialInfo(Material mat, bool vertexColors)
    {
        return new MaterialInfo { material = mat, hasVertexColors = vertexColors };
    }

    /// <summary>
    /// All dictionaries and _obj are created fresh here, so ids from one model file never resolve
    /// against another.
    /// </summary>
    private void ParseModel(string modelFile)
    {
        RaiseLogEvent("Start reading model " + modelFile, EventLogLevel.Information);
        var xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.Load(modelFile);

        // load new Namespacemanager
        var nsmgr = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);

        // add some namespaces
        nsmgr.AddNamespace("a", "http://schemas.microsoft.com/3dmanufacturing/core/2015/02");
        nsmgr.AddNamespace("m", "http://schemas.microsoft.com/3dmanufacturing/material/2015/02");

        var xRoot = xmlDoc.DocumentElement;
        _partDict = [];
        _texCoordDict = [];
        _materialDict = [];
        // Reserved as the fallback material; a color or texture group that also uses id 0 would
        // make Dictionary.Add throw.
        _materialDict.Add(0, GetMaterialInfo(new Material(), false));
        _textureDict = [];
        _vertexColorDict = [];
        _obj = new ObjectModel(ObjectReaderSettings.Default.UpAxisDefaultZ, -999);
        // Runs before any parts are attached, so the unit scale is the root node's transform and
        // applies to every build item.
        ParseScale(xRoot);
        // Within one resources node all textures are read before texture groups, so a texture
        // group may name a texture that appears later in the XML.
        foreach (System.Xml.XmlNode resourceNode in xRoot.SelectNodes("a:resources", nsmgr))
        {
            foreach (System.Xml.XmlNode textureNode in resourceNode.SelectNodes("m:texture2d", nsmgr))
            {
                ParseTexture(textureNode);
            }

            foreach (System.Xml.XmlNode colorGroupNode in resourceNode.SelectNodes("m:colorgroup", nsmgr))
            {
                ParseColorGroup(colorGroupNode);
            }

            foreach (System.Xml.XmlNode textureGroupNode in resourceNode.SelectNodes("m:texture2dgroup", nsmgr))
            {
                ParseTextureGroup(textureGroupNode);
            }

            // Objects are read in document order, so a component only finds objects stored before
            // it.
            foreach (System.Xml.XmlNode objectNode in resourceNode.SelectNodes("a:object", nsmgr))
            {
                AddObject(objectNode, nsmgr);
            }
        }

        // Only objects named by build items end up in the model; objects that are only stored are
        // not drawn by themselves.
        foreach (System.Xml.XmlNode buildNode in xRoot.SelectNodes("a:build", nsmgr))
        {
            foreach (System.Xml.XmlNode itemNode in buildNode.SelectNodes("a:item", nsmgr))
            {
                var id = Convert.ToInt32(itemNode.Attributes.GetNamedItem("objectid").Value);
                AddPart(id);
            }
        }

        // A model whose build adds no parts is left out of the scenery.
        if (_obj.ModelPartList.Count > 0)
        {
            _scenery.AddItem(_obj);
        }
    }

    /// <summary>
    /// A missing id is logged and skipped instead of throwing, so one bad build item does not stop
    /// the rest.
    /// </summary>
    private void AddPart(int id)
    {
        if (_partDict.TryGetValue(id, out var part))
        {
            _obj.RootNode.AddChild((IReadOnlyCollection<SceneGraphNode>)part);
        }
        else
        {
            RaiseLogEvent($"Object with id {id} not found", EventLogLevel.Warning);
        }
    }

    /// <summary>
    /// The unit defaults to millimeter when the model node has no unit attribute.
    /// </summary>
    private void ParseScale(System.Xml.XmlNode modelNode)
    {
        var unit = modelNode.Attributes.GetNamedItem("unit")?.Value ?? "millimeter";
        var scale = GetScale(unit);
        var transform = new Transformation();
        transform.SetScale(scale);
        _obj.RootNode.TransformItems.Add(transform);
    }

    /// <summary>
    /// Returns the factor that converts the given unit to meters, for example an inch gives 0.0254
    /// and a foot 0.3048.
    /// </summary>
    private double GetScale(string unit)
    {
        return unit switch
        {
            "micron" => 1.0E-6,
            "millimeter" => 1.0E-3,
            "centimeter" => 1.0E-2,
            "inch" => 2.54E-2,
            "foot" => 3048E-4,
            "meter" => 1d,
            _ => GetUnknownUnitScale(unit)
        };
    }

    /// <summary>
    /// Logs the unknown unit and falls back to a factor of 1, which leaves the coordinates
    /// unscaled.
    /// </summary>
    private double GetUnknownUnitScale(string unit)
    {
        RaiseLogEvent("Unknown unit " + unit, EventLogLevel.Warning);
        return 1d;
    }

    private void ParseTexture(System.Xml.XmlNode textureNode)
    {
        var id = Convert.ToInt32(textureNode.Attributes.GetNamedItem("id").Value);
        var path = textureNode.Attributes.GetNamedItem("path").Value;
        // The leading slash is removed so the stored path is relative.
        _textureDict.Add(id, Path.Combine(path.TrimStart('/')));
    }

    /// <summary>
    /// Each child's color is parsed as "#RRGGBB" with an optional "AA" pair; "#FF8000" gives r=1,
    /// g=128/255≈0.502, b=0 and alpha 1 because no alpha digits follow.
    /// </summary>
    private void ParseColorGroup(System.Xml.XmlNode colorGroupNode)
    {
        var id = Convert.ToInt32(colorGroupNode.Attributes.GetNamedItem("id").Value);
        var len = colorGroupNode.ChildNodes.Count;
        var color = new float[4 * len];
        var i = 0;
        foreach (System.Xml.XmlNode node in colorGroupNode.ChildNodes)
        {
            var hex = node.Attributes.GetNamedItem("color").Value;
            var r = Convert.ToInt32(hex.Substring(1, 2), 16) / 255.0f;
            var g = Convert.ToInt32(hex.Substring(3, 2), 16) / 255.0f;
            var b = Convert.ToInt32(hex.Substring(5, 2), 16) / 255.0f;
            var a = 1.0f;
            if (hex.Length > 7)
            {
                a = Convert.ToInt32(hex.Substring(7, 2), 16) / 255.0f;
            }

            color[4 * i] = r;
            color[4 * i + 1] = g;
            color[4 * i + 2] = b;
            color[4 * i + 3] = a;
            i++;
        }

        // The material itself is default; the colors are carried by the per-vertex array instead.
        _materialDict.Add(id, GetMaterialInfo(new Material(), true));
        _vertexColorDict.Add(id, color);
    }

    /// <summary>
    /// Stores the group's u,v pairs and creates a material whose diffuse texture is the referenced
    /// texture path; a child with u=0.25 and v=0.75 at index i fills t[2i] and t[2i+1].
    /// </summary>
    private void ParseTextureGroup(System.Xml.XmlNode textureGroupNode)
    {
        var id = Convert.ToInt32(textureGroupNode.Attributes.GetNamedItem("id").Value);
        var texId = Convert.ToInt32(textureGroupNode.Attributes.GetNamedItem("texid").Value);
        var len = textureGroupNode.ChildNodes.Count;
        var t = new float[2 * len];
        var i = 0;
        foreach (System.Xml.XmlNode node in textureGroupNode.ChildNodes)
        {
            t[2 * i] = Convert.ToSingle(node.Attributes.GetNamedItem("u").Value, System.Globalization.CultureInfo.InvariantCulture);
            t[2 * i + 1] = Convert.ToSingle(node.Attributes.GetNamedItem("v").Value, System.Globalization.CultureInfo.InvariantCulture);
            i++;
        }

        _texCoordDict.Add(id, t);
        // A texid that was never read as a texture makes this indexer throw.
        var mat = new Material { DiffuseTexture = _textureDict[texId], };
        _materialDict.Add(id, GetMaterialInfo(mat, false));
    }

    /// <summary>
    /// Copies the index triples of every triangle whose entry in matList equals mat; for matList
    /// [0,5,0] and mat 0 the result holds triangles 0 and 2, six indices in all.
    /// </summary>
    private static uint[] GetMaterialIndices(uint[] indices, int[] matList, int mat)
    {
        var ret = new uint[3 * matList.Count(p => p == mat)];
        var j = 0;
        for (var i = 0; i < matList.Length; i++)
        {
            if (matList[i] == mat)
            {
                ret[3 * j] = indices[3 * i];
                ret[3 * j + 1] = indices[3 * i + 1];
                ret[3 * j + 2] = indices[3 * i + 2];
                j++;
            }
        }

        return ret;
    }

    /// <summary>
    /// An object's mesh and components are both stored under its id.
    /// </summary>
    private void AddObject(System.Xml.XmlNode objectNode, System.Xml.XmlNamespaceManager nsmgr)
    {
        var id = Convert.ToInt32(objectNode.Attributes.GetNamedItem("id").Value);
        foreach (System.Xml.XmlNode meshNode in objectNode.SelectNodes("a:mesh", nsmgr))
        {
            AddMesh(meshNode, nsmgr, id);
        }

        foreach (System.Xml.XmlNode componentNode in objectNode.SelectNodes("a:components", nsmgr))
        {
            AddComponent(componentNode, nsmgr, id);
        }
    }

    /// <summary>
    /// Gathers the part lists of the referenced objects into one list stored under this object's
    /// id; the same ModelPart instances end up in both lists.
    /// </summary>
    private void AddComponent(System.Xml.XmlNode componentsNode, System.Xml.XmlNamespaceManager nsmgr, int id)
    {
        var parts = new List<ModelPart>();
        foreach (System.Xml.XmlNode componentNode in componentsNode.SelectNodes("a:component", nsmgr))
        {
            var refId = Convert.ToInt32(componentNode.Attributes.GetNamedItem("objectid").Value);
            if (_partDict.TryGetValue(refId, out var part))
            {
                parts.AddRange(part);
            }
            else
            {
                RaiseLogEvent($"Object with id {refId} not found", EventLogLevel.Warning);
            }
        }

        _partDict.Add(id, parts);
    }

    /// <summary>
    /// Builds one part per distinct material used by the mesh's triangles; all parts share the
    /// vertex, normal, texture and color arrays and differ only in their index list.
    /// </summary>
    private void AddMesh(System.Xml.XmlNode meshNode, System.Xml.XmlNamespaceManager nsmgr, int id)
    {
        var v = ParseVertices(meshNode.SelectSingleNode("a:vertices", nsmgr));
        // Normals start as zeros with one value per coordinate; FlatShade is called on each part
        // after its geometry is set.
        var nrm = new float[v.Length];
        // Sized for two texture values and four color values per vertex, so ParseIndices can write
        // them by vertex index.
        var texCoords = new float[2 * v.Length / 3];
        var colors = new float[4 * v.Length / 3];
        uint[] indices;
        int[] matList;
        indices = ParseIndices(meshNode.SelectSingleNode("a:triangles", nsmgr), ref texCoords, ref colors,
            out matList);

        var partList = new List<ModelPart>();
        foreach (var mat in matList.Distinct())
        {
            var part = new ModelPart();

            // Every value in matList is either 0 or a pid found in the texture or color
            // dictionaries, so this lookup resolves.
            var materialInfo = _materialDict[mat];
            part.Material = materialInfo.material;
            part.SetGeometry(GetMaterialIndices(indices, matList, mat), v, nrm, texCoords, null, null, null,
                materialInfo.hasVertexColors ? colors : null);

            part.FlatShade();
            partList.Add(part);
        }

        _partDict.Add(id, partList);
    }

    /// <summary>
    /// Reads x, y and z of each child with the invariant culture, so a '.' decimal point is read
    /// the same on any system locale.
    /// </summary>
    private static float[] ParseVertices(System.Xml.XmlNode verticesNode)
    {
        var v = new float[3 * verticesNode.ChildNodes.Count];
        var i = 0;
        foreach (System.Xml.XmlNode vertexNode in verticesNode.ChildNodes)
        {
            v[3 * i] = Convert.ToSingle(vertexNode.Attributes.GetNamedItem("x").Value, System.Globalization.CultureInfo.InvariantCulture);
            v[3 * i + 1] = Convert.ToSingle(vertexNode.Attributes.GetNamedItem("y").Value, System.Globalization.CultureInfo.InvariantCulture);
            v[3 * i + 2] = Convert.ToSingle(vertexNode.Attributes.GetNamedItem("z").Value, System.Globalization.CultureInfo.InvariantCulture);
            i++;
        }

        return v;
    }

    /// <summary>
    /// Fills indices and matList from the triangles and writes each corner's texture coordinates or
    /// colors into the per-vertex arrays; a vertex shared by several triangles keeps the values
    /// written last.
    /// </summary>
    private uint[] ParseIndices(System.Xml.XmlNode trianglesNode, ref float[] texCoords, ref float[] colors,

        out int[] matList)
    {
        var len = trianglesNode.ChildNodes.Count;
        var indices = new uint[3 * len];
        matList = new int[len];
        // The texture array holds two values per vertex, so half its length is the vertex count
        // used for the range check.
        var vertexCount = (uint)(texCoords.Length / 2);
        var i = 0;
        foreach (System.Xml.XmlNode triangleNode in trianglesNode.ChildNodes)
        {
            var id1 = Convert.ToUInt32(triangleNode.Attributes.GetNamedItem("v1").Value);
            var id2 = Convert.ToUInt32(triangleNode.Attributes.GetNamedItem("v2").Value);
            var id3 = Convert.ToUInt32(triangleNode.Attributes.GetNamedItem("v3").Value);
            // An invalid triangle is skipped without advancing i, so the next triangle overwrites
            // its slot and the arrays are trimmed at the end.
            if (id1 >= vertexCount || id2 >= vertexCount || id3 >= vertexCount)
            {
                RaiseLogEvent("Triangle references a vertex outside of the vertex list", EventLogLevel.Warning);
                continue;
            }

            indices[3 * i] = id1;
            indices[3 * i + 1] = id2;
            indices[3 * i + 2] = id3;
            matList[i] = 0;
            if (triangleNode.Attributes.GetNamedItem("pid") != null)
            {
                // The pid becomes the triangle's material key, which later splits the mesh into
                // parts.
                var pid = Convert.ToInt32(triangleNode.Attributes.GetNamedItem("pid").Value);
                matList[i] = pid;
                if (_texCoordDict.ContainsKey(pid))
                {
                    ParsePIndices(triangleNode, out var pid1, out var pid2, out var pid3);
                    var texCount = _texCoordDict[pid].Length / 2;
                    if (!IsValidIndex(pid1, texCount) || !IsValidIndex(pid2, texCount) ||
                        !IsValidIndex(pid3, texCount))
                    {
                        RaiseLogEvent($"Texture coordinate index out of range in group {pid}", EventLogLevel.Warning);
                        // The triangle is kept with its group as material, but its per-vertex
                        // values are not written.
                        i++;
                        continue;
                    }

                    texCoords[(int)id1 * 2] = _texCoordDict[pid][2 * pid1];
                    texCoords[(int)id1 * 2 + 1] = _texCoordDict[pid][2 * pid1 + 1];
                    texCoords[(int)id2 * 2] = _texCoordDict[pid][2 * pid2];
                    texCoords[(int)id2 * 2 + 1] = _texCoordDict[pid][2 * pid2 + 1];
                    texCoords[(int)id3 * 2] = _texCoordDict[pid][2 * pid3];
                    texCoords[(int)id3 * 2 + 1] = _texCoordDict[pid][2 * pid3 + 1];
                }
                else if (_vertexColorDict.ContainsKey(pid))
                {
                    // p2 and p3 default to p1, so a triangle with only p1 is one flat color.
                    ParsePIndices(triangleNode, out var cid1, out var cid2, out var cid3);
                    var colorCount = _vertexColorDict[pid].Length / 4;
                    if (!IsValidIndex(cid1, colorCount) || !IsValidIndex(cid2, colorCount) ||
                        !IsValidIndex(cid3, colorCount))
                    {
                        RaiseLogEvent($"Color index out of range in group {pid}", EventLogLevel.Warning);
                        i++;
                        continue;
                    }

                    colors[(int)id1 * 4] = _vertexColorDict[pid][4 * cid1];
                    colors[(int)id1 * 4 + 1] = _vertexColorDict[pid][4 * cid1 + 1];
                    colors[(int)id1 * 4 + 2] = _vertexColorDict[pid][4 * cid1 + 2];
                    colors[(int)id1 * 4 + 3] = _vertexColorDict[pid][4 * cid1 + 3];
                    colors[(int)id2 * 4] = _vertexColorDict[pid][4 * cid2];
                    colors[(int)id2 * 4 + 1] = _vertexColorDict[pid][4 * cid2 + 1];
                    colors[(int)id2 * 4 + 2] = _vertexColorDict[pid][4 * cid2 + 2];
                    colors[(int)id2 * 4 + 3] = _vertexColorDict[pid][4 * cid2 + 3];
                    colors[(int)id3 * 4] = _vertexColorDict[pid][4 * cid3];
                    colors[(int)id3 * 4 + 1] = _vertexColorDict[pid][4 * cid3 + 1];
                    colors[(int)id3 * 4 + 2] = _vertexColorDict[pid][4 * cid3 + 2];
                    colors[(int)id3 * 4 + 3] = _vertexColorDict[pid][4 * cid3 + 3];
                }
                else
                {
                    // An unknown pid falls back to the default material.
                    RaiseLogEvent($"No element found with pid {pid}", EventLogLevel.Warning);
                    matList[i] = 0;
                }
            }

            i++;
        }

        // With 4 triangles of which 1 was skipped, i is 3, so indices shrink to 9 entries and
        // matList to 3.
        if (i < len)
        {
            Array.Resize(ref indices, 3 * i);
            Array.Resize(ref matList, i);
        }

        return indices;
    }

    /// <summary>
    /// Guards against negative indices and indices at or past the end of a group.
    /// </summary>
    private static bool IsValidIndex(int index, int count)
    {
        return index >= 0 && index < count;
    }

    /// <summary>
    /// p1 must be present; p2 and p3 are read only when given, and the caller checks all three
    /// against the group's size.
    /// </summary>
    private static void ParsePIndices(System.Xml.XmlNode triangleNode, out int vid1, out int vid2, out int vid3)
    {
        vid1 = Convert.ToInt32(triangleNode.Attributes.GetNamedItem("p1").Value);
        vid2 = vid1;
        vid3 = vid1;
        if (triangleNode.Attributes.GetNamedItem("p2") != null)
        {
            vid2 = Convert.ToInt32(triangleNode.Attributes.GetNamedItem("p2").Value);
        }

        if (triangleNode.Attributes.GetNamedItem("p3") != null)
        {
            vid3 = Convert.ToInt32(triangleNode.Attributes.GetNamedItem("p3").Value);
        }
    }

    #endregion Private_Methods
}
