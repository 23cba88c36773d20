/*
 * Serializes an object model into a packed file with two blocks. One is a line-based text block
 * describing materials, model properties, tags and the scene-graph node tree. The other is a
 * binary block holding texture mip data and alpha maps. WriteFormat builds both blocks in memory
 * streams held in fields, writes the model and then the texture cache, and hands the two byte
 * arrays to BinaryPacker under OBJ and TEX headers. Texture index lines in the text block record
 * byte offsets into the binary block, so the two writers advance together. Most properties are
 * written by reflection with each value's ToString, skipping those marked McxObjIgnore.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Writer
{
    public class MobWriter : ObjectWriter
    {
        /// <summary>
        /// Source of the textures and alpha maps that are embedded when EmbedTextures is on.
        /// </summary>
        private ITextureCache _textureCache;
        /// <summary>
        /// Text writer for the OBJ block. It and the next two fields are reset at the start of each
        /// WriteFormat call and shared by every helper, so two writes on one instance must not
        /// overlap.
        /// </summary>
        private StreamWriter _objectWriter;
        /// <summary>
        /// Binary writer for the TEX block; its stream position is the offset that texture index
        /// lines refer to.
        /// </summary>
        private BinaryWriter _textureWriter;
        private ObjectModel _objectModel;

        public MobWriter(ITextureCache textureCache) : base(["mob"], ["ModelConverterX Object"], [ShortFormat.MOB], new MultipleRepresentationSupport[1])
        {
            _textureCache = textureCache;
        }

        /// <summary>
        /// The filename and the format argument are only used at the end; everything is built in
        /// memory first, so an exception thrown while writing (for example an unsupported transform
        /// item) leaves before PackData runs.
        /// </summary>
        protected override void WriteFormat(string filename, ObjectModel objectModel,
                                            EvviRex.Interfaces.Interfaces.ShortFormat format)
        {
            MemoryStream ms = new MemoryStream();
            _objectWriter = new StreamWriter(ms);

            MemoryStream textureMs = new MemoryStream();
            _textureWriter = new BinaryWriter(textureMs);

            _objectModel = objectModel;
            // The model goes first because WriteTextureCache appends its index section to the same
            // text writer after END_OBJECT_MODEL.
            WriteObjectModel();
            WriteTextureCache();

            // Closing flushes the StreamWriter's buffer into ms; ToArray on a MemoryStream still
            // returns its contents after it is closed.
            _objectWriter.Close();
            
            // The MCX header wraps two named payloads: the text block under OBJ and the binary
            // texture data under TEX.
            BinaryPacker.PackData(filename,
                                  new BinaryPackerHeader("MCX"), new BinaryPackerHeader("OBJ"),                  ms.ToArray(),
                                  new BinaryPackerHeader("TEX"), textureMs.ToArray());
            
            ms.Close();
        }
        
        private void WriteTextureCache()
        {
            // With embedding off, neither the START/END texture section nor any binary data is
            // written, so the TEX payload is empty.
            if (ObjectWriterSettings.Default.EmbedTextures == false)
                return;

            _objectWriter.WriteLine("START_TEXTURE_CACHE");
            WriteCachedTextures();
            WriteAlphaOverwrites();
            _objectWriter.WriteLine("END_TEXTURE_CACHE");
        }

        private void WriteAlphaOverwrites()
        {
            // Each entry maps a key to a list of alpha maps. The index line records the list size,
            // the byte length of the first map and the TEX offset where the maps begin; a reader
            // stepping by that length assumes every map in the list has the same size.
            var overwrites = _textureCache.GetAlphaOverwriteData();
            foreach (var overwrite in overwrites)
            {
                List<byte[]> alphaMaps = overwrite.Value;
                
                // alphaMaps[0] needs at least one map in the list; an empty list throws here.
                _objectWriter.WriteLine($"AlphaOverwrite {overwrite.Key};{alphaMaps.Count};{alphaMaps[0].Length};{_textureWriter.BaseStream.Position}");

                // Maps are written back to back with no separators, so their positions follow from
                // the offset and the length written above.
                foreach (var map in alphaMaps)
                {
                    _textureWriter.Write(map);
                }
            }
        }

        private void WriteCachedTextures()
        {
            var cachedTextures = _textureCache.GetCachedTextures();
            foreach (var texture in cachedTextures) {
                ITextureImage tex = texture.Value;
                // The offset is taken before any mip is written. For example, if the first
                // texture's mips total 1000 bytes, the next texture line gets offset 1000 (plus
                // any alpha data written earlier, which is none, since textures come first).
                _objectWriter.WriteLine($"Texture {texture.Key};{tex.Width};{tex.Height};{tex.NumberOfMips};{_textureWriter.BaseStream.Position}");
                
                // Mip levels are written from level 0 upward, back to back; the line carries no
                // per-mip sizes, so a reader has to derive them from width, height and mip count.
                for (int i = 0; i < tex.NumberOfMips; i++)
                {
                    _textureWriter.Write(tex.GetMipData(i));
                }
                
            }
        }

        private void WriteObjectModel()
        {
            _objectWriter.WriteLine("MCX_OBJECT");
            // Materials are written before the model so that nodes can refer to a material by its
            // index in this list.
            WriteMaterials(_objectModel.MaterialList);
            _objectWriter.WriteLine("START_OBJECT_MODEL");
            PropertyInfo[] propertyInfos = _objectModel.GetType().GetProperties();
            foreach (PropertyInfo prop in propertyInfos)
            {
                // Each remaining property becomes one or more lines of the form "Name value".
                // Liveries and IkChainList repeat their name once per item, so an empty list
                // produces no line at all.
                if (!prop.IsDefined(typeof(McxObjIgnore), true)) //do not write properties only used to save settings
                { 
                    if (prop.PropertyType == typeof(SeasonSettings))
                    {
                        _objectWriter.WriteLine($"{prop.Name} {_objectModel.SeasonSettings.GetSettingsString()}");
                    }
                    else if (prop.Name == "Liveries")
                    {
                        foreach (string item in _objectModel.Liveries)
                        {
                            _objectWriter.WriteLine($"Liveries {item}");
                        }
                    }
                    else if (prop.Name == "IkChainList")
                    {
                        foreach (IKChain chain in _objectModel.IkChainList)
                        {
                            _objectWriter.WriteLine($"IkChainList {chain.Name};{chain.StartBone};{chain.EndBone}");
                        }
                    }
                    else if (prop.Name == "OverrideBoundingBox")
                    {
                        // The three-section format picks the positive, negative or zero pattern.
                        // 1.5 becomes +001.500000, -2.25 becomes -002.250000 and 0 becomes
                        // +000.000000. The current culture supplies the decimal separator.
                        _objectWriter.WriteLine($"{prop.Name} {_objectModel.OverrideBoundingBox.Min.X:+000.000000;-000.000000;+000.000000};{_objectModel.OverrideBoundingBox.Min.Y:+000.000000;-000.000000;+000.000000};{_objectModel.OverrideBoundingBox.Min.Z:+000.000000;-000.000000;+000.000000};" +
                                                              $"{_objectModel.OverrideBoundingBox.Max.X:+000.000000;-000.000000;+000.000000};{_objectModel.OverrideBoundingBox.Max.Y:+000.000000;-000.000000;+000.000000};{_objectModel.OverrideBoundingBox.Max.Z:+000.000000;-000.000000;+000.000000}");
                    }
                    else 
                    {
                        // Fallback uses ToString through interpolation; a null value yields the
                        // name followed by a single space and nothing else.
                        var propValue = prop.GetValue(_objectModel);
                        _objectWriter.WriteLine($"{prop.Name} {propValue}");
                    }
                }
            }

            // Every ObjectTag value is checked, but only tags that return a non-null value get a
            // "Tag name;value" line.
            foreach (ObjectTag tag in Enum.GetValues<ObjectTag>())
            {
                var tagValue = _objectModel.GetTag(tag);
                if (tagValue != null)
                    _objectWriter.WriteLine($"Tag {tag};{tagValue}");
            }

            // The node tree is written depth-first from the root, after all model-level lines.
            WriteNode(_objectModel.RootNode, "ROOT_NODE");
            _objectWriter.WriteLine("END_OBJECT_MODEL");
        }

        /// <summary>
        /// Writes one node between START_&lt;text&gt; and END_&lt;text&gt;, with the node's runtime
        /// type name on the start line. It writes properties first, then transform items, then mesh
        /// data for model parts, then each child recursively as CHILD_NODE, so nesting depth in the
        /// text mirrors the tree.
        /// </summary>
        private void WriteNode(SceneGraphNode node, string text)
        {
            string namePrefix = node.GetType().Name;
            _objectWriter.WriteLine("START_" + text + " " + namePrefix);
            PropertyInfo[] propInfos = node.GetType().GetProperties();
            foreach (PropertyInfo prop in propInfos)
            {
                if (!prop.IsDefined(typeof(McxObjIgnore), true)) //do not write properties only used to save setings
                {
                    if (prop.PropertyType == typeof(Material))
                    {
                        // The material is stored as its position in MaterialList; IndexOf gives -1
                        // when the material is not in that list, including when it is null.
                        int index = _objectModel.MaterialList.IndexOf((Material) prop.GetValue(node));
                        _objectWriter.WriteLine($"{prop.Name} {index}");
                    }
                    else if (prop.PropertyType == typeof(List<Triangle>))
                    {
                        List<Triangle> triangles = (List<Triangle>) prop.GetValue(node);
                        if (triangles != null)
                        {
                            // Each triangle takes three lines, one per vertex, each with position
                            // X;Y;Z followed by normal X;Y;Z. A null list writes nothing.
                            _objectWriter.WriteLine($"TriangleList {triangles.Count}");
                            foreach (Triangle triangle in triangles)
                            {
                                for (int i = 0; i < 3; i++)
                                {
                                    Geometry.Vertex vertex = triangle.Vertices[i];
                                    _objectWriter.WriteLine(
                                        $"{vertex.Coor.X:+000.000000;-000.000000;+000.000000};{vertex.Coor.Y:+000.000000;-000.000000;+000.000000};{vertex.Coor.Z:+000.000000;-000.000000;+000.000000};" +
                                        $"{vertex.Normal.X:+000.000000;-000.000000;+000.000000};{vertex.Normal.Y:+000.000000;-000.000000;+000.000000};{vertex.Normal.Z:+000.000000;-000.000000;+000.000000}");
                                }
                            }
                        }
                    }
                    else if (prop.PropertyType == typeof(IKConstraints))
                    {
                        // The cast assumes only Bone nodes expose a property of type
                        // IKConstraints; any other node type with such a property throws
                        // InvalidCastException.
                        IKConstraints? ikConstraints = ((Bone)node).InverseKinematicConstraints;
                        if (ikConstraints != null){
                            _objectWriter.WriteLine($"InverseKinematicConstraints");
                            // The six constraint lines follow a fixed order: X, Y and Z
                            // translation, then X, Y and Z rotation.
                            WriteIkConstraint(ikConstraints.XTrans);
                            WriteIkConstraint(ikConstraints.YTrans);
                            WriteIkConstraint(ikConstraints.ZTrans);
                            WriteIkConstraint(ikConstraints.XRot);
                            WriteIkConstraint(ikConstraints.YRot);
                            WriteIkConstraint(ikConstraints.ZRot);
                        }
                    }else
                    {
                        var propValue = prop.GetValue(node);
                        _objectWriter.WriteLine($"{prop.Name} {propValue}");
                    }
                }
            }

            WriteTransformItems(node);
            
            if (node is ModelPart part)
            {
                // ModelPart is passed where a MeshPart is expected, so geometry comes from the
                // MeshPart arrays; bone pose matrices follow it.
                WriteGeometry(part);
                WriteBonePoseMatrices(part);
            }

            foreach (SceneGraphNode t in node.Children)
            {
                WriteNode(t, "CHILD_NODE");
            }

            _objectWriter.WriteLine("END_" + text);
        }

        private void WriteIkConstraint(IKJointConstraint constraint)
        {
            // Writes one space-separated line of Active, Limited, LowerLimit and UpperLimit, each
            // using its default ToString.
            _objectWriter.WriteLine($"{constraint.Active} {constraint.Limited} {constraint.LowerLimit} {constraint.UpperLimit}");
        }
        
        private void WriteBonePoseMatrices(ModelPart part)
        {
            IEnumerable<int> boneIndices = part.GetBonePoseIndices();
            foreach (int boneIndex in boneIndices)
            {
                Transformation transformation = part.GetBonePoseTransformation(boneIndex);
                // The bone index is part of the title line, so each pose block is self-identifying
                // regardless of order.
                WriteTransformation(transformation, $"BonePoseTransformation {boneIndex}");
            }
        }
        
        private void WriteTransformItems(SceneGraphNode node)
        {
            // Items are written in list order, since transform order matters when they are
            // combined; any item that is neither a Transformation nor an Animation aborts the
            // whole write.
            foreach (ITransformItem item in node.TransformItems)
            {
                if (item is Transformation transformation)
                {
                    WriteTransformation(transformation, "TransformItems Transformation");
                }
                else if (item is Animation animation)
                {
                    WriteAnimation(animation);
                }
                else
                {
                    throw new NotSupportedException($"{item.GetType()} is not supported yet");
                }
            }
        }
        
        private void WriteTransformation(Transformation transformation, string title)
        {
            _objectWriter.WriteLine(title);
            double[,] transMat = transformation.Matrix.Data;
            // Writes Data[row, 0..3] for each of the 4 rows, so the matrix is stored row by row as
            // four space-separated values per line.
            for (int row = 0; row < 4; row++)
            {
                _objectWriter.WriteLine($"{transMat[row,0]:+000.000000;-000.000000;+000.000000} {transMat[row,1]:+000.000000;-000.000000;+000.000000} {transMat[row,2]:+000.000000;-000.000000;+000.000000} {transMat[row,3]:+000.000000;-000.000000;+000.000000}");
            }
        }
        
        private void WriteAnimation(Animation animation)
        {
            _objectWriter.WriteLine("TransformItems Animation");
            _objectWriter.WriteLine($"{animation.Name}");
            _objectWriter.WriteLine($"{animation.Type}");
            // The key count line lets a reader know how many key lines follow before the next
            // section.
            _objectWriter.WriteLine($"{animation.Keys.Count}");
            foreach (AnimationKey key in animation.Keys)
            {
                if (key is AnimationKeyTranslation transKey)
                {
                    _objectWriter.WriteLine($"{transKey.Time:+000.000000} {transKey.X:+000.000000;-000.000000;+000.000000} {transKey.Y:+000.000000;-000.000000;+000.000000} {transKey.Z:+000.000000;-000.000000;+000.000000}");
                }
                else if (key is AnimationKeyRotation rotKey)
                {
                    // Rotation keys carry five values (time and quaternion X, Y, Z, W), while
                    // translation and scale keys carry four.
                    _objectWriter.WriteLine($"{rotKey.Time:+000.000000} {rotKey.QX:+000.000000;-000.000000;+000.000000} {rotKey.QY:+000.000000;-000.000000;+000.000000} {rotKey.QZ:+000.000000;-000.000000;+000.000000} {rotKey.QW:+000.000000;-000.000000;+000.000000}");
                }
                else if (key is AnimationKeyScale scaleKey)
                {
                    _objectWriter.WriteLine($"{scaleKey.Time:+000.000000} {scaleKey.X:+000.000000;-000.000000;+000.000000} {scaleKey.Y:+000.000000;-000.000000;+000.000000} {scaleKey.Z:+000.000000;-000.000000;+000.000000}");
                }
                else
                {
                    throw new NotSupportedException("Key type is not supported");
                }
            }
        }

        private void WriteGeometry(MeshPart part)
        {
            float[] positions = part.PositionArray;
            float[] normals = part.NormalArray;
            float[] textureCorrdinates = part.TextureCoordinateArray;
            float[]? textureCorrdinates2 = part.TextureCoordinate2Array;
            float[]? colors = part.ColorArray;
            int[]? boneIndices = part.BoneIndexArray;
            float[]? boneWeights = part.WeightArray;
            int numVerts = part.NumberOfVertices;
            int numTris = part.NumberOfTriangles;

            // The header's three flags print as True or False and tell a reader which optional
            // columns hold real data.
            _objectWriter.WriteLine($"PART_GEOMETRY {numTris} {numVerts} {textureCorrdinates2 != null} {colors != null} {boneIndices != null}");
            // Every vertex line has the same 22 columns: 3 position, 3 normal, 2 UV, 2 second UV,
            // 4 color, 4 bone indices and 4 weights. Missing optional arrays are padded with
            // zeros. Strides are 3, 3, 2, 2, 4 and 4, so vertex 2 reads positions[6..8], UVs
            // [4..5] and colors [8..11].
            for (int i = 0; i < numVerts; i++)
            {
                // Colors use a two-section format, so zero takes the positive pattern (+0.000000).
                // Bone indices are zero-padded to three digits (5 becomes 005). Weights are read
                // whenever bone indices exist, which assumes both arrays are present together.
                _objectWriter.WriteLine( 
                    $"{positions[3 * i]:+000.000000;-000.000000;+000.000000} {positions[3 * i + 1]:+000.000000;-000.000000;+000.000000} {positions[3 * i + 2]:+000.000000;-000.000000;+000.000000} " +
                    $"{normals[3 * i]:+000.000000;-000.000000;+000.000000} {normals[3 * i + 1]:+000.000000;-000.000000;+000.000000} {normals[3 * i + 2]:+000.000000;-000.000000;+000.000000} " +
                    $"{textureCorrdinates[2 * i]:+000.000000;-000.000000;+000.000000} {textureCorrdinates[2 * i + 1]:+000.000000;-000.000000;+000.000000} " +
                    $"{(textureCorrdinates2 != null? $"{textureCorrdinates2[2 * i]:+000.000000;-000.000000;+000.000000} {textureCorrdinates2[2 * i + 1]:+000.000000;-000.000000;+000.000000} " : "+000.000000 +000.000000 ")}" +
                    $"{(colors != null? $"{colors[4 * i]:+0.000000;-0.000000} {colors[4 * i + 1]:+0.000000;-0.000000} {colors[4 * i + 2]:+0.000000;-0.000000} {colors[4 * i + 3]:+0.000000;-0.000000} " : "+0.000000 +0.000000 +0.000000 +0.000000 ")}" +
                    $"{(boneIndices != null? $"{boneIndices[4 * i]:000} {boneIndices[4 * i + 1]:000} {boneIndices[4 * i + 2]:000} {boneIndices[4 * i + 3]:000} {boneWeights[4 * i]:0.000000} {boneWeights[4 * i + 1]:0.000000} {boneWeights[4 * i + 2]:0.000000} {boneWeights[4 * i + 3]:0.000000}" : 
                        "000 000 000 000 0.000000 0.000000 0.000000 0.000000")}");
            }
            // Triangles are stored as consecutive index triples, so triangle i uses entries 3i,
            // 3i+1 and 3i+2; there are numTris lines after the numVerts vertex lines.
            uint[] indicies = part.IndexArray;
            for (int i = 0; i < numTris; i++)
            {
                _objectWriter.WriteLine($"{indicies[i * 3]} {indicies[i * 3 + 1]} {indicies[i * 3 + 2]}");
            }
        }

        private void WriteMaterials(List<Material> materials)
        {
            _objectWriter.WriteLine("START_MATERIAL_LIST");
            // The list order defines the material indices that nodes write in place of material
            // references.
            foreach (Material m in materials)
            {
                WriteMaterial(m);
            }

            _objectWriter.WriteLine("END_MATERIAL_LIST");
        }

        private void WriteMaterial(Material material)
        {
            _objectWriter.WriteLine("START_MATERIAL");
            // Every non-ignored public property is written as "Name value" with its ToString,
            // without the special cases used for nodes and the model.
            PropertyInfo[] propInfos = material.GetType().GetProperties();
            foreach (PropertyInfo prop in propInfos)
            {
                if (!prop.IsDefined(typeof(McxObjIgnore), true)) //do not write properties only used to save setings
                {
                    var propValue = prop.GetValue(material);
                    _objectWriter.WriteLine($"{prop.Name} {propValue}");
                }
            }

            _objectWriter.WriteLine("END_MATERIAL");
        }
    }
}
