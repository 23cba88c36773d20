/*
 * Loads glTF model data from either a binary GLB container or a JSON text file, and hands the JSON
 * text to ProcessGlTf. Each binary buffer is kept as a BinaryReader in the shared _buffers list,
 * whose order matches buffer indices in the JSON: the GLB binary chunk, when present, is added
 * first, then ProcessBuffer appends one reader per uri-based buffer. SaveBufferViewImage later
 * seeks within those readers to copy image bytes into the temporary folder. CloseBuffers releases
 * every reader in the list once processing is done.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;

namespace EvviRex.Object.Reader
{
    #region glTFReader implementation
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// Copies the bytes of one buffer view into a file named name inside the temporary folder.
        /// A missing byteOffset means the view starts at byte 0 of its buffer.
        /// </summary>
        private void SaveBufferViewImage(int index, string name)
        {
            dynamic bufferView = _glTf.bufferViews[index];
            int bufferIndex = (int)bufferView.buffer;
            int start = 0;
            if (bufferView.byteOffset != null)
            {
                start = (int)bufferView.byteOffset;
            }            
            int length = (int)bufferView.byteLength;
            // The reader is shared, so its position is set explicitly before each read instead of
            // relying on where an earlier read left it.
            _buffers[bufferIndex].BaseStream.Position = start;
            string tempFolder = TempFolder.TempFolderPath("");
            TempFolder.EnsureExists("", false);
            string imagePath = Path.Combine(tempFolder, name);
            // Stops a name containing path segments from placing the file outside the temporary
            // folder. The error is logged and no file is written.
            if (!IsInsideFolder(tempFolder, imagePath))
            {
                RaiseLogEvent("Image name " + name + " does not resolve to a location in the temporary folder", EventLogLevel.Error);
                return;
            }
            BinaryWriter writer = new BinaryWriter(File.Create(imagePath));
            writer.Write(_buffers[bufferIndex].ReadBytes(length), 0, length);
            writer.Close();
        }

        /// <summary>
        /// Opens one JSON buffer entry and appends its reader to _buffers, returning false on any
        /// failure. Relative uris resolve against the model file's folder, or against the current
        /// directory when filename is empty.
        /// </summary>
        private bool ProcessBuffer(dynamic buffer, string filename)
        {
            string folder = string.Empty;
            if (filename != string.Empty)
            {
                folder = Path.GetDirectoryName(filename);
            }
            string uri = buffer.uri;
            int byteLength = (int)buffer.byteLength;
            // An entry with no uri adds no reader, which leaves the GLB binary chunk that was
            // added first as its data.
            if (uri != null)
            {
                if (uri.StartsWith("data:application/octet-stream;base64,")) //embedded file uri starting with text 'data:application/octet-stream;base64,'
                {
                    // 37 is the length of the prefix checked above, so only the base64 payload is
                    // decoded.
                    byte[] buffBytes = Convert.FromBase64String(uri.Substring(37));
                    MemoryStream memoryStream = new MemoryStream();
                    memoryStream.Write(buffBytes, 0, buffBytes.Length);
                    memoryStream.Position = 0;
                    _buffers.Add(new BinaryReader(memoryStream));
                }
                else
                {
                    string fullPath = Path.Combine(folder, uri);
                    // Rejects uris such as "../x.bin" that would resolve outside the model folder.
                    if (!IsInsideFolder(folder, fullPath))
                    {
                        RaiseLogEvent("Buffer " + uri + " is outside the model folder", EventLogLevel.Error);
                        return false;
                    }
                    if (File.Exists(fullPath))
                    {
                        BinaryReader reader = new BinaryReader(new FileStream(fullPath, FileMode.Open, FileAccess.Read));
                        _buffers.Add(reader);
                    }
                    else
                    {
                        RaiseLogEvent("Failed to located " + uri, EventLogLevel.Error);
                        return false;
                    }
                }
                // Both branches have just appended a reader, so the last entry is the one to
                // check. The declared byteLength must equal the stream length exactly.
                if (_buffers[_buffers.Count-1].BaseStream.Length != byteLength)
                {
                    RaiseLogEvent("The buffer length specified does not match with the BIN file.", EventLogLevel.Error);
                    return false;
                }                
            }
            return true;
        }

        /// <summary>
        /// Adding a trailing separator prevents "C:\models2\a" from matching the base "C:\models".
        /// The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Must run after all reads, because SaveBufferViewImage still reads from these streams.
        /// </summary>
        private void CloseBuffers()
        {
            foreach (BinaryReader reader in _buffers)
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Reads GLB data from a caller-supplied reader and resets the model and buffer list first.
        /// The caller's reader is closed by ProcessGLB.
        /// </summary>
        public ObjectModel ReadStream(BinaryReader glTFStream, string filename, List<string> liveries)
        {
            _obj = new ObjectModel(UpAxis.RightHandedYUp, -999);
            _buffers = new List<BinaryReader>();
            _glbReader = glTFStream;
            ProcessGLB(filename);
            return _obj;
        }

        private void ReadGlTfBinary(string filename)
        {
            _glbReader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
            ProcessGLB(filename);
        }

        /// <summary>
        /// Reads the 12-byte header (magic, version, total length), then the JSON chunk, then an
        /// optional binary chunk.
        /// </summary>
        private void ProcessGLB(string filename)
        {
            string glTFHeader = new string(_glbReader.ReadChars(4));
            if (glTFHeader != "glTF")
            {
                RaiseLogEvent("This is not a valid binary glTF file", EventLogLevel.Error);
                return;
            }
            UInt32 version = _glbReader.ReadUInt32();
            UInt32 length = _glbReader.ReadUInt32();

            UInt32 chunkLength = _glbReader.ReadUInt32();
            UInt32 chunkType = _glbReader.ReadUInt32();
            // The expected value matches the JSON chunk type, per the error message.
            if (chunkType != 1313821514)
            {
                RaiseLogEvent("glTF JSON chunk type is not valid", EventLogLevel.Error);
                return;
            }
            byte[] strBytes = _glbReader.ReadBytes(Convert.ToInt32(chunkLength));
            string json = System.Text.Encoding.UTF8.GetString(strBytes);
            // A binary chunk is present only if bytes remain. For example, if the total length is
            // 1000 and the position after the JSON chunk is 20 + chunkLength = 620, a binary chunk
            // follows.
            if ((ulong)length > (ulong)_glbReader.BaseStream.Position)
            {
                chunkLength = _glbReader.ReadUInt32();
                chunkType = _glbReader.ReadUInt32();
                if (chunkType != 5130562)
                {
                    RaiseLogEvent("glTF binary chunk type is not valid", EventLogLevel.Error);
                    return;
                }
                // The packaged binary chunk is copied into memory and added first, so it becomes
                // buffer 0 before ProcessglTF adds any uri-based _buffers.
                BinaryReader reader = new BinaryReader(new MemoryStream(_glbReader.ReadBytes(Convert.ToInt32(chunkLength))));
                _buffers.Add(reader);
            }
            // Closing is safe here because the binary chunk was already copied into a memory
            // stream.
            _glbReader.Close();
            ProcessGlTf(json, filename);
        }

        private void ReadGlTf(string filename)
        {
            StreamReader streamReader = new StreamReader(filename);
            string json = string.Empty;
            while (!streamReader.EndOfStream)
            {
                // ReadLine drops the line breaks, so the JSON is joined into one string without
                // them.
                json += streamReader.ReadLine();
            }
            streamReader.Close();
            ProcessGlTf(json, filename);
        }
    }
    #endregion
}
