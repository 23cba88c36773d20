/*
 * Reads RIFF containers tagged GLTF. Their chunks hold an XML description (GXML) and one or more
 * embedded binary glTF objects (GLBD), each plain or zstd-compressed. ReadFormat opens a file and
 * ReadStream takes a caller's reader positioned at the container start; both build a fresh Scenery
 * and run ReadMdl up to an end offset. Each embedded object goes through the shared GlTfReader and
 * is added to the Scenery. ConstructObjectModel then folds them all under one common root,
 * assigning LOD sizes parsed from the XML. The guid, name and LOD list are fields set during the
 * chunk walk and read afterwards.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Xml;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using ZstdSharp;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader.Mdl_Bgl
{
    public class MdlGlTfReader : ObjectReader
    {

        #region Objects and variables

        /// <summary>
        /// Reader for the current container; CanRead, ValidateStream, ReadStream and ReadFormat
        /// each replace it, and CleanUp closes whichever one set it last.
        /// </summary>
        private BinaryReader _binReader;
        private readonly GlTfReader _gltfReader;
        private Scenery _scenery;
        private Guid _activeGuid;
        private string _activeName;
        /// <summary>
        /// Minimum sizes from the XML LOD entries in document order; entry i is paired with the
        /// i-th object added to the scenery.
        /// </summary>
        private List<int> _lodSizes;
        /// <summary>
        /// Index of the next embedded object; it becomes the suffix of object names and also
        /// advances for skipped objects, so names keep their position in the chunk.
        /// </summary>
        private int _objectCount;

        #endregion

        #region Constructors, destructors, etc.

        internal MdlGlTfReader(GlTfReader gltfReader) : base(true, new[] { "mdl" }, new[] { "MSFS MDL object" },
            new[] { ShortFormat.MDL_GLTF },
            new[] { ObjectProcessorType.VerticalFlipDdsTextureMapping }, true,
            TextureLayoutStyle.MSFS, false, false)
        {
            _gltfReader = gltfReader;
            _gltfReader.ReadOnlyTextureName = true;
        }

        #endregion

        #region Reading

        public override bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) != ".mdl")
            {
                return false;
            }

            // Only the four-character tag at offset 8 is compared; the RIFF tag and size before it
            // are not checked here. A file shorter than 12 bytes yields fewer characters and fails
            // the comparison.
            _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
            _binReader.BaseStream.Position = 8;
            var formatname = new string(_binReader.ReadChars(4));
            _binReader.Close();
            return formatname == "GLTF";
        }

        public bool ValidateStream(BinaryReader read)
        {
            _binReader = read;
            // Peeks the same tag as CanRead but relative to the current position, then restores
            // that position so another probe or the real read starts at the same offset.
            var start = _binReader.BaseStream.Position;
            _binReader.BaseStream.Position += 8;
            var key = new string(_binReader.ReadChars(4));
            _binReader.BaseStream.Position = start;
            return key == "GLTF";
        }

        internal override void CleanUp()
        {
            _gltfReader.CleanUp();
            // Closes whatever reader was last assigned, including one passed in through ReadStream
            // or ValidateStream.
            _binReader?.Close();
            _binReader = null;
        }


        public ObjectModel ReadStream(BinaryReader read, uint len)
        {
            _scenery = new Scenery();
            _binReader = read;
            // The end offset is absolute: with the stream at 1000 and len 500, chunks are read
            // until position 1500.
            ReadMdl(_binReader.BaseStream.Position + len);
            return _scenery.ActiveObjectModel;
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            _scenery = new Scenery();

            _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                System.Text.Encoding.ASCII);
            ReadMdl(_binReader.BaseStream.Length, filename, liveries);
            _binReader.Close();
            return _scenery;
        }

        private void ParseXml(string xmlString)
        {
            // The LOD list and guid are reset on each call, so a later GXML chunk replaces them;
            // the name keeps its previous value if the new element has no name attribute.
            _lodSizes = new List<int>();
            _activeGuid = Guid.Empty;
            var doc = new XmlDocument();
            doc.LoadXml(xmlString);
            var objNode = doc.DocumentElement;

            if (objNode != null)
            {
                if (objNode.Attributes?.GetNamedItem("guid") != null)
                {
                   // new Guid throws FormatException when the attribute text is not a valid guid.
                   _activeGuid = new Guid(objNode.Attributes.GetNamedItem("guid").Value);
                }

                if (objNode.Attributes?.GetNamedItem("name") != null)
                {
                    _activeName = objNode.Attributes.GetNamedItem("name").Value;
                }

                var lodSection = objNode.SelectSingleNode("LODS");
                if (lodSection != null)
                {
                    foreach (XmlNode node in lodSection.SelectNodes("LOD"))
                    {
                        // Both minSize and MinSize spellings are accepted, and an LOD with neither
                        // still gets an entry of 0, keeping positions aligned with objects.
                        if (node.Attributes?.GetNamedItem("minSize") != null)
                        {
                            _lodSizes.Add(Convert.ToInt32(Converter.ToDouble(node.Attributes.GetNamedItem("minSize").Value, 0, true)));
                        }
                        else if (node.Attributes?.GetNamedItem("MinSize") != null)
                        {
                            _lodSizes.Add(Convert.ToInt32(Converter.ToDouble(node.Attributes.GetNamedItem("MinSize").Value, 0, true)));
                        }
                        else
                        {
                            _lodSizes.Add(0);
                        }
                    }
                }
            }
        }

        private void ReadMdl(long len, string filename = "", List<string> liveries = null)
        {
            // Header layout: four-character chunk id, a 32-bit size that is read and ignored, then
            // the four-character format tag.
            var chunk = new string(_binReader.ReadChars(4));
            _binReader.ReadInt32();
            var format = new string(_binReader.ReadChars(4));

            if (chunk == "RIFF" && format == "GLTF")
            {
                // Each chunk is a four-character key and a 32-bit size followed by that many
                // payload bytes; the loop stops once the position reaches len.
                while (_binReader.BaseStream.Position < len)
                {
                    var key = new string(_binReader.ReadChars(4));
                    var size = _binReader.ReadInt32();

                    switch (key)
                    {
                        case "GXML":
                        {
                            // GXML has to come before GLBD for object names to use this XML's
                            // name, because names are built while the objects are read.
                            string xml = new string(_binReader.ReadChars(size));
                            ParseXml(xml);
                            break;
                        }

                        case "GLBD":
                        {
                            var bytesRead = 0;
                            _objectCount = 0;
                            // Objects inside GLBD are sub-chunks of key, size and payload, each
                            // advancing bytesRead by its size plus the 8 header bytes. For
                            // example, objects of 100 and 50 bytes give 108 and then 166, ending
                            // the loop when size is 166.
                            while (bytesRead< size)
                            {
                                var objectKey = new string(_binReader.ReadChars(4));
                                var objectSize = _binReader.ReadInt32();
                                // The plain key is three letters padded with a null character.
                                if (objectKey == "GLB" +'\u0000')
                                {
                                    var binReader = new BinaryReader(new MemoryStream(_binReader.ReadBytes(objectSize)));
                                    AddBinaryGlTfToScenery(binReader, filename, liveries);
                                    binReader.Close();
                                }
                                else if (objectKey == "GLBZ")
                                {
                                    // For GLBZ the first 4 payload bytes hold the uncompressed
                                    // length, so the compressed data is objectSize minus 4.
                                    var uncompressedSize = _binReader.ReadInt32();
                                    // Rejects a negative length or one above the runtime's largest
                                    // byte array length. Also rejects a payload too short to hold
                                    // the length field, or compressed data running past the end of
                                    // the stream.
                                    if (uncompressedSize < 0 || uncompressedSize > 0x7FFFFFC7 || objectSize < 4 ||
                                        objectSize - 4 > _binReader.BaseStream.Length - _binReader.BaseStream.Position)
                                    {
                                        throw new InvalidDataException($"Invalid size for compressed object {_objectCount}");
                                    }
                                    var uncompressedData = new byte[uncompressedSize];
                                    var compressedData = _binReader.ReadBytes(objectSize - 4);
                                    var dataToDecompress = compressedData.Length;
                                    var success = false;
                                    var actualSize = 0;
                                    var dec = new ZstdSharp.Decompressor();
                                    // Decompression is tried with the full compressed length, then
                                    // with one, two and three trailing bytes dropped. The first
                                    // attempt that does not throw wins, and its returned size
                                    // bounds the data handed on.
                                    for (int i = 0; i < 4; i++)
                                    {
                                        try
                                        {
                                            actualSize = dec.Unwrap(compressedData, 0, dataToDecompress - i,
                                                uncompressedData, 0, uncompressedSize);
                                            success = true;
                                        }
                                        catch
                                        {
                                            continue;
                                        }
                                        break;
                                    }

                                    if (success)
                                    {
                                        var binReader = new BinaryReader(new MemoryStream(uncompressedData, 0, actualSize));
                                        AddBinaryGlTfToScenery(binReader, filename, liveries);
                                        binReader.Close();
                                    }
                                    else
                                    {
                                        // A failed object is skipped but still advances the
                                        // counter, so later objects keep their position-based
                                        // names.
                                        RaiseLogEvent($"Failed to decompress object {_objectCount}, skipping object", EventLogLevel.Information);
                                        _objectCount += 1;
                                    }
                                }
                                else
                                {
                                    // Objects with any other key are skipped by their declared
                                    // size.
                                    _binReader.ReadBytes(objectSize);
                                }
                                bytesRead += (objectSize + 8);
                            }
                            break;
                        }
                        default:
                        {
                            _binReader.ReadBytes(size);
                            RaiseLogEvent("Skipping unknown section " + key, EventLogLevel.Information);
                            break;
                        }
                    }
                }
                // Runs even when no GLBD chunk was found, producing a root model with no children.
                ConstructObjectModel();
            }
            else
            {
                RaiseLogEvent("This is not a supported MDL file, file is of type " + format, EventLogLevel.Error);
            }
        }

        private void AddBinaryGlTfToScenery(BinaryReader reader, string filename, List<string> liveries)
        {
            var objectModel = _gltfReader.ReadStream(reader, filename, liveries);
            // CleanUp runs after every object, before the next one reuses the same glTF reader.
            _gltfReader.CleanUp();
            // With the name "Hangar" the first object becomes "Hangar0" and the second "Hangar1";
            // a null name gives "0" and "1".
            objectModel.Name = $"{_activeName}{_objectCount}";
            _scenery.AddItem(objectModel);
            _objectCount += 1;
        }

        private void ConstructObjectModel()
        {
            // The combined model is right-handed Y-up with MSFS texture layout; its guid and name
            // come from the last parsed XML, and a null name becomes empty.
            ObjectModel om = new ObjectModel(UpAxis.RightHandedYUp, -999){ TextureLayoutStyle = TextureLayoutStyle.MSFS, Guid = _activeGuid, Name = _activeName ?? string.Empty};
            var index = 0;
            foreach (var nodeOm in _scenery.ObjectModelList)
            {
                var minSize = 100;
                // LOD sizes apply only when the XML lists two or more; with zero or one, every
                // object keeps 100 as its minimum size.
                if (_lodSizes != null && _lodSizes.Count > 1)
                {
                    // Object i reads LOD entry i, so the XML must list at least as many LODs as
                    // there are objects.
                    minSize = LodCalculator.MinimumSizeToLod(_lodSizes[index]);
                }
                nodeOm.MoveLod(100, minSize);
                om.RootNode.AddChild(nodeOm.RootNode);
                // Each iteration overwrites the flag, so the last object's value is kept.
                om.PerformDdsVerticalFlip = nodeOm.PerformDdsVerticalFlip;
                index += 1;
            }

            // The individual models are removed, leaving the combined model as the scenery's only
            // item.
            _scenery.ClearItems();
            _scenery.AddItem(om);
        }

        #endregion
    }
}
