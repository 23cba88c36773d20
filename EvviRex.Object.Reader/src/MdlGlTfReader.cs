/*
 * Reads MDL files that wrap binary glTF models in a RIFF container whose 12-byte header is "RIFF",
 * a 4-byte length, then "GLTF". ReadMDL walks the top-level chunks. A "GXML" chunk supplies the
 * model GUID, name and per-LOD minimum sizes. Each "GLB\0" sub-chunk inside "GLBD" goes to the
 * shared GlTfReader and is added to the scenery. ConstructObjectModel then merges the collected
 * models into one master model, giving each child an LOD from the XML sizes. The fields carry
 * state between these steps, so every read starts through ReadStream or ReadFormat, which create a
 * fresh Scenery.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;

namespace EvviRex.Object.Reader
{
    public class MdlGlTfReader : ObjectReader
    {
        /// <summary>
        /// Reader shared by every method here; CanRead, ValidateStream, ReadStream and ReadFormat
        /// each replace it, and CleanUp closes whichever one is current.
        /// </summary>
        private BinaryReader binReader;
        private readonly GlTfReader _gltfReader;
        private Scenery scen;
        private Guid activeGuid;
        private String activeName;
        /// <summary>
        /// Holds one entry per LOD element in document order. ConstructObjectModel matches entries
        /// by index to the order in which GLB sub-chunks were read.
        /// </summary>
        private List<double> lodSizes;

        internal MdlGlTfReader(GlTfReader gltfReader) : base(true, new[] { "mdl" }, new[] { "MSFS MDL object" }, new[] { ShortFormat.MSFSGlTfModel }, new ObjectProcessorType[0], true, TextureLayoutStyle.NormalisedMultiUV)
        {
            _gltfReader = gltfReader;
        }

        #region Override Methods

        public override bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) == ".mdl")
            {
                // CanRead opens and closes its own stream. Position 8 skips "RIFF" and the length
                // field, so the four bytes read are the container type.
                binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                binReader.BaseStream.Position = 8;
                char[] hdrVersion = binReader.ReadChars(4);

                string read = new string(hdrVersion);
                binReader.Close();
                if (read == "GLTF") return true;
                else return false;
            }
            else return false;
        }

        /// <summary>
        /// Peeks at the container type 8 bytes past the current position, then restores the
        /// position so the caller's stream is left unchanged.
        /// </summary>
        public bool ValidateStream(System.IO.BinaryReader read)
        {
            binReader = read;
            long position = binReader.BaseStream.Position;
            binReader.BaseStream.Position += 8;
            char[] hdrVersion = binReader.ReadChars(4);
            binReader.BaseStream.Position = position;
            string read2 = new string(hdrVersion);
            if (read2 == "GLTF")
                return true;
            else
                return false;
        }

        public override void CleanUp()
        {
            _gltfReader.CleanUp();
            if (binReader != null)
                binReader.Close();
            binReader = null;
        }

        /// <summary>
        /// The caller must leave the stream at the start of the RIFF header; len counts from
        /// there, so the model may start at any offset.
        /// </summary>
        public ObjectModel ReadStream(System.IO.BinaryReader read, uint len)
        {
            scen = new Scenery();
            binReader = read;
            // The end bound is absolute: with the stream at 1000 and len 500, chunks are read
            // until position 1500.
            ReadMDL(binReader.BaseStream.Position + len);
            return scen.ActiveObjectModel;
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            scen = new Scenery();
            binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

            // The whole file length is the end bound, since reading starts at offset 0.
            ReadMDL(binReader.BaseStream.Length, filename, liveries);
            binReader.Close();
            return scen;
        }

        private void ParseXML(String xmlString)
        {
            // Reset for each GXML chunk. activeName is not reset, so it keeps its earlier value
            // when the name attribute is absent.
            lodSizes = new List<double>();
            activeGuid = Guid.Empty;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlString);
            XmlNode root = doc.DocumentElement;
            if (root != null)
            {
                if (root.Attributes.GetNamedItem("guid") != null)
                    activeGuid = new Guid(root.Attributes.GetNamedItem("guid").Value);

                if (root.Attributes.GetNamedItem("name") != null)
                    activeName = root.Attributes.GetNamedItem("name").Value;

                XmlNode lodsList = root.SelectSingleNode("LODS");

                if (lodsList != null)
                {
                    foreach (XmlNode lodElem in lodsList.SelectNodes("LOD"))
                    {
                        // The lower-case attribute is checked first. An LOD with neither spelling
                        // still adds 0, so indexes stay aligned with the GLB sub-chunks.
                        if (lodElem.Attributes.GetNamedItem("minSize") != null)
                            lodSizes.Add(Converter.ToDouble(lodElem.Attributes.GetNamedItem("minSize").Value, 0));
                        else if (lodElem.Attributes.GetNamedItem("MinSize") != null)
                            lodSizes.Add(Converter.ToDouble(lodElem.Attributes.GetNamedItem("MinSize").Value, 0));
                        else
                            lodSizes.Add(0);

                    }
                }

            }
        }

        #endregion Override Methods

        private void ReadMDL(long len, String filename= "", List<string> liveries = null)
        {
            // The header length field is read and ignored; the walk is bounded by the len argument
            // instead.
            string hdrRIFF = new string(binReader.ReadChars(4));
            binReader.ReadInt32();
            string hdrGLTF = new string(binReader.ReadChars(4));


            if (hdrRIFF == "RIFF" && hdrGLTF == "GLTF")
            {

                while (binReader.BaseStream.Position < len)
                {

                    string chunkIdentifier = new string(binReader.ReadChars(4));
                    int chunkLength = binReader.ReadInt32();
                    // A length beyond the remaining stream bytes stops the walk. The models read
                    // so far are still merged below.
                    if (chunkLength < 0 || chunkLength > binReader.BaseStream.Length - binReader.BaseStream.Position)
                    {
                        RaiseLogEvent($"Section {chunkIdentifier} has an invalid length of {chunkLength}", EventLogLevel.LogError);
                        break;
                    }
                    switch (chunkIdentifier)
                    {
                        case "GXML":
                            {
                                // With the ASCII encoding used by ReadFormat, each char is one
                                // byte, so exactly chunkLength bytes are consumed.
                                string xmlString = new string(binReader.ReadChars(chunkLength));
                                ParseXML(xmlString);
                                break;
                            }
                        case "GLBD":
                            {
                                // sizer counts bytes consumed inside GLBD, including the 8-byte
                                // header of each sub-chunk.
                                int sizer = 0;
                                int subLODs = 0;
                                while (sizer < chunkLength)
                                {
                                    string subChunkIdentifier = new string(binReader.ReadChars(4));
                                    int subChunkLength = binReader.ReadInt32();
                                    // A sub-chunk must fit inside what is left of GLBD. For
                                    // example, with chunkLength 100 and sizer 0, at most 92 bytes
                                    // are allowed.
                                    if (subChunkLength < 0 || subChunkLength > chunkLength - sizer - 8 || subChunkLength > binReader.BaseStream.Length - binReader.BaseStream.Position)
                                    {
                                        RaiseLogEvent($"Section {subChunkIdentifier} has an invalid length of {subChunkLength}", EventLogLevel.LogError);
                                        break;
                                    }

                                    if (subChunkIdentifier == "GLB\0")
                                    {
                                        // The sub-chunk is copied into its own MemoryStream so the
                                        // glTF reader sees a standalone GLB starting at offset 0.
                                        using (BinaryReader test = new BinaryReader(new MemoryStream(binReader.ReadBytes(Convert.ToInt32(subChunkLength)))))
                                        {
                                            ObjectModel sceneryItem = _gltfReader.ReadStream(test, filename, liveries);
                                            _gltfReader.CleanUp();
                                            // The name is the current activeName plus a running
                                            // index, so name N gives N0, N1 and so on. It relies
                                            // on a GXML chunk appearing before GLBD.
                                            sceneryItem.Name = $"{activeName}{subLODs}";
                                            scen.AddItem(sceneryItem);
                                            subLODs++;
                                        }
                                    }
                                    else binReader.ReadBytes(subChunkLength);

                                    // The 8 is the sub-chunk identifier plus its length field.
                                    sizer += subChunkLength + 8;
                                }
                                break;
                            }
                        default:
                            binReader.ReadBytes(chunkLength);
                            RaiseLogEvent($"Skipping unknown section {chunkIdentifier}", EventLogLevel.LogWarning);
                            break;
                    }
                }

                // Runs even when the walk stopped on an invalid length.
                ConstructObjectModel();
            }
            else
                RaiseLogEvent($"This is not a supported MDL file, file is of type {hdrGLTF}", EventLogLevel.LogError);
        }

        private void ConstructObjectModel()
        {
            double lodSettings = new ObjectModel3DSettingsWrapper().LODResolution;
            ObjectModel masterModel = new ObjectModel(UpAxis.Z, -999);
            masterModel.TextureLayoutStyle = TextureLayoutStyle.NormalisedMultiUV;
            masterModel.GUID = activeGuid;
            masterModel.Name = activeName;
            int lodId = 0;

            foreach (ObjectModel activeObj in scen.ObjectModelList)
            {
                
                // Stays 100 when no LOD size exists for this index, so MoveLod is then called with
                // 100 twice.
                int lodSize = 100;
                if (lodSizes != null && lodId < lodSizes.Count)
                    lodSize = LodCalculator.MinimumSizeToLOD(lodSizes[lodId], lodSettings);
                
                activeObj.MoveLod(100, lodSize);
                // Each sub-model's root node becomes a child of the single master model, which
                // carries the GXML GUID and name.
                masterModel.RootNode.AddChild(activeObj.RootNode);
                lodId++;
            }
            // Afterwards the scenery holds only the master model.
            scen.ClearItems();
            scen.AddItem(masterModel);

        }
    }

}
