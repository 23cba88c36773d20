using System;
using System.IO;
using System.Text;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;

namespace EvviRex.Object.Writer;

/// <summary>
/// This class is used to write objects models to FSCAD object files
/// </summary>
public class FscWriter : ObjectWriter
{
    /// <summary>
    /// The cache of textures
    /// </summary>
    private ITextureCache _textureCache;

    public FscWriter(ITextureCache textureCache) : base(["fsc"], ["FSDS object"], [ShortFormat.FSC], new MultipleRepresentationSupport[1])
    {
        _textureCache = textureCache;
    }

    /// <summary>
    /// The file to write to
    /// </summary>
    private BinaryWriter _fscFile;

    /// <summary>
    /// The object to write
    /// </summary>
    private ObjectModel _objectModel;

    /// <summary>
    /// The MajorVersion Format
    /// </summary>
    private const int MajorVersion = 2;
        
    /// <summary>
    /// The Minor Version Format
    /// </summary>
    private const int MinorVersion = 1;

    /// <summary>
    /// This method writes the object model to the object file.
    /// </summary>
    /// <param name="filename">The filename to write to.</param>
    /// <param name="objectModel">The object model to write.</param>
    /// <param name="format">The format of the object file.</param>
    protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
    {
        var info = new FileInfo(filename);
        // BinaryWriter writes each string with a 7-bit encoded length prefix followed by the ASCII
        // bytes. Any character outside ASCII is written as '?'.
        _fscFile = new BinaryWriter(info.Open(FileMode.Create), Encoding.ASCII);
        // The writer works on a clone, so the animation fixing, the axis transform, the graph
        // optimization and the smoothing split below never change the caller's model.
        _objectModel = objectModel.Clone();
        var fixer = new AnimationFixer(null);
        fixer.Perform(_objectModel, null);
        // The existing root is wrapped under a new node carrying the Y-up transform, so every part
        // is converted before the graph is optimized. The wrap has to come before
        // OptimizeSceneGraph, or the transform would not be folded into the parts.
        var sc = new SceneGraphNode();
        sc.AddTransformForYAxisUp();
        sc.AddChild(_objectModel.RootNode);
        _objectModel.RootNode = sc;
        _objectModel.OptimizeSceneGraph();
        // Splitting for smoothing must run after the graph is prepared and before anything is
        // written, because it changes the part list, the vertices and the triangles that the
        // counts are taken from.
        if (ObjectWriterSettings.Default.SetSmoothing) _objectModel.SplitSmoothShadedPolygons();
        WriteObjectModel();
        _fscFile.Close();
    }

    /// <summary>
    /// This method writes the object file.
    /// </summary>
    private void WriteObjectModel()
    {
        // The sections have to follow this exact order, because the file has no section markers
        // and each list is read by its count prefix.
        WriteHeader();
        WriteMaterialList();
        WriteTextureList();
        WriteObjectList();
        WriteBackdrops();
    }

    /// <summary>
    /// This method writes the backdrops for the fsc file. Four empty backdrops
    /// without an image are written.
    /// </summary>
    private void WriteBackdrops()
    {
        for (var i = 0; i < 4; i++)
        {
            // Each of the four backdrops is written as a zero int, an all-zero vertex record, an
            // empty image name and a scale of 1.0.
            _fscFile.Write(0);
            WriteVertex(new Vector3D());
            _fscFile.Write("");
            _fscFile.Write(1.0);
        }
    }

    /// <summary>
    /// This method writes a list of all objects in the model to the file.
    /// </summary>
    private void WriteObjectList()
    {
        // The LOD list is fetched twice, and the count written has to match the number of objects
        // written by the loop below.
        _fscFile.Write(_objectModel.GetLods().Count);

        foreach (var i in _objectModel.GetLods()) WriteObject(i);
    }

