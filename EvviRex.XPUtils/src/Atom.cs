using System.Collections.Generic;
using System.IO;
using System;

namespace EvviRex.XPUtils
{
    /// <summary>
    /// Atom is a base class that is used by xpgen for writing UINT32/UINT16/strings to the file
    /// </summary>
    public class Atom
    {
        /* the unique 4 character ID (eg. LAYR), mandatory */
        private readonly string ID;
        /* this is a binary writer and memory stream to add content in */
        private readonly BinaryWriter atomWriter;
        private readonly MemoryStream atomStream;

        /// <summary>
        /// List of children, this atom is a parent for all of them
        /// </summary>
        /// <example>
        /// This sample shows how to call the <see cref="Atom"/> class constructor.
        /// <code>
        /// Atom atom = new Atom("XPTR");
        /// </code>
        /// </example>        
        public List<Atom> Children { get; set; }

        /// <param name="id">Four character ID for the Atom (for example XPTR)</param>
        public Atom(string id)
        {
            // ID is kept as given; Save reverses its characters, so a four character ID yields the
            // four byte header that GetLength counts.
            ID = id;
            Children = new List<Atom>();
            atomStream = new MemoryStream();
            // UTF8 means AddString writes one byte per ASCII character but several bytes for
            // others, and the length below counts those bytes.
            atomWriter = new BinaryWriter(atomStream, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// This is an utility function to write a standard ZTERMSTR to the Atom
        /// </summary>
        /// <param name="value">Zterm string to be written</param>
        public void AddString(string value)
        {
            atomWriter.Write(value.ToCharArray());
            // The single terminator char is written as one zero byte under UTF8.
            atomWriter.Write('\0');
        }

        /// <summary>
        /// This is an utility function to write some extra meta data to the Atom
        /// </summary>
        /// <param name="key">MetaData key name</param>
        /// <param name="value">MetaData value</param>
        public void AddString(string key, string value)
        {
            AddString(key);
            AddString(value);
        }

        /// <summary>
        /// This is an utility function to write a UINT16 value to the Atom
        /// </summary>
        /// <param name="value">16 bit unsigned integer</param>
        public void AddUInt16(ushort value)
        {
            atomWriter.Write(value);
        }

        /// <summary>
        /// This is an utility function to write a UINT32 value to the Atom
        /// </summary>
        /// <param name="value">32 bit unsigned integer</param>
        public void AddUInt32(uint value)
        {
            atomWriter.Write(value);
        }

        /// <summary>
        /// This is an utility function to write a raw Byte to the Atom
        /// </summary>
        /// <param name="value">Byte</param>
        public void AddByte(byte value)
        {
            atomWriter.Write(value);
        }

        /// <summary>
        /// This is an utility function to write a raw Float to the Atom
        /// </summary>
        /// <param name="value">Float</param>

        public void AddSingle(float value)
        {
            atomWriter.Write(value);
        }

        /// <summary>
        /// This calculates the lenght of the data inside the Atom + all its childrens
        /// </summary>
        /// <returns>Length of the Atom and all its childre with the container header</returns>
        public uint GetLength()
        {
            uint length = 0;

            foreach (var child in Children)
            {
                // Children are counted recursively, so the length covers the whole subtree.
                length += child.GetLength();
            }

            /* the entire size of the atom includes the membase length, atom header [4] and length itself [uint 4], this method adds all the extra bytes */
            length += Convert.ToUInt32(8 + atomStream.Length);
            return length;
        }

        /// <summary>
        /// This saves the atom, it's content and all its childrens to a BinaryWriter
        /// </summary>
        /// <param name="writer">Atom will be written into this</param>
        public void Save(BinaryWriter writer)
        {
            char[] headerid = ID.ToCharArray();
            Array.Reverse(headerid);
            // The length is computed before any bytes are written, so children must be complete
            // before Save is called.
            var length = GetLength();
            /* we need to write our data in reserve order */
            writer.Write(headerid);
            // The length is written as a 4 byte value and includes this header itself.
            writer.Write(length);

            // Children are written before this atom's own payload, and that order must match the
            // reader.
            foreach (var child in Children)
            {
                child.Save(writer);
            }

            // GetBuffer may be longer than the data written, so only the first Length bytes are
            // copied.
            writer.Write(atomStream.GetBuffer(), 0, (int)atomStream.Length);
        }
    }
}
