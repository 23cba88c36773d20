/*
 * Reads MSFS MDL files, where a RIFF container of form type GLTF wraps embedded GLB blobs, and
 * merges them into one object model with LOD levels taken from the embedded XML. Read and
 * ReadStream both start a new scenery and call ReadMDL, which walks the chunks: GXML is parsed for
 * guid, name and LOD minimum sizes, GLBD is split into GLB containers that glTFReader turns into
 * models, and other chunks are skipped. ConstructObjectModel then pairs the n-th GLB model with
 * the n-th LOD size and merges them. The fields binReader, scen, activeGuid, activeName and
 * lodSizes carry state between these steps, so an instance reads one file at a time.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.ObjectReader
{
    public class MDLglTFReader : ISceneryReader,
        TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Private members

        /// <summary>
        /// Shared by CanRead, ValidateStream, ReadStream and Read; CleanUp closes whichever reader
        /// was stored last, including one passed in by a caller.
        /// </summary>
        private System.IO.BinaryReader binReader;

        // User data
        private ObjectModel3D.Scenery scen;
        private Guid activeGuid;
        private string activeName;
        /// <summary>
        /// One entry per LOD element of the GXML chunk, in document order; stays null when no GXML
        /// chunk was read, and then every merged part keeps LOD 100.
        /// </summary>
        private List<double> lodSizes;

        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if(EventLogMessage != null)
            {
                EventLogMessage(message, "MDLglTFReader", System.DateTime.Now, level);
            }
        }
        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Reading GLTF");
            }
        }
        #endregion

        #region ISceneryReader implementation

        /// <summary>
        /// Each instance is registered with the shared EventDistributor here and unregistered in
        /// the finalizer.
        /// </summary>
        public MDLglTFReader()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }
        ~MDLglTFReader()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }
        public bool HasParentReader()
        {
            return true;
        }

        public string[] GetExtension()
        {
            return new string[]{"mdl"};
        }
        public string[] GetDescription()
        {
            return new string[]{"MSFS MDL object"};
        }

        /// <summary>
        /// In a RIFF file, bytes 0-3 are "RIFF", 4-7 the size and 8-11 the form type, so only the
        /// form type is checked. The reader opened here is closed before returning.
        /// </summary>
        public bool CanRead(string filename)
        {
            if(Path.GetExtension(filename.ToLower()) == ".mdl")
            {
                // test for GLTF
                binReader = new BinaryReader(new FileInfo(filename)
                    .Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                binReader.BaseStream.Position = 8;
                string fileType = new string(binReader.ReadChars(4));
                binReader.Close();
                if(fileType == "GLTF")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Peeks at the form type 8 bytes past the current position and restores the position, so
        /// the same stream can then go to ReadStream starting at the RIFF header.
        /// </summary>
        public bool ValidateStream(BinaryReader read)
        {
            binReader = read;
            long pos = binReader.BaseStream.Position;
            binReader.BaseStream.Position += 8;
            string fileType = new string(binReader.ReadChars(4));
            binReader.BaseStream.Position = pos;
            if(fileType == "GLTF")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void CleanUp()
        {
            if(binReader != null)
            {
                binReader.Close();
            }
            binReader = null;
        }

        /// <summary>
        /// len counts bytes from the current position, so ReadMDL gets the absolute end position.
        /// The caller's reader is not closed here.
        /// </summary>
        public ObjectModel3D.ObjectModel ReadStream(BinaryReader read, uint len)
        {
            scen = new Scenery();
            this.binReader = read;
            ReadMDL(binReader.BaseStream.Position + len);
            return scen.ActiveObjectModel;
        }

        public ObjectModel3D.Scenery Read(string filename)
        {
            this.RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.Info);
            this.RaiseProgressEvent(0.0);

            scen = new Scenery();

            // The whole file is read, so the stream length is the end position.
            binReader = new BinaryReader(new FileInfo(filename)
                .Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            ReadMDL(binReader.BaseStream.Length, filename);
            binReader.Close();

            // If the file was not a supported MDL, the list is empty and this loop does nothing.
            foreach (ObjectModel om in scen.ObjectModelList)
            {
                om.CleanUp();
                om.FilePath = filename;
                om.DisallowAnimationExport = om.HasComplexAnimations();
            }

            this.RaiseLogEvent("Finished reading objects", EventLogLevel.Info);
            this.RaiseProgressEvent(1.0);

            return scen;
        }
        /// <summary>
        /// Resets lodSizes and the guid before parsing, but activeName keeps its old value if the
        /// root has no name attribute.
        /// </summary>
        private void ParseXML(string xmlString)
        {
            lodSizes = new List<double>();
            activeGuid = Guid.Empty;

            System.Xml.XmlDocument xmlStruct = new System.Xml.XmlDocument();
            // With no resolver, external DTDs or entities referenced by the XML are not fetched.
            xmlStruct.XmlResolver = null;
            xmlStruct.LoadXml(xmlString);
            System.Xml.XmlNode node = xmlStruct.DocumentElement;
            if(node != null)
            {
                if(node.Attributes.GetNamedItem("guid") != null)
                {
                    // The Guid constructor throws on a malformed guid string, which aborts the
                    // whole read.
                    activeGuid = new Guid(node.Attributes.GetNamedItem("guid").Value);
                }
                if (node.Attributes.GetNamedItem("name") != null)
                {
                    activeName = node.Attributes.GetNamedItem("name").Value;
                }

                System.Xml.XmlNode lodsNode = node.SelectSingleNode("LODS");
                if(lodsNode != null)
                {
                    foreach(System.Xml.XmlNode n in lodsNode.SelectNodes("LOD"))
                    {
                        // Both spellings of the attribute are accepted; an LOD with neither still
                        // adds 0.0 so list positions stay aligned with GLB order.
                        if(n.Attributes.GetNamedItem("minSize") != null)
                        {
                            lodSizes.Add(Converter.ToDouble(n.Attributes.GetNamedItem("minSize").Value, 0.0));
                        }
                        else if(n.Attributes.GetNamedItem("MinSize") != null)
                        {
                            lodSizes.Add(Converter.ToDouble(n.Attributes.GetNamedItem("MinSize").Value, 0.0));
                        }
                        else
                        {
                            lodSizes.Add(0.0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// len is the absolute stream position where the MDL data ends. The 12-byte RIFF header is
        /// read first; its size field is not used.
        /// </summary>
        private void ReadMDL(long len, string filename="")
        {
            string header = new string(binReader.ReadChars(4));
            int size = binReader.ReadInt32();
            string fileType = new string(binReader.ReadChars(4));

            if (header == "RIFF" && fileType == "GLTF")
            {
                // Read chunks
                while (binReader.BaseStream.Position < len)
                {
                    // Each chunk is a 4-character id and a 32-bit length, followed directly by the
                    // payload with no padding.
                    string sectionType = new string(binReader.ReadChars(4));
                    Int32 sectionLen = binReader.ReadInt32();
                    if (sectionLen < 0)
                    {
                        throw new InvalidDataException(string.Format("Invalid length {0} for section {1}", sectionLen, sectionType));
                    }

                    switch (sectionType)
                    {
                        case "GXML":
                            string xmlString = new string(binReader.ReadChars(sectionLen));
                            this.ParseXML(xmlString);
                            break;
                        case "GLBD":
                            // Read GLB containers
                            Int32 dataLenRead = 0;
                            Int32 glbCounter = 0;
                            // dataLenRead counts the 8-byte header plus payload of each container.
                            // Example: sectionLen 100, first glbLen 40 passes since 40 <= 100-0-8
                            // = 92, dataLenRead becomes 48, and the next glbLen may be at most 44.
                            while (dataLenRead < sectionLen)
                            {
                                string glbHeader = new string(binReader.ReadChars(4));
                                Int32 glbLen = binReader.ReadInt32();
                                if (glbLen < 0 || glbLen > sectionLen - dataLenRead - 8)
                                {
                                    throw new InvalidDataException(string.Format("Invalid GLB length {0}", glbLen));
                                }
                                if (glbHeader == "GLB\0")
                                {
                                    // Copying the blob into a memory stream keeps glTFReader from
                                    // reading past this container.
                                    using (BinaryReader reader2 = new BinaryReader(new MemoryStream(binReader.ReadBytes(Convert.ToInt32(glbLen)))))
                                    {
                                        glTFReader rdr = new glTFReader();
                                        ObjectModel3D.ObjectModel om = rdr.ReadStream(reader2, filename);
                                        rdr.CleanUp();
                                        // Names come from the XML name plus the GLB index, for
                                        // example "Bridge0" and "Bridge1"; if GXML comes after
                                        // GLBD, activeName is still unset here.
                                        om.Name = string.Format("{0}{1}", activeName, glbCounter);
                                        scen.AddItem(om);
                                        glbCounter++;
                                    }
                                }
                                else
                                {
                                    // Containers with another header are skipped, and they do not
                                    // advance glbCounter.
                                    binReader.ReadBytes(glbLen);
                                }
                                dataLenRead += glbLen + 8;
                            }
                            break;
                        default:
                            binReader.ReadBytes(sectionLen);
                            this.RaiseLogEvent(string.Format("Skipping unknown section {0}", sectionType), EventLogLevel.Warning);
                            break;
                    }
                }

                // Construct final ObjectModel
                ConstructObjectModel();
            }
            else
            {
                this.RaiseLogEvent("This is not a supported MDL file, file is of type " + fileType, EventLogLevel.Error);
            }
        }
        /// <summary>
        /// Merges all models in the scenery into one Y-up model with the AFS PBR layout, taking
        /// guid and name from the GXML chunk.
        /// </summary>
        private void ConstructObjectModel()
        {
            // Get the user's LOD resolution setting.
            ObjectModel3DSettingsWrapper om3dSettings = new ObjectModel3DSettingsWrapper();
            double LODResolution = om3dSettings.LODResolution;

            ObjectModel om = new ObjectModel(UpAxis.Y, -999);
            om.PBRLayoutStyle = PBRLayoutStyle.AFS;
            om.GUID = this.activeGuid;
            om.Name = this.activeName;

            int counter = 0;
            foreach (ObjectModel toMerge in scen.ObjectModelList)
            {
                // Each GLB model is taken to hold its content at LOD 100, which MoveLOD relabels.
                // Example: with lodSizes [4, 2] and three models, the first two get
                // MinimumSizeToLOD of 4 and 2 at the user's resolution, and the third stays at
                // 100.
                int LOD = 100;
                if (this.lodSizes != null && counter < this.lodSizes.Count)
                {
                    LOD = LODCalculator.MinimumSizeToLOD(lodSizes[counter], LODResolution);
                }
                toMerge.MoveLOD(100, LOD);
                // Root nodes are attached as children in GLB order.
                om.RootNode.AddChild(toMerge.RootNode);
                counter++;
            }
            // Attach point names may repeat across the merged parts, so they are made unique after
            // all children are added.
            om.MakeAttachpointNamesUnique();

            // Replaces the per-GLB parts with the merged model, so the scenery then holds exactly
            // one model.
            scen.ClearItems();
            scen.AddItem(om);
        }
        #endregion
    }
}