    /// <summary>
    /// This method writes an object with a given LOD.
    /// </summary>
    /// <param name="lod">The lod to write.</param>
    private void WriteObject(int lod)
    {
        WriteObjectHeader(lod);
        // This count uses the same filter as the loop below, so the part count written first
        // always equals the number of parts that follow. Parts with no triangles are skipped in
        // both places, and IDs run from 0 without gaps.
        var numberOfParts = CountNumberOfParts(lod);
        _fscFile.Write(numberOfParts);
        var count = 0;
        foreach (var part in _objectModel.ModelPartList)
            if (part.Lod == lod && part.NumberOfTriangles > 0)
            {
                // Progress is measured before each part is written, so it goes from 0 up to
                // (n-1)/n and never reaches 1 inside this loop. numberOfParts is never zero here,
                // because the loop body only runs when a matching part exists.
                RaiseProgressEvent(Convert.ToDouble(count) / Convert.ToDouble(numberOfParts));
                WritePart(part, count);
                count++;
            }
    }

    /// <summary>
    /// This method writes a single part of the model.
    /// </summary>
    /// <param name="part">The part to write.</param>
    /// <param name="ID">The ID of the part.</param>
    private void WritePart(ModelPart part, int ID)
    {
        _fscFile.Write(ID); //ID
        var center = part.GetBoundingBox().Center;
        
        WriteVector(center); //Offset
        WriteVector(new Vector3D()); //Pitch Yaw Roll
        _fscFile.Write(0);
        WriteVector(new Vector3D()); //Scale
        WriteVector(new Vector3D()); //Rotation
        _fscFile.Write(0);
        _fscFile.Write(0); //Do no cull
        _fscFile.Write(0); //No tracer
        _fscFile.Write(0); //No hardpoint
        _fscFile.Write(0); //No condition
        _fscFile.Write(0.0); //Offset
        _fscFile.Write("part" + ID); //EFH section - name
        _fscFile.Write(string.Empty); //ID
        _fscFile.Write(0); //Group
        _fscFile.Write(0); //NP Wheel
        _fscFile.Write(0); //Pat type
        _fscFile.Write(0); //Dot LP
        _fscFile.Write(0); //Jet wash
        _fscFile.Write(0); //Wing drag
        _fscFile.Write(0); //Shader
        _fscFile.Write(part.SmoothShaded ? 1 : 0); //Smooth shade
        _fscFile.Write(0); //Do not light
        // The render priority is the one field in a part that is written as a 16-bit value. It is
        // declared as a short so that Write picks the two-byte overload.
        short pri = 0; //Render priority
        _fscFile.Write(pri);
        _fscFile.Write(0); //Window LOD
        _fscFile.Write(0); //Mask item ID
        _fscFile.Write(part.Material.DisplayName);
        _fscFile.Write(0);
        _fscFile.Write(0);
        // Vertices are written relative to the center of the part's bounding box, which is also
        // the offset written above, so adding the offset back gives the original positions.
        WriteVertexList(part, center);
        WritePolygonList(part);
        // The part's diffuse texture record is written seven times in a row, so each part always
        // carries seven texture slots with the same texture.
        for (var i = 0; i < 7; i++) WriteTexture(part.Material.DiffuseTexture);
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(0);
    }

    /// <summary>
    /// This method writes a list of polygons in a given part.
    /// </summary>
    /// <param name="part">The part to write.</param>
    private void WritePolygonList(ModelPart part)
    {
        _fscFile.Write(part.NumberOfTriangles);
        for (var i = 0; i < part.NumberOfTriangles; i++) WritePolygon(i, part);
    }

