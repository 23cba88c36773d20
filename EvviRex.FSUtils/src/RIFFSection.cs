using System.Collections.Generic;
using System.IO;

namespace EvviRex.FSUtils {

  /// <summary>
  /// Describes a section of a RIFF file
  /// </summary>
  public class RIFFSection {

    private readonly List<RIFFSection> children;

    public string Name { get; set; }

    public byte[] Data { get; set; }

    public RIFFSection() {
      children = new List<RIFFSection>();
    }

    /// <summary>
    /// Adds a RIFF child
    /// </summary>
    /// <param name="riff">Child section</param>
    public void AddChild(RIFFSection riff) {
      children.Add(riff);
    }

    /// <summary>
    /// Removes a child
    /// </summary>
    /// <param name="riff">Child to remove</param>
    public void RemoveChild(RIFFSection riff) {
      children.Remove(riff);
    }

    /// <summary>
    /// Gets the byte lenght including the name, the lenght and all children
    /// </summary>
    /// <returns>Length section</returns>
    public int GetLength() {
      // Eight bytes cover the four-byte tag and the four-byte length. A section with 10 data bytes
      // and one child without data or children gives 8 + 10 + 8 = 26.
      int length = 8;
      if (Data != null) {
        length += Data.Length;
      }
      foreach (RIFFSection child in children) {
        length += child.GetLength();
      }
      return length;
    }

    /// <summary>
    /// Writes the RIFF to the binary writer
    /// </summary>
    /// <param name="writer">Binary writer</param>
    public void WriteToStream(BinaryWriter writer) {
      // The tag must encode to exactly four bytes in the writer's encoding to match the header
      // size counted in GetLength.
      writer.Write(Name.ToCharArray());
      // The stored length leaves out this section's own header.
      writer.Write(GetLength() - 8);
      if (Data != null) {
        writer.Write(Data, 0, Data.Length);
      }
      foreach (RIFFSection child in children) {
        child.WriteToStream(writer);
      }
    }

    /// <summary>
    /// FInds a child
    /// </summary>
    /// <param name="name">Name of the child</param>
    /// <returns>Child of the name exists, null otherwise</returns>
    public RIFFSection FindChild(string name) {
      // Searches depth first, so an earlier child's subtree is searched before later siblings, and
      // the first match wins.
      foreach (RIFFSection child in children) {
        if (child.Name == name) {
          return child;
        }
        RIFFSection foundChild = child.FindChild(name);
        if (foundChild != null) {
          return foundChild;
        }
      }
      return null;
    }
  }
}
