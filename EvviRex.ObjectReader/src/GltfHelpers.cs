/*
 * Reads a binary container file in header order. It checks a four-byte tag, then reads 32-bit
 * header fields and two length-prefixed chunks (text, then raw bytes) in sequence into a
 * GltfBinary. Any other tag yields null. Chunk reads are capped at the bytes left in the stream.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.IO;

namespace EvviRex.ObjectReader
{
  public class GltfBinary
  {
    internal int jsonSize;
    internal string jsonText;
    internal int binSize;
    internal byte[] binBytes;

public byte[] bin
    {
      get
      {
        return this.binBytes;
      }
    }

public JObject json
    {
      get
      {
        // Parses the stored text again on every access, so each read returns a separate JObject
        // and repeats the parsing cost.
        return JObject.Parse(this.jsonText);
      }
    }
  }

  public class GltfHelpers
  {
    public static Object LoadGltf(string fileName)
    {
      using (var glbStream = File.OpenRead(fileName))
      using (var brGlb = new BinaryReader(glbStream))
      {
      var magic = brGlb.ReadBytes(4);
      if (BitConverter.ToUInt32(magic, 0) == 1179937895)
      {
        var glb = new GltfBinary();
        var Version = BitConverter.ToInt32(brGlb.ReadBytes(4), 0);
        var totalSize = BitConverter.ToInt32(brGlb.ReadBytes(4), 0);

        glb.jsonSize = BitConverter.ToInt32(brGlb.ReadBytes(4), 0);

        var jsonType = BitConverter.ToInt32(brGlb.ReadBytes(4), 0);

        glb.jsonText = Encoding.UTF8.GetString(brGlb.ReadBytes(ClampToRemaining(brGlb, glb.jsonSize)), 0, glb.jsonSize);

        // Reading continues straight after the text chunk, so the second chunk's length field must
        // start at that position.
        glb.binSize = BitConverter.ToInt32(brGlb.ReadBytes(4), 0);

        var binType = BitConverter.ToInt32(brGlb.ReadBytes(4), 0);

        glb.binBytes = brGlb.ReadBytes(ClampToRemaining(brGlb, glb.binSize));

        return glb;
      }
      return null;
      }
    }

    private static int ClampToRemaining(BinaryReader reader, int count)
    {
      long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
      // For example, a count of 100 with 40 bytes left gives 40, and a position past the end gives
      // 0.
      return count > remaining ? (int)Math.Max(remaining, 0) : count;
    }
  }
}