    /// <summary>
    /// This method writes a single polygon.
    /// </summary>
    /// <param name="index">The index to write.</param>
    /// <param name="p">The polygon to write.</param>
    private void WritePolygon(int index, ModelPart p)
    {
        WriteVertex(p.GetTriangle(index).GetBoundingBox().Center);
        WriteMaterial(p.Material);
        _fscFile.Write(0);
        _fscFile.Write(0.0);
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(p.SmoothShaded ? 1 : 0);
        _fscFile.Write(0);
        _fscFile.Write(3);
        // The vertex indices refer to the part's own vertex list as written by WriteVertexList,
        // not to a list for the whole model.
        for (var i = 0; i < 3; i++) _fscFile.Write((int)p.IndexArray[3 * index + i]);
        _fscFile.Write(0);
        // The face normal is flipped before it is written, so the stored direction is the reverse
        // of what GetTriangleNormal returns.
        var vec = p.GetTriangleNormal(index);
        vec.Flip();
        WriteVectorObject(vec);
        WriteTexture(p.Material.DiffuseTexture);
        _fscFile.Write(1);
        _fscFile.Write(3);

        for (var i = 0; i < 3; i++)
        {
            // Texture coordinates are clamped to ±131071 before scaling by 16384 into fixed point,
            // so the product stays near int range; for example 0.5 becomes 8192 and 1.0 becomes
            // 16384. Convert.ToInt32 rounds half to even rather than truncating.
            var tex1 = Math.Max(Math.Min(p.TextureCoordinateArray[2 * (int)p.IndexArray[3 * index + i]], 131071.0f),
                -131071);
            var tex2 = Math.Max(Math.Min(p.TextureCoordinateArray[2 * (int)p.IndexArray[3 * index + i] + 1], 131071.0f),
                -131071);
            _fscFile.Write(Convert.ToInt32(tex1 * 16384));
            _fscFile.Write(Convert.ToInt32(tex2 * 16384));
        }

        _fscFile.Write(0);
    }

    /// <summary>
    /// This method writes a vector for an object definition.
    /// </summary>
    /// <param name="vec">The vector to write.</param>
    private void WriteVectorObject(Vector3D vec)
    {
        // The length is written first, then three zero doubles, then the components.
        _fscFile.Write(vec.Length());
        _fscFile.Write(0.0);
        _fscFile.Write(0.0);
        _fscFile.Write(0.0);
        _fscFile.Write(vec.X);
        _fscFile.Write(vec.Y);
        _fscFile.Write(vec.Z);
    }

    /// <summary>
    /// This method writes a list of vertices for a particular model part. All vertices
    /// are moved by the offset first.
    /// </summary>
    /// <param name="part">The model part to write.</param>
    /// <param name="offset">The offset to subtract from all vertices before writing.</param>
    private void WriteVertexList(ModelPart part, Vector3D offset)
    {
        _fscFile.Write(part.NumberOfVertices);
        var limit = part.NumberOfVertices;
        for (var i = 0; i < limit; i++)
        {
            var pos = part.GetPosition((uint)i);
            pos -= offset;
            WriteVertex(pos);
        }
    }

    /// <summary>
    /// This method writes a single vertex.
    /// </summary>
    /// <param name="vertex">The vertex to write.</param>
    private void WriteVertex(Vector3D vertex)
    {
        // Every vertex record wraps its three doubles between two zero ints.
        _fscFile.Write(0);
        WriteVector(vertex);
        _fscFile.Write(0);
    }

    /// <summary>
    /// This method writes the coordinates of a vertex.
    /// </summary>
    /// <param name="vertex">The vertex to write.</param>
    private void WriteVector(Vector3D vertex)
    {
        _fscFile.Write(vertex.X);
        _fscFile.Write(vertex.Y);
        _fscFile.Write(vertex.Z);
    }

    /// <summary>
    /// This method counts the number of parts in a particular LOD.
    /// </summary>
    /// <param name="lod">The lod to count.</param>
    /// <returns>The number of parts with the given LOD.</returns>
    private int CountNumberOfParts(int lod)
    {
        var count = 0;
        foreach (var part in _objectModel.ModelPartList)
            if (part.Lod == lod && part.NumberOfTriangles > 0)
                count++;
        return count;
    }

