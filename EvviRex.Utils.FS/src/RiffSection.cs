using System.Collections.Generic;
using System.IO;

namespace EvviRex.Utils.FS
{
    /// <summary>
    /// Node of the section tree. The stored length is never kept; it is always derived from Data
    /// and the children.
    /// </summary>
    public class RiffSection
    {
        private readonly List<RiffSection> children;

        public RiffSection()
        {
            children = new List<RiffSection>();
        }

        /// <summary>
        ///     The 4 character section name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Section contents, which excludes the section name and length fields, and excludes any child
        ///     sections.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        ///     Add a new child section to this section
        /// </summary>
        /// <param name="riff">
        ///     New child section to add. Cannot be <tt>null</tt>.
        /// </param>
        public void AddChild(RiffSection riff)
        {
            // There is no duplicate check, so a section added twice is written twice.
            children.Add(riff);
        }

        /// <summary>
        ///     Remove a given child section from this section
        /// </summary>
        /// <param name="riff">
        ///     Child section to remove
        /// </param>
        public void RemoveChild(RiffSection riff)
        {
            // List.Remove drops the first equal entry and does nothing if the entry is absent.
            children.Remove(riff);
        }

        /// <summary>
        ///     Calculates the overall size of this section, including sizes of data and any child sections
        /// </summary>
        /// <returns>
        ///     Returns the number of bytes in this section
        /// </returns>
        public int GetLength()
        {
            // Example: 4 data bytes plus one child with 10 data bytes (8 + 10 = 18) gives 8 + 4 +
            // 18 = 30.
            var len = 8; // Length and name fields
            if (Data != null)
            {
                len += Data.Length;
            }

            foreach (var riff in children)
            {
                len += riff.GetLength();
            }

            return len;
        }

        /// <summary>
        ///     Writes this section and all children recursively to the specified stream
        /// </summary>
        /// <param name="writer">
        ///     Stream to write section data to
        /// </param>
        public void WriteToStream(BinaryWriter writer)
        {
            // Mimic fwrite for sections
            writer.Write(Name.ToCharArray());
            // The length field leaves out this 8-byte header but includes the children; 30 above
            // is written as 22. Name must write as 4 bytes, as GetLength counts it that way.
            writer.Write(GetLength() - 8);
            if (Data != null)
            {
                writer.Write(Data, 0, Data.Length);
            }

            foreach (var riff in children)
            {
                riff.WriteToStream(writer);
            }
        }

        /// <summary>
        ///     Looks for a child of the current section given its name
        /// </summary>
        /// <param name="name">
        ///     The 4 character slot name
        /// </param>
        /// <returns>
        ///     The RiffSection of the first match; <tt>null</tt> is returned if a child with the search name cannot be found
        /// </returns>
        public RiffSection FindChild(string name)
        {
            // Depth-first search. A match under an earlier child wins over a later direct child.
            foreach (var riff in children)
            {
                if (riff.Name == name)
                {
                    return riff;
                }

                var child = riff.FindChild(name);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }
    }
}
