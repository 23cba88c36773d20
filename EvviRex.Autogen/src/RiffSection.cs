/*
 * Buffers one named chunk's payload in memory through typed AddContent calls. WriteToStream then
 * emits the name's characters, a 32-bit payload length and the buffered bytes. Length gives the
 * payload size plus 8 header bytes, which matches what WriteToStream writes when the name is four
 * single-byte characters.
 */
using System;
using System.IO;

namespace EvviRex.Autogen;

internal class RiffSection
{
    private readonly BinaryWriter _content;

    public RiffSection(string name)
    {
        _content = new BinaryWriter(new MemoryStream());
        Name = name;
    }

    public BinaryWriter Stream => _content;
    private string Name { get; }

    private void AddContent(float value)
    {
        _content.Write(value);
    }

    /// <summary>
    /// Doubles are narrowed to 4-byte floats, so precision beyond single precision is lost.
    /// </summary>
    public void AddContent(double value)
    {
        AddContent(Convert.ToSingle(value));
    }

    /// <summary>
    /// Adds a terminating NUL, then pads with NULs to a multiple of 4 characters. For example,
    /// "abc" becomes 4 characters with no padding, and "abcd" becomes 5 and is padded to 8.
    /// BinaryWriter's default UTF-8 encoding writes ASCII as one byte per character.
    /// </summary>
    public void AddContent(string value)
    {
        value += "\0";
        var mod = value.Length % 4;
        if (mod > 0)
            for (var i = 0; i < 4 - mod; i++)
                value += "\0";

        _content.Write(value.ToCharArray());
    }

    public void AddContent(Guid value)
    {
        _content.Write(value.ToByteArray());
    }

    public void AddContent(int value)
    {
        _content.Write(value);
    }

    public void AddContent(uint value)
    {
        _content.Write(value);
    }

    /// <summary>
    /// Adds 8 for the header: 4 name characters plus the 4-byte length.
    /// </summary>
    public int Length => Convert.ToInt32(_content.BaseStream.Length) + 8;

    public void WriteToStream(BinaryWriter stream)
    {
        stream.Write(Name.ToCharArray());
        var len = Convert.ToInt32(_content.BaseStream.Length);
        stream.Write(len);
        var sections = new byte[len];
        _content.BaseStream.Position = 0;
        // Reading exactly the whole buffer leaves Position at the end again, so later AddContent
        // calls still append.
        _content.BaseStream.ReadExactly(sections, 0, len);
        stream.Write(sections);
    }
}