    /// <summary>
    /// This method writes the object header.
    /// </summary>
    /// <param name="lod">The LOD of the objects to be written.</param>
    private void WriteObjectHeader(int lod)
    {
        // The explicit short casts here pick the two-byte overloads. Every other integer literal
        // is written as four bytes, and every 0.0 as an eight-byte double.
        _fscFile.Write((short)7); //number of components
        _fscFile.Write("N0"); //Window Render
        _fscFile.Write("N0"); //Window animate
        _fscFile.Write("W0"); //Instrument render
        _fscFile.Write("W0"); //Instrument animate
        _fscFile.Write(5); //STATIC
        _fscFile.Write("N0"); //Hide
        _fscFile.Write("W0"); //Highlight
        _fscFile.Write(0.0); //Lat
        _fscFile.Write((short)10000); //Weight
        _fscFile.Write(0); //Aircraft
        _fscFile.Write(0); //Animated
        _fscFile.Write(0); //Cockpit
        _fscFile.Write(_objectModel.Name + "_LOD" + lod);
        _fscFile.Write(0); //Transparent
        // The render distance falls as the LOD number rises, and LOD 0 is treated as 1: LOD 0 or 1
        // gives 1000000, LOD 4 gives 250000. A negative LOD passes through the Math.Max and gives
        // a negative zone.
        _fscFile.Write(1000000 / Math.Max(lod, 1)); //Render zone
        _fscFile.Write(1); //Centered
    }

    /// <summary>
    /// This method writes the list of textures to the fsc file.
    /// </summary>
    private void WriteTextureList()
    {
        var textures = _objectModel.DiffuseTextureList;
        _fscFile.Write(textures.Count);
        foreach (var tex in textures) WriteTexture(tex);
    }

    /// <summary>
    /// This method writes the object's texture.
    /// </summary>
    /// <param name="tex">The texture filename.</param>
    private void WriteTexture(string tex)
    {
        var width = 0;
        var height = 0;
        // Width and height stay 0 when there is no texture name or when the cache returns no
        // image, and the record is written in either case.
        if (tex != string.Empty)
        {
            var im = _textureCache.GetTextureImage(tex, _objectModel.FilePath, string.Empty);
            if (im != null)
            {
                width = im.Width;
                height = im.Height;
            }
        }

        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(width);
        _fscFile.Write(height);
        _fscFile.Write(tex);
        _fscFile.Write(width);
        _fscFile.Write(height);
        // For an empty texture name this writes an empty string.
        _fscFile.Write(Path.GetFileNameWithoutExtension(tex));
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(0);
        _fscFile.Write(10.0f);
        _fscFile.Write(uint.MaxValue);
        _fscFile.Write(0);
        _fscFile.Write(0);
    }

    /// <summary>
    /// This method writes the list of materials in the object.
    /// </summary>
    private void WriteMaterialList()
    {
        var materials = _objectModel.MaterialList;
        _fscFile.Write(materials.Count);
        foreach (var material in materials) WriteMaterial(material);
    }

    /// <summary>
    /// This method writes a single material.
    /// </summary>
    /// <param name="mat">The material to write.</param>
    private void WriteMaterial(Material mat)
    {
        _fscFile.Write(2); //Bitflag TwoSided will disable normals
        _fscFile.Write(1); //Shadeless
        _fscFile.Write(mat.DisplayName);
        _fscFile.Write(mat.DiffuseColor.PackedColor());
        _fscFile.Write(mat.AmbientColor.PackedColor());
        _fscFile.Write(mat.SpecularColor.PackedColor());
        _fscFile.Write(mat.EmissiveColor.PackedColor());
        _fscFile.Write(mat.SpecularPower);
    }

    /// <summary>
    /// This method writes the header to the fsc file.
    /// </summary>
    private void WriteHeader()
    {
        _fscFile.Write("FSCAD"); //ID
        _fscFile.Write(MajorVersion); //Major version
        _fscFile.Write(MinorVersion); //Minor version
        _fscFile.Write(_objectModel.Name); //Model name
        _fscFile.Write("Created with ModelConverterX"); //Model signature
        _fscFile.Write(string.Empty); //Details (not used)
        _fscFile.Write(string.Empty); //Details (not used)
        _fscFile.Write(0.001); //Backdrop  perspective scalar
        _fscFile.Write(0); //Mask list
        _fscFile.Write(string.Empty); //Name of library used (not used)
    }
}
