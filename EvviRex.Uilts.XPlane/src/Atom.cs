/*
 * Builds a tree of binary chunks. Each Atom collects its own payload through the Add methods and
 * holds child atoms. Save writes, depth-first, a header of reversed id characters and the total
 * length, then the children, then the payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.Uilts.XPlane
{
    public class Atom
    {
        private readonly string ID;

        public Atom(string id)
        {
            ID = id;
            Children = [];
            atomStream = new();
            atomWriter = new BinaryWriter(atomStream, Encoding.UTF8);
        }

        private readonly BinaryWriter atomWriter;
        private readonly MemoryStream atomStream;

        public List<Atom> Children { get; set; }

        public void AddString(string value)
        {
            // Writes the characters with no length prefix, then a '\0' char, which UTF-8 encodes
            // as one zero byte, so strings end null-terminated.
            atomWriter.Write(value.ToCharArray());
            atomWriter.Write('\0');
        }

        public void AddString(string key, string value)
        {
            AddString(key);
            AddString(value);
        }

        public void AddUInt16(ushort value) => atomWriter.Write(value);

        public void AddUInt32(uint value) => atomWriter.Write(value);

        public void AddByte(byte value) => atomWriter.Write(value);

        public void AddSingle(float value) => atomWriter.Write(value);

        public uint GetLength()
        {
            uint length = 0;

            foreach (Atom child in Children)
            {
                length += child.GetLength();
            }

            // The 8 is this atom's header. For example, a 6-byte payload plus one child with a
            // 2-byte payload gives 10 + 14 = 24.
            length += Convert.ToUInt32(8 + atomStream.Length);

            return length;
        }

        public void Save(BinaryWriter writer)
        {
            char[] id = ID.ToCharArray();
            Array.Reverse(id);
            uint atomLength = GetLength();

            writer.Write(id);
            writer.Write(atomLength);

            foreach (Atom child in Children)
            {
                child.Save(writer);
            }

            // GetBuffer can be longer than the data written, so only Length bytes are copied.
            writer.Write(atomStream.GetBuffer(), 0, (int)atomStream.Length);
        }
    }
}
