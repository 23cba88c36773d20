/*
 * Writes an object model as a binary 3DS file, a tree of chunks in which each chunk opens with a
 * 2-byte id and a 4-byte length that counts the 6-byte header and everything nested under it.
 * WriteFormat works on a clone whose parts are split to fit 16-bit counts. WriteObjectModel then
 * emits the header, one material block per material and one named object per non-empty part. Every
 * length is computed by the Get*Length methods before the bytes it covers are written, so any
 * change to a Write method needs the matching change in its length method.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Texture.Object;

namespace EvviRex.Object.Writer;

public class M3DsWriter : ObjectWriter
{
    /// <summary>
    /// Shared output stream for all Write methods; it exists only between the open and the Close
    /// call in WriteFormat.
    /// </summary>
    private BinaryWriter _m3dsFile;
    // Source directory information
    private string _sourceLocation;
    private ITextureSearcher _textureSearcher;

    public M3DsWriter(ITextureSearcher textureSearcher) : base(["3ds"], ["3DS Max (old)"], [ShortFormat.M3DS], new MultipleRepresentationSupport[1])
    {
        _textureSearcher = textureSearcher;
    }

    protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
    {
        // Get the source location
        _sourceLocation = Path.GetDirectoryName(objectModel.FilePath) + "\\";

        // Write the object model
        var fullName = Path.Combine(Path.GetDirectoryName(filename),
            Path.GetFileNameWithoutExtension(filename) + ".3ds");
        // The output always gets the .3ds extension in the folder of the given name, and
        // FileMode.Create overwrites an existing file.
        var m3dsInfo = new FileInfo(fullName);
        // ASCII encoding writes each char of the names as one byte, which the length methods rely
        // on when they count one byte per character.
        _m3dsFile = new BinaryWriter(m3dsInfo.Open(FileMode.Create), System.Text.Encoding.ASCII);
        // Animation fixing and splitting are applied to the clone rather than to objectModel
        // itself.
        var tmpModel = objectModel.Clone();
        BatchOperator operat = new AnimationFixer(null);
        operat.Perform(tmpModel, null);
        // Both limits are 32767, within what the 16-bit counts and UInt16 indices written later
        // can hold.
        ModelPartSplitter.SplitParts(tmpModel, 32767, 32767, MaterialChangeMode.FSX);
        WriteObjectModel(tmpModel);
        _m3dsFile.Close();
    }

    private void WriteObjectModel(ObjectModel obj)
    {
        WriteHeader(obj);

        for (int i = 0; i < obj.MaterialList.Count; i++)
        {
            WriteMaterial(obj.MaterialList[i], i);
        }

        // A 10-byte chunk made of a 6-byte header plus one float; GetEditLength counts it as one
        // of its two fixed 10s.
        _m3dsFile.Write((short)MainChunkIds.MDATA);
        _m3dsFile.Write((UInt32)10);
        _m3dsFile.Write((float)39.37008);
        foreach (var part in obj.ModelPartList)
        {
            // Empty-LOD parts are not written, and GetEditLength skips them as well, so the
            // declared size matches the written bytes.
            if (part.EmptyLod) continue;
            var index = obj.ModelPartList.IndexOf(part);
            var matindex = obj.MaterialList.IndexOf(part.Material);
            RaiseProgressEvent(((double)index) / obj.ModelPartList.Count);
            WriteObject(part, index, matindex);
        }
    }

    private void WriteHeader(ObjectModel obj)
    {
        _m3dsFile.Write((short)MainChunkIds.PRIMARY);
        // Lengths are written before their content, so every chunk size has to be known up front
        // from the model.
        _m3dsFile.Write((UInt32)GetMainLength(obj));
        _m3dsFile.Write((short)MainChunkIds.VERSION);
        _m3dsFile.Write((int)10);
        _m3dsFile.Write((int)3);
        _m3dsFile.Write((short)MainChunkIds.EditorData);
        _m3dsFile.Write(GetEditLength(obj));
        _m3dsFile.Write((short)MainChunkIds.EditVersion);
        _m3dsFile.Write((int)10);
        _m3dsFile.Write((int)3);
    }

    private void WriteObject(ModelPart p, int index, int matIndex)
    {
        // Two letters from the index plus the LOD in three digits make a 10-character name. Index
        // 27 gives 27/26=1 and 27%26=1, both 'B', so with LOD 100 the name is BB_LOD_100.
        char[] nameLod = String.Concat((Convert.ToChar((byte)((index / 26) + 65))),
            (Convert.ToChar((byte)((index % 26) + 65))), "_LOD_", p.Lod.ToString("000")).ToCharArray();
        _m3dsFile.Write((short)MainChunkIds.NamedObject);
        _m3dsFile.Write((UInt32)(GetObjectLength(p)));
        // Exactly 10 chars and a zero byte follow, the 11 bytes that GetObjectLength counts as 3 +
        // 8.
        _m3dsFile.Write(nameLod, 0, 10);
        _m3dsFile.Write((byte)0);
        WriteMesh(p, matIndex);
    }

    private void WriteMesh(ModelPart p, int matIndex)
    {
        // The mesh chunk holds vertices, texture coordinates and faces; the face-material chunk
        // written last is nested in the face chunk, as GetIndexLength shows.
        _m3dsFile.Write((short)MainChunkIds.TriangleMesh);
        _m3dsFile.Write((UInt32)GetMeshLength(p));
        WriteVertex(p);
        WriteMapping(p);
        WriteIndices(p);
        WriteMaterialGroups(p, matIndex);
    }

    private void WriteVertex(ModelPart p)
    {
        float[] vertexArray = p.PositionArray;
        _m3dsFile.Write((short)MainChunkIds.VertexArray);
        _m3dsFile.Write((UInt32)GetVertexLength(p));
        // The count is a 16-bit value; positions come from PositionArray as three floats per
        // vertex.
        _m3dsFile.Write((ushort)p.NumberOfVertices);
        for (int i = 0; i < p.NumberOfVertices; i++)
        {
            _m3dsFile.Write((float)(vertexArray[3 * i + 0]));
            _m3dsFile.Write((float)(vertexArray[3 * i + 1]));
            _m3dsFile.Write((float)(vertexArray[3 * i + 2]));
        }
    }

    private void WriteIndices(ModelPart p)
    {
        uint[] indexArray = p.IndexArray;
        _m3dsFile.Write((short)MainChunkIds.IndexArray);
        _m3dsFile.Write((UInt32)GetIndexLength(p));
        _m3dsFile.Write((ushort)p.NumberOfTriangles);
        for (int i = 0; i < p.NumberOfTriangles; i++)
        {
            _m3dsFile.Write((UInt16)indexArray[3 * i + 0]);
            _m3dsFile.Write((UInt16)indexArray[3 * i + 1]);
            _m3dsFile.Write((UInt16)indexArray[3 * i + 2]);
            // Each face carries a fourth 16-bit value, 7, so a face takes 8 bytes in
            // GetIndexLength.
            _m3dsFile.Write((UInt16)7);
        }
    }

    private void WriteMaterialGroups(ModelPart p, int matIndex)
    {
        _m3dsFile.Write((short)MainChunkIds.FaceMaterial);
        _m3dsFile.Write((UInt32)GetMaterialGroupLength(p));
        // The name mat plus two digits, the same name WriteMaterial gives, links the part to the
        // material at matIndex. Index 7 gives mat07, and only the first five characters are
        // written.
        string matName = "mat" + matIndex.ToString("00");
        _m3dsFile.Write(matName.ToCharArray(), 0, 5);
        _m3dsFile.Write((byte)0);
        _m3dsFile.Write((ushort)p.NumberOfTriangles);
        for (int i = 0; i < p.NumberOfTriangles; i++)
        {
            // Every face of the part is listed, since a part carries a single Material.
            _m3dsFile.Write((ushort)i);
        }
    }

    /// <summary>
    /// Texture coordinates are two floats per vertex, with the same vertex count as the position
    /// chunk.
    /// </summary>
    private void WriteMapping(ModelPart p)
    {
        float[] uvArray = p.TextureCoordinateArray;
        _m3dsFile.Write((short)MainChunkIds.TexNavArray);
        _m3dsFile.Write((UInt32)GetMappingLength(p));
        _m3dsFile.Write((ushort)p.NumberOfVertices);
        for (int i = 0; i < p.NumberOfVertices; i++)
        {
            _m3dsFile.Write((float)uvArray[2 * i + 0]);
            _m3dsFile.Write((float)uvArray[2 * i + 1]);
        }
    }

    private void WriteMaterial(Material m, int index)
    {
        // The block size comes from GetMaterialLength, whose fixed sum has one term per subchunk
        // below, in the same order from the 6-byte header to the 10-byte sharpness chunk.
        _m3dsFile.Write((ushort)MainChunkIds.MaterialBlock);
        _m3dsFile.Write((UInt32)GetMaterialLength(m));
        _m3dsFile.Write((ushort)MainChunkIds.MaterialName);
        _m3dsFile.Write((int)12);
        string matName = "mat" + index.ToString("00");
        _m3dsFile.Write(matName.ToCharArray(), 0, 5);
        _m3dsFile.Write((byte)0);
        // Each color subchunk is 15 bytes: its own 6-byte header plus the 9-byte Color24 chunk.
        _m3dsFile.Write((ushort)MainChunkIds.AmbientColor);
        _m3dsFile.Write((int)15);
        WriteColor24(m.AmbientColor);
        _m3dsFile.Write((ushort)MainChunkIds.DiffuseColor);
        _m3dsFile.Write((int)15);
        WriteColor24(m.DiffuseColor);
        _m3dsFile.Write((ushort)MainChunkIds.SpecularColor);
        _m3dsFile.Write((int)15);
        WriteColor24(m.SpecularColor);
        _m3dsFile.Write((ushort)MainChunkIds.Shininess);
        _m3dsFile.Write((int)14);
        WriteIntegerPercentage((int)0);
        _m3dsFile.Write((ushort)MainChunkIds.ShiningStrength);
        _m3dsFile.Write((int)14);
        WriteIntegerPercentage((int)0);
        _m3dsFile.Write((ushort)MainChunkIds.Transparency);
        _m3dsFile.Write((int)14);
        // Transparency is the inverse of the diffuse alpha as a whole percentage, truncated: alpha
        // 0.25 gives 75.
        WriteIntegerPercentage((int)((1.0 - m.DiffuseColor.a) * 100));
        _m3dsFile.Write((ushort)MainChunkIds.TransparencyFalloff);
        _m3dsFile.Write((int)14);
        WriteIntegerPercentage((int)0);
        _m3dsFile.Write((ushort)MainChunkIds.ReflectionBlur);
        _m3dsFile.Write((int)14);
        WriteIntegerPercentage((int)0);
        _m3dsFile.Write((ushort)MainChunkIds.FlagsBlock);
        _m3dsFile.Write((int)8);
        _m3dsFile.Write((ushort)0x0003);

        _m3dsFile.Write((ushort)MainChunkIds.SelfIllumination);
        _m3dsFile.Write((int)14);
        WriteIntegerPercentage((int)0);

        _m3dsFile.Write((ushort)MainChunkIds.MatShader);
        _m3dsFile.Write((int)6);

        _m3dsFile.Write((ushort)MainChunkIds.ReflSharpness);
        _m3dsFile.Write((int)10);
        _m3dsFile.Write((float)1.0);

        // Texture subchunks are added only for materials with textures; their sizes depend on the
        // file names returned by the lookups, which GetMaterialLength repeats.
        if (m.HasTextures())
        {
            // DDS/BMP equivalence is turned off only for the diffuse lookup; the emissive and bump
            // lookups run with the setting as it was, and GetMaterialLength does the same.
            var oldBmpDdsEquivalence = TextureSettingsWrapper.BMPDDSEquivalence;
            TextureSettingsWrapper.BMPDDSEquivalence = false;
            string texFile =
                DosFilenameGenerator.GetDosFilename(_textureSearcher.FindTexture(m.DiffuseTexture, _sourceLocation, "", false),
                    m.DiffuseTexture);
            TextureSettingsWrapper.BMPDDSEquivalence = oldBmpDdsEquivalence;
            _m3dsFile.Write((ushort)MainChunkIds.TextureMapInformation);
            _m3dsFile.Write((int)texFile.Length + 39);

            WriteIntegerPercentage(100);

            _m3dsFile.Write((ushort)MainChunkIds.TextureMapName);
            _m3dsFile.Write((int)texFile.Length + 7);
            _m3dsFile.Write(texFile.ToCharArray(), 0, texFile.Length);
            _m3dsFile.Write((byte)0);

            _m3dsFile.Write((ushort)MainChunkIds.UTile);
            _m3dsFile.Write((int)8);
            _m3dsFile.Write((short)0);
            _m3dsFile.Write((ushort)MainChunkIds.VTile);
            _m3dsFile.Write((int)10);
            _m3dsFile.Write((int)0);
            // Emissive and bump maps are written only for non-empty names, the same conditions
            // GetMaterialLength checks.
            if (m.EmissiveTexture != string.Empty)
            {
                texFile =
                    DosFilenameGenerator.GetDosFilename(_textureSearcher.FindTexture(m.EmissiveTexture, _sourceLocation, "", false),
                        m.EmissiveTexture);
                _m3dsFile.Write((ushort)MainChunkIds.SelfIlluminationMap);
                _m3dsFile.Write((int)texFile.Length + 39);

                WriteIntegerPercentage(100);

                _m3dsFile.Write((ushort)MainChunkIds.TextureMapName);
                _m3dsFile.Write((int)texFile.Length + 7);
                _m3dsFile.Write(texFile.ToCharArray(), 0, texFile.Length);
                _m3dsFile.Write((byte)0);

                _m3dsFile.Write((ushort)MainChunkIds.UTile);
                _m3dsFile.Write((int)8);
                _m3dsFile.Write((short)0);
                _m3dsFile.Write((ushort)MainChunkIds.VTile);
                _m3dsFile.Write((int)10);
                _m3dsFile.Write((int)0);
            }
            if (m.BumpTexture != string.Empty)
            {
                texFile =
                    DosFilenameGenerator.GetDosFilename(_textureSearcher.FindTexture(m.BumpTexture, _sourceLocation, "", false), m.BumpTexture);
                _m3dsFile.Write((ushort)MainChunkIds.BumpMap);
                _m3dsFile.Write((int)texFile.Length + 39);

                WriteIntegerPercentage(100);

                _m3dsFile.Write((ushort)MainChunkIds.TextureMapName);
                _m3dsFile.Write((int)texFile.Length + 7);
                _m3dsFile.Write(texFile.ToCharArray(), 0, texFile.Length);
                _m3dsFile.Write((byte)0);

                _m3dsFile.Write((ushort)MainChunkIds.UTile);
                _m3dsFile.Write((int)8);
                _m3dsFile.Write((short)0);
                _m3dsFile.Write((ushort)MainChunkIds.VTile);
                _m3dsFile.Write((int)10);
                _m3dsFile.Write((int)0);
            }
        }
    }

    /// <summary>
    /// Sums the bytes of one material block, running the same texture lookups as WriteMaterial so
    /// that the name lengths it adds are those of the names that get written.
    /// </summary>
    private int GetMaterialLength(Material m)
    {
        int tmp = 6 + 12 + 15 + 15 + 15 + 14 + 14 + 14 + 14 + 14 + 8 + 14 + 6 + 10;
        if (m.HasTextures())
        {
                var oldBmpDdsEquivalence = TextureSettingsWrapper.BMPDDSEquivalence;
                TextureSettingsWrapper.BMPDDSEquivalence = false;
                string texFile =
                    DosFilenameGenerator.GetDosFilename(_textureSearcher.FindTexture(m.DiffuseTexture, _sourceLocation, "", false),
                        m.DiffuseTexture);
                TextureSettingsWrapper.BMPDDSEquivalence = oldBmpDdsEquivalence;
            tmp += texFile.Length + 39;
            if (m.EmissiveTexture != string.Empty)
            {
                    texFile = DosFilenameGenerator.GetDosFilename(_textureSearcher.FindTexture(m.EmissiveTexture, _sourceLocation, "", false),
                        m.EmissiveTexture);
                tmp += texFile.Length + 39;
            }
            if (m.BumpTexture != string.Empty)
            {
                    texFile = DosFilenameGenerator.GetDosFilename(_textureSearcher.FindTexture(m.BumpTexture, _sourceLocation, "", false), m.BumpTexture);
                tmp += texFile.Length + 39;
            }
        }
        return tmp;
    }

    /// <summary>
    /// Components are scaled by 255 and truncated: 0.5 gives 127 and 1.0 gives 255.
    /// </summary>
    private void WriteColor24(Color c)
    {
        _m3dsFile.Write((short)MainChunkIds.Color24);
        _m3dsFile.Write((int)9);
        _m3dsFile.Write((byte)(c.r * 255.0));
        _m3dsFile.Write((byte)(c.g * 255.0));
        _m3dsFile.Write((byte)(c.b * 255.0));
    }

    /// <summary>
    /// An 8-byte chunk made of a 6-byte header plus a 16-bit value.
    /// </summary>
    private void WriteIntegerPercentage(int percentage)
    {
        _m3dsFile.Write((short)MainChunkIds.IntegerPercentage);
        _m3dsFile.Write((int)8);
        _m3dsFile.Write((short)percentage);
    }

    /// <summary>
    /// The PRIMARY length: its own 6-byte header, the 10-byte VERSION chunk and the editor block.
    /// </summary>
    private int GetMainLength(ObjectModel obj)
    {
        return (6 + 10) + GetEditLength(obj);
    }

    /// <summary>
    /// The editor block size is its 6-byte header, the 10-byte EditVersion chunk and the 10-byte
    /// MDATA chunk, then every non-empty part and every material.
    /// </summary>
    private int GetEditLength(ObjectModel obj)
    {
        int total = 6;
        total += 10;
        total += 10;
        foreach (var m in obj.ModelPartList)
        {
            if (m.EmptyLod) continue;
            total += GetObjectLength(m);
        }
        foreach (var m in obj.MaterialList)
        {
            total += GetMaterialLength(m);
        }
        return total;
    }

    private static int GetMeshLength(ModelPart p)
    {
        return (6 + GetVertexLength(p) + GetIndexLength(p) + GetMappingLength(p));
    }

    private static int GetVertexLength(ModelPart p)
    {
        // A 6-byte header, a 2-byte count and 12 bytes per vertex; 100 vertices give 1208.
        return (6 + 2 + 4 * 3 * p.NumberOfVertices);
    }

    private static int GetIndexLength(ModelPart p)
    {
        return (6 + 2 + 2 * 4 * p.NumberOfTriangles + GetMaterialGroupLength(p));
    }

    private static int GetMaterialGroupLength(ModelPart p)
    {
        // 6 for the header, 6 for the name and its zero byte, and 2 bytes each for the count and
        // for the face numbers.
        return (6 + 6 + 2 * (1 + p.NumberOfTriangles));
    }

    private static int GetMappingLength(ModelPart p)
    {
        return (6 + 2 + 2 * 4 * p.NumberOfVertices);
    }

    private static int GetObjectLength(ModelPart p)
    {
        // Worked case, a part with 4 vertices and 2 faces: vertices 56, coordinates 40,
        // face-material 18, faces 42, mesh 6+56+42+40 = 144, named object 6+11+144 = 161.
        return (6 + 3 + 8 + GetMeshLength(p));
    }
}
