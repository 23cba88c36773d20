/*
 * Serializes an ObjectModel into a big-endian OpenFlight file. It writes a header, then color,
 * material, texture and vertex palettes, then a nested hierarchy of groups, LOD nodes, objects and
 * triangle faces bracketed by push and pop level records. WriteObjectModel first flattens every
 * part's vertices into one palette, recording where each part starts, and keeps the texture and
 * material lists whose positions become palette indices. The hierarchy is then written once per
 * LOD by walking the scene graph recursively, and faces refer to palette vertices by byte offset.
 * When the WriteATTR setting is on, each texture also gets an .attr file beside the output.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.Object.Writer;

public class FltWriter : ObjectWriter
{
    private ITextureCache _textureCache;
    private BigEndianBinaryWriter _fltFile;
    private string _outputFolder;
    /// <summary>
    /// Maps each part to the palette index of its first vertex. GenerateVertexList fills it and
    /// WriteModelPart reads it, so it must be built before any faces are written.
    /// </summary>
    private Dictionary<ModelPart, int> _vertexArrayOffset;
    /// <summary>
    /// Positions in these lists are the palette indices that faces store, so the IndexOf lookups
    /// must use the same lists the palettes were written from.
    /// </summary>
    private List<string> _textures;
    private List<Material> _materials;
    /// <summary>
    /// These counters only feed generated names, and each matching record writer increments its own
    /// counter.
    /// </summary>
    private int _objectCount;
    private int _groupCount;
    private int _faceCount;
    private ObjectModel _objectModel;

    /// <summary>
    /// The texture cache is used only when attribute files are written.
    /// </summary>
    public FltWriter(ITextureCache textureCache) : base(["flt"], ["OpenFlight"], [ShortFormat.FLT], new MultipleRepresentationSupport[1])
    {
        _textureCache = textureCache;
    }

    protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
    {
        _objectModel = objectModel;
        // Attribute files are created in this folder, next to the output file.
        _outputFolder = Path.GetDirectoryName(filename);

        // Whatever extension the caller gave is replaced, so "model.obj" is written as
        // "model.flt".
        var outputName = Path.ChangeExtension(filename, ".flt");
        _fltFile = new BigEndianBinaryWriter(new FileInfo(outputName).Open(FileMode.Create), Encoding.ASCII);
        WriteHeader();
        WriteObjectModel();
        _fltFile.Close();
    }

    /// <summary>
    /// Concatenates the vertices of all parts, whatever their LOD, in ModelPartList order. A part
    /// with 4 vertices followed by one with 6 gives offsets 0 and 4, so the second part's local
    /// vertex 2 becomes palette index 6.
    /// </summary>
    private List<Vertex> GenerateVertexList()
    {
        var vertices = new List<Vertex>();
        _vertexArrayOffset = new Dictionary<ModelPart, int>();
        foreach (var part in _objectModel.ModelPartList)
        {
            // The offset is recorded before appending, so it is this part's first index. A part
            // listed twice makes Add throw.
            _vertexArrayOffset.Add(part, vertices.Count);
            int nv = part.NumberOfVertices;
            for (uint i = 0; i < nv; i++)
                vertices.Add(part.GetVertex(i));
        }
        return vertices;
    }

    /// <summary>
    /// Collects distinct diffuse texture names in first-seen order. Parts without a material add
    /// nothing. A null name passes the empty-string check and is kept, which is why
    /// WriteTexturePalette skips nulls but still advances the index.
    /// </summary>
    private List<string> GenerateTextureList()
    {
        var textures = new List<string>();
        foreach (var part in _objectModel.ModelPartList)
        {
            if (part.Material != null && part.Material.DiffuseTexture != string.Empty && !textures.Contains(part.Material.DiffuseTexture))
            {
                textures.Add(part.Material.DiffuseTexture);
            }
        }
        return textures;
    }

    /// <summary>
    /// Emits a group for this node and an optional transform. Inside a push/pop pair it then writes
    /// the node's faces, if the node is a part of this LOD, followed by all children. Because this
    /// runs once per LOD, the whole tree of groups is repeated under each LOD node, even where no
    /// part matches.
    /// </summary>
    private void WriteSceneGraphNode(SceneGraphNode node, int lod)
    {
        // The name uses the counter before WriteGroup increments it. On a fresh writer, topgrp has
        // already advanced the counter, so the root group is named g1.
        WriteGroup("g" + _groupCount);
        if (node.TransformItems.Count > 0)
        {
            var tr = node.GetTransformation(0.0, false);
            WriteTransformationMatrix(tr.Matrix);
        }
        WritePushLevel();
        if (node is ModelPart part && part.Lod == lod)
            WriteModelPart(part);
        foreach (var child in node.Children)
            WriteSceneGraphNode(child, lod);
        WritePopLevel();
    }

    /// <summary>
    /// Writes one object holding one face per triangle of the index array, and each face holds a
    /// three-entry vertex list. Material and texture indices are positions in _materials and
    /// _textures. They stay -1 when the part has no material, no texture, or a value not found in
    /// those lists.
    /// </summary>
    private void WriteModelPart(ModelPart part)
    {
        int voffset = _vertexArrayOffset[part];

        int material = -1, texture = -1;
        if (part.Material != null)
        {
            material = _materials.IndexOf(part.Material);
        }
        // The texture lookup uses only the diffuse texture, and only when HasTextures is true.
        if (part.Material?.HasTextures() == true)
        {
            texture = _textures.IndexOf(part.Material.DiffuseTexture);
        }

        WriteObject("o" + _objectCount);
        WritePushLevel();

        uint[] ia = part.IndexArray;
        // Indices are consumed three at a time. A length that is not a multiple of three makes the
        // last step read past the array and throw.
        for (int i = 0; i < ia.Length; i += 3)
        {
            // The material index is passed both as the color index and as the material index.
            WriteFace("f" + _faceCount, material, texture, material, part.Material);
            WritePushLevel();
            var offsets = new List<int>();
            for (int j = 0; j < 3; j++)
                offsets.Add(Convert.ToInt32(voffset + ia[i + j]));
            WriteVertexList(offsets);
            WritePopLevel();
        }

        WritePopLevel();
    }

    /// <summary>
    /// Vertices must be generated first, because that step also builds _vertexArrayOffset for
    /// WriteModelPart. After the palettes come a push, the topgrp group and a second push. Each LOD
    /// then adds its own LOD record with a push/pop around the scene graph, and the two closing
    /// pops balance the two openings.
    /// </summary>
    private void WriteObjectModel()
    {
        var vertices = GenerateVertexList();
        _textures = GenerateTextureList();
        _materials = _objectModel.MaterialList;
        WriteColorPalette(_materials);
        WriteMaterialPalette(_materials);
        WriteTexturePalette(_textures);
        WriteVertexPalette(vertices);
        WritePushLevel();
        WriteGroup("topgrp");
        WritePushLevel();
        foreach (int lod in _objectModel.GetLods())
        {
            WriteLod(lod);
            WritePushLevel();
            WriteSceneGraphNode(_objectModel.RootNode, lod);
            WritePopLevel();
        }
        WritePopLevel();
        WritePopLevel();
    }

    /// <summary>
    /// Returns exactly len characters: the string cut to len - 1 characters, a NUL, then space
    /// padding. For example, "g12" with len 8 yields "g12", a NUL and four spaces, while a
    /// 10-character name with len 8 keeps only its first 7 characters.
    /// </summary>
    private static char[] LimitString(string s, int len)
    {
        if (s.Length > len - 1)
        {
            s = s[..(len - 1)];
        }
        s += "\0";
        if (s.Length < len)
        {
            s = s.PadRight(len);
        }
        return s.ToCharArray();
    }

    /// <summary>
    /// Push and pop records carry only their code and a length of 4, which is the size of those two
    /// fields.
    /// </summary>
    private void WritePushLevel()
    {
        _fltFile.Write((short)10);
        _fltFile.Write((ushort)4);
    }

    private void WritePopLevel()
    {
        _fltFile.Write((short)11);
        _fltFile.Write((ushort)4);
    }

    /// <summary>
    /// Fixed header record with "db" as its identifier and the current local date and time, cut to
    /// 31 characters, as its timestamp field.
    /// </summary>
    private void WriteHeader()
    {
        _fltFile.Write((short)1);
        _fltFile.Write((ushort)324);
        _fltFile.Write(LimitString("db", 8));
        _fltFile.Write(1620);
        _fltFile.Write(1);
        _fltFile.Write(LimitString(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString(), 32));
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)1);
        _fltFile.Write((byte)0);
        _fltFile.Write((byte)1);
        // uint.MaxValue / 2 + 1 is 2147483648, a value with only the highest bit set.
        _fltFile.Write(Convert.ToUInt32(uint.MaxValue / 2 + 1));
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)1);
        _fltFile.Write(100);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write(0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write(0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write(LimitString(" ", 6));
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
        _fltFile.Write((ushort)0);
        _fltFile.Write((ushort)0);
        _fltFile.Write(0);
        _fltFile.Write(0.0);
        _fltFile.Write(0.0);
    }

    /// <summary>
    /// The length of 44 is the sum of the fields below: 4 for code and length, 8 for the name and
    /// 32 more.
    /// </summary>
    private void WriteGroup(string name)
    {
        _groupCount++;
        _fltFile.Write((short)2);
        _fltFile.Write((ushort)44);
        _fltFile.Write(LimitString(name, 8));
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write(0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((byte)0);
        _fltFile.Write((byte)0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        _fltFile.Write(0);
        // The 8-character field holds at most 7 characters plus a NUL, so a longer name also gets
        // a long-ID record carrying the full name.
        if (name.Length > 7)
            WriteLongId(name);
    }

    /// <summary>
    /// Object record of 28 bytes: code and length, an 8-character name, then 16 bytes of fields
    /// written as zero.
    /// </summary>
    private void WriteObject(string name)
    {
        _objectCount++;
        _fltFile.Write((short)4);
        _fltFile.Write((ushort)28);
        _fltFile.Write(LimitString(name, 8));
        _fltFile.Write(0);
        _fltFile.Write((short)0);
        _fltFile.Write((ushort)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        if (name.Length > 7)
            WriteLongId(name);
    }

    /// <summary>
    /// Face record. Two of its flag bytes follow the material's DoubleSided and HasTransparency
    /// values. A null material writes 0 for both and a zero bias.
    /// </summary>
    private void WriteFace(string name, int color, int texture, int material, Material mat)
    {
        _faceCount++;
        _fltFile.Write((short)5);
        _fltFile.Write((ushort)80);
        _fltFile.Write(LimitString(name, 8));
        _fltFile.Write(0);
        _fltFile.Write((short)(mat?.ZBias ?? 0));
        if (mat?.DoubleSided == true)
        {
            _fltFile.Write((byte)1);
        }
        else
        {
            _fltFile.Write((byte)0);
        }
        _fltFile.Write((byte)1);
        _fltFile.Write((ushort)0);
        _fltFile.Write((ushort)0);
        _fltFile.Write((byte)0);
        if (mat?.HasTransparency() == true)
        {
            _fltFile.Write((byte)1);
        }
        else
        {
            _fltFile.Write((byte)0);
        }
        _fltFile.Write((short)-1);
        _fltFile.Write((short)texture);
        _fltFile.Write((short)material);
        _fltFile.Write((short)5);
        _fltFile.Write((short)901);
        _fltFile.Write(0);
        _fltFile.Write((ushort)0);
        _fltFile.Write((byte)0);
        _fltFile.Write((byte)0);
        _fltFile.Write(0);
        _fltFile.Write((byte)3);
        _fltFile.Write(LimitString(" ", 7));
        _fltFile.Write(0U);
        _fltFile.Write(0U);
        _fltFile.Write((short)-1);
        _fltFile.Write((short)0);
        // Material index 2 gives 2 * 128 + 127 = 383, and a missing material (-1) gives -1 * 128 +
        // 127 = -1.
        _fltFile.Write(color * 128 + 127);
        _fltFile.Write(-1);
        _fltFile.Write((short)0);
        _fltFile.Write((short)-1);
        if (name.Length > 7)
            WriteLongId(name);
    }

    /// <summary>
    /// Each entry is a byte offset into the vertex palette: the palette record takes 8 bytes and
    /// each vertex record 64, so index 100 becomes 8 + 64 * 100 = 6408. A triangle gives a record
    /// length of 4 + 4 * 3 = 16.
    /// </summary>
    private void WriteVertexList(List<int> offsets)
    {
        _fltFile.Write((short)72);
        _fltFile.Write((ushort)(4 + 4 * offsets.Count));
        foreach (int offset in offsets)
            _fltFile.Write(Convert.ToInt32(8 + 64 * offset));
    }

    /// <summary>
    /// LOD record centered on the model's bounding box, with switch distances from LodCalculator
    /// scaled by the LODMultiplier setting. The last value scales the box diameter by GetLowestLod
    /// over lod: radius 10, lowest 100 and lod 200 give 2 * 10 * 100 / 200 = 10. The division is in
    /// doubles, so a lod of 0 yields infinity or NaN rather than an exception.
    /// </summary>
    private void WriteLod(int lod)
    {
        var lc = new LodCalculator(_objectModel);
        var bb = _objectModel.GetBoundingBox(0.0, false);
        double blod = 2 * bb.Radius * Convert.ToDouble(_objectModel.GetLowestLod()) / Convert.ToDouble(lod);

        _fltFile.Write((short)73);
        _fltFile.Write((ushort)80);
        _fltFile.Write(LimitString("LOD" + lod, 8));
        _fltFile.Write(0);
        _fltFile.Write(lc.GetSwitchInDistance(lod) * ObjectWriterSettings.Default.LODMultiplier);
        _fltFile.Write(lc.GetSwitchOutDistance(lod) * ObjectWriterSettings.Default.LODMultiplier);
        _fltFile.Write((short)0);
        _fltFile.Write((short)0);
        _fltFile.Write(0);
        _fltFile.Write(bb.Center.X);
        _fltFile.Write(bb.Center.Y);
        _fltFile.Write(bb.Center.Z);
        _fltFile.Write(0.0);
        _fltFile.Write(blod);
    }

    /// <summary>
    /// Writes 16 singles after the 4-byte prefix, 68 bytes in all. The inner loop runs over the
    /// first index, so entries that share a second index are written next to each other.
    /// </summary>
    private void WriteTransformationMatrix(Matrix mat)
    {
        _fltFile.Write((short)49);
        _fltFile.Write((ushort)68);
        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                _fltFile.Write(Convert.ToSingle(mat.Data[i, j]));
            }
        }
    }

    /// <summary>
    /// Rounds the name length up to a multiple of 4 for the field size. A 10-character name gives
    /// count 12 and a record length of 16, and the field holds the name, a NUL and one space.
    /// </summary>
    private void WriteLongId(string name)
    {
        int count;
        if (name.Length % 4 == 0)
        {
            count = name.Length;
        }
        else
        {
            count = name.Length + (4 - (name.Length % 4));
        }
        _fltFile.Write((short)33);
        _fltFile.Write((ushort)(count + 4));
        _fltFile.Write(LimitString(name, count));
    }

    /// <summary>
    /// Palette record of 8 bytes whose last field is the total size: the record itself plus 64
    /// bytes per vertex, for example 8 + 3 * 64 = 200 for three vertices. WriteVertexList relies on
    /// this layout when it computes offsets.
    /// </summary>
    private void WriteVertexPalette(List<Vertex> vertices)
    {
        _fltFile.Write((short)67);
        _fltFile.Write((ushort)8);
        _fltFile.Write(Convert.ToInt32(8 + vertices.Count * 64));
        foreach (Vertex v in vertices)
        {
            WriteVertex(v);
        }
    }

    /// <summary>
    /// 64-byte vertex record: position as doubles, normal and texture coordinates narrowed to
    /// float, then trailing fields written as zero.
    /// </summary>
    private void WriteVertex(Vertex v)
    {
        _fltFile.Write((short)70);
        _fltFile.Write((ushort)64);
        _fltFile.Write((ushort)0);
        _fltFile.Write((ushort)0x2000);
        _fltFile.Write(v.Coor.X);
        _fltFile.Write(v.Coor.Y);
        _fltFile.Write(v.Coor.Z);
        _fltFile.Write(Convert.ToSingle(v.Normal.X));
        _fltFile.Write(Convert.ToSingle(v.Normal.Y));
        _fltFile.Write(Convert.ToSingle(v.Normal.Z));
        _fltFile.Write(Convert.ToSingle(v.TexCoor.X));
        _fltFile.Write(Convert.ToSingle(v.TexCoor.Y));
        _fltFile.Write(0);
        _fltFile.Write(0U);
        _fltFile.Write(0);
    }

    /// <summary>
    /// The declared length 4228 is 4 + 128 + 1024 * 4, which fits when each packed color takes four
    /// bytes. Entry i holds material i's diffuse color, or white for textured materials when
    /// TexturedPolygonsWhite is set. That way the color index a face stores equals its material
    /// index. Any slots left up to 1024 are filled with white.
    /// </summary>
    private void WriteColorPalette(List<Material> colors)
    {
        _fltFile.Write((short)32);
        _fltFile.Write((ushort)4228);
        _fltFile.Write(LimitString(" ", 128));
        foreach (Material mat in colors)
        {
            Color c;
            if (ObjectWriterSettings.Default.TexturedPolygonsWhite && mat.HasTextures())
                c = new Color(1.0, 1.0, 1.0);
            else
                c = mat.DiffuseColor;
            _fltFile.Write(c.PackedColor());
        }
        var whiteCol = new Color(1.0, 1.0, 1.0);
        for (int i = 0; i < 1024 - colors.Count; i++)
        {
            _fltFile.Write(whiteCol.PackedColor());
        }
    }

    /// <summary>
    /// Numbers the records by list position, so they match the indices WriteModelPart looks up.
    /// </summary>
    private void WriteMaterialPalette(List<Material> materials)
    {
        int index = 0;
        foreach (Material m in materials)
        {
            WriteMaterialPalette(m, index);
            index++;
        }
    }
    /// <summary>
    /// 84-byte record, with the index written both as a number and as the 12-character name. With
    /// TexturedPolygonsWhite set, textured materials get white ambient and diffuse colors, and
    /// IgnoreSpecularColor zeroes the specular color. Alpha comes from the diffuse color.
    /// </summary>
    private void WriteMaterialPalette(Material material, int index)
    {
        var dc = material.DiffuseColor;
        Color ac = material.AmbientColor;
        Color sc = material.SpecularColor;
        Color ec = material.EmissiveColor;
        _fltFile.Write((short)113);
        _fltFile.Write((short)84);
        _fltFile.Write(index);
        _fltFile.Write(LimitString(index.ToString(), 12));
        _fltFile.Write(1);

        if (ObjectWriterSettings.Default.TexturedPolygonsWhite && material.HasTextures())
        {
            _fltFile.Write(1.0f);
            _fltFile.Write(1.0f);
            _fltFile.Write(1.0f);
            _fltFile.Write(1.0f);
            _fltFile.Write(1.0f);
            _fltFile.Write(1.0f);
        }
        else
        {
            _fltFile.Write((float)ac.r);
            _fltFile.Write((float)ac.g);
            _fltFile.Write((float)ac.b);
            _fltFile.Write((float)dc.r);
            _fltFile.Write((float)dc.g);
            _fltFile.Write((float)dc.b);
        }

        if (ObjectWriterSettings.Default.IgnoreSpecularColor)
        {
            _fltFile.Write(0.0f);
            _fltFile.Write(0.0f);
            _fltFile.Write(0.0f);
        }
        else
        {
            _fltFile.Write((float)sc.r);
            _fltFile.Write((float)sc.g);
            _fltFile.Write((float)sc.b);
        }

        _fltFile.Write((float)ec.r);
        _fltFile.Write((float)ec.g);
        _fltFile.Write((float)ec.b);
        _fltFile.Write(0.0f);
        _fltFile.Write((float)dc.a);
        _fltFile.Write(0);
    }

    /// <summary>
    /// The index advances even for null entries, so record indices stay equal to the list positions
    /// WriteModelPart uses.
    /// </summary>
    private void WriteTexturePalette(List<string> textures)
    {
        int index = 0;
        foreach (string t in textures)
        {
            if (t != null)
                WriteTexturePalette(t, index);
            index++;
        }
    }

    /// <summary>
    /// The sanitized name is used both for the palette entry and for the attribute file name. The
    /// 216-byte record holds a 200-character filename, the index and two zero fields.
    /// </summary>
    private void WriteTexturePalette(string texture, int index)
    {
        string filename = RemoveIllegalChars.FromString(texture, false);
        if (ObjectWriterSettings.Default.WriteATTR)
        {
            WriteTextureAttributeFile(filename);
        }
        _fltFile.Write((short)64);
        _fltFile.Write((ushort)216);
        _fltFile.Write(LimitString(filename, 200));
        _fltFile.Write(index);
        _fltFile.Write(0);
        _fltFile.Write(0);
    }

    /// <summary>
    /// Writes a binary file named after the texture plus ".attr" in the output folder. Width and
    /// height come from the cached image, or are 256 by 256 when the cache returns null. The format
    /// value is 5 when the image has an alpha channel and 4 otherwise, and every other field is a
    /// fixed value.
    /// </summary>
    private void WriteTextureAttributeFile(string name)
    {
        var atrFile = new BigEndianBinaryWriter(new FileInfo(Path.Combine(_outputFolder, name + ".attr")).Open(FileMode.Create), Encoding.ASCII);
        ITextureImage im = _textureCache.GetTextureImage(name, _objectModel.FilePath, string.Empty) ?? new TextureImage(256, 256);
        atrFile.Write(im.Width);
        atrFile.Write(im.Height);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(im.HasAlphaChannel() ? 5 : 4);
        atrFile.Write(6);
        atrFile.Write(1);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        for (int i = 0; i < 8; i++)
        {
            atrFile.Write(0);
        }
        atrFile.Write(0);
        atrFile.Write(20.0);
        atrFile.Write(20.0);
        atrFile.Write(0);
        atrFile.Write(1640);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(2);
        atrFile.Write(2);
        atrFile.Write(0);
        for (int i = 0; i < 8; i++)
        {
            atrFile.Write(0);
        }
        atrFile.Write(0.0);
        atrFile.Write(0.0);
        atrFile.Write(0.0);
        atrFile.Write(0.0);
        for (int i = 0; i < 5; i++)
        {
            atrFile.Write(0.0f);
        }
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0.0f);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        atrFile.Write(0);
        for (int i = 0; i < 147; i++)
        {
            atrFile.Write(0);
        }
        for (int i = 0; i < 512; i++)
        {
            atrFile.Write((byte)0);
        }
        for (int i = 0; i < 13; i++)
        {
            atrFile.Write(0);
        }
        atrFile.Write(0);
        atrFile.Write(1640);
        atrFile.Write(0);
        atrFile.Close();
    }
}
