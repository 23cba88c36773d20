/*
 * Holds a RIFF file as a tree of named sections, reads it from disk and writes it back.
 * RIFFObject.Read parses the master header, then ReadChildren walks the chunks recursively. For
 * each chunk name, the supplied RIFFSectionInfo table decides whether the body is raw data or a
 * fixed-length data prefix followed by child chunks. Writing goes the other way: each section
 * computes its size from its data and children, then writes header, data and children depth-first,
 * so written lengths come from the tree rather than from what was read.
 */
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Utils
{
    public class RIFFSection
    {
        List<RIFFSection> children;

        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        byte[] data;
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public RIFFSection()
        {
            this.children = new List<RIFFSection>();
        }

        public void AddChild(RIFFSection riff)
        {
            this.children.Add(riff);
        }

        public void RemoveChild(RIFFSection riff)
        {
            this.children.Remove(riff);
        }

        /// <summary>
        /// Bytes the section occupies on disk: 8 for name and length, plus data, plus each child's
        /// full length. A section with 4 data bytes and one child holding 10 bytes gives 8+4+18 =
        /// 30.
        /// </summary>
        public int GetLength()
        {
            int len = 4 + 4;
            if (this.Data != null)
            {
                len += this.Data.Length;
            }
            foreach (RIFFSection rs in this.children)
            {
                len += rs.GetLength();
            }
            return len;
        }

        public void WriteToStream(BinaryWriter writer)
        {
            // The name is written without a length prefix, so it must encode to exactly 4 bytes to
            // keep the layout.
            writer.Write(this.Name.ToCharArray());
            // The stored length excludes the 8-byte header, giving 22 in the example above.
            writer.Write(this.GetLength() - 8);
            if (this.Data != null)
            {
                writer.Write(this.Data, 0, this.Data.Length);
            }
            foreach (RIFFSection rs in this.children)
            {
                rs.WriteToStream(writer);
            }
        }

        /// <summary>
        /// Depth-first search over descendants only, not this section itself; returns the first
        /// match in child order, or null.
        /// </summary>
        public RIFFSection FindChild(string name)
        {
            foreach (RIFFSection riff in this.children)
            {
                if (riff.Name == name)
                {
                    return riff;
                }
                RIFFSection r = riff.FindChild(name);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }
    }

    public class RIFFObject : RIFFSection
    {
        private Dictionary<string, RIFFSectionInfo> riffFormatInfo;
        private BinaryReader riffReader;

        public void Read(string filename, Dictionary<string, RIFFSectionInfo> formatInfo)
        {
            this.riffFormatInfo = formatInfo;
            using (this.riffReader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
            {
                // read master header
                string riffName = new string(this.riffReader.ReadChars(4));
                // riffLength counts the 4-byte type that follows, which is kept as the root's
                // Data.
                int riffLength = this.riffReader.ReadInt32();
                byte[] riffType = this.riffReader.ReadBytes(4);
                this.Name = riffName;
                this.Data = riffType;
                
                this.ReadChildren(this, riffLength);
                this.riffReader.Close();
            }
        }

        private void ReadChildren(RIFFSection riff, int parlen)
        {
            long parEndPos = this.riffReader.BaseStream.Position + parlen;
            // parlen also covers any prefix data read before this call, so when 4 bytes were read
            // first, as for the root, parEndPos lies 4 bytes past the real end and subtracting 4
            // compensates. For a RIFF length of 100 read at offset 12, parEndPos is 112 and the
            // loop stops at 108, the end of the file's chunks.
            while (this.riffReader.BaseStream.Position < (parEndPos - 4))
            {
                // read chunk
                string chunkName = new string(this.riffReader.ReadChars(4));
                int chunkLength = this.riffReader.ReadInt32();
                RIFFSection chld = new RIFFSection();
                chld.Name = chunkName;
                // A chunk name missing from the table makes the dictionary throw
                // KeyNotFoundException.
                if (this.riffFormatInfo[chunkName].HasChild)
                {
                    if (this.riffFormatInfo[chunkName].DataLength > 0)
                    {
                        chld.Data = this.riffReader.ReadBytes(this.riffFormatInfo[chunkName].DataLength);
                    }

                    ReadChildren(chld, chunkLength);
                }
                else
                {
                    // Leaf chunks keep their whole body as Data.
                    chld.Data = this.riffReader.ReadBytes(chunkLength);
                }
                
                riff.AddChild(chld);
            }
        }

        public void Write(string filename)
        {
            // FileMode.Create replaces any existing file.
            using (BinaryWriter writer = new BinaryWriter(new FileStream(filename, FileMode.Create)))
            {
                this.WriteToStream(writer);
                writer.Close();
            }
        }
    }

    public class RIFFSectionInfo
    {
        bool hasChild;
        int dataLength;

        #region Properties
        public bool HasChild
        {
            get { return this.hasChild; }
            set { this.hasChild = value; }
        }

        public int DataLength
        {
            get { return this.dataLength; }
            set { this.dataLength = value; }
        }

        #endregion

        public RIFFSectionInfo(bool hasChild, int dataLength)
        {
            this.HasChild = hasChild;
            this.DataLength = dataLength;
        }
    }
}
