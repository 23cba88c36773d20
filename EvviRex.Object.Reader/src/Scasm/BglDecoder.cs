using System.Globalization;
using System.Text;

namespace EvviRex.Object.Reader.Scasm;

/// <summary>
/// Turns FS2002/FS2004 BGL model code (16-bit opcodes, as in MDL sections and section 9 objects)
/// into SCASM commands for <see cref="ScasmReader"/>. Jump and call targets become labels
/// ":L" + byte offset. Decoding stops at BGL_EOF, at the end of the data, or at an opcode this
/// decoder does not know (its length is unknown).
/// </summary>
public class BglDecoder
{
    private BinaryReader _reader;
    private long _length;
    private SortedSet<long> _labels;

    /// <summary>
    /// Decodes the whole stream, from its start, whatever its position.
    /// </summary>
    public List<ScasmCommand> DecodeMemoryStream(MemoryStream stream)
    {
        var data = stream.ToArray();
        _reader = new BinaryReader(new MemoryStream(data));
        _length = data.Length;
        _labels = [];
        var decoded = new List<KeyValuePair<long, string>>();
        while (_reader.BaseStream.Position + 2 <= _length)
        {
            var start = _reader.BaseStream.Position;
            var line = DecodeCommand(_reader.ReadUInt16(), start);
            if (line == null)
                break;
            decoded.Add(new KeyValuePair<long, string>(start, line));
        }

        var end = _reader.BaseStream.Position;
        var result = new List<ScasmCommand>();
        foreach (var (position, line) in decoded)
        {
            if (_labels.Contains(position))
                result.Add(new ScasmCommand(Label(position)));
            result.Add(new ScasmCommand(line));
        }
        // Targets past the last command (for instance the end of the code) get their label at the end.
        foreach (var position in _labels.Where(p => p >= end || decoded.All(d => d.Key != p)))
            result.Add(new ScasmCommand(Label(position)));
        return result;
    }

    private static string Label(long position) => ":L" + position.ToString("X4", CultureInfo.InvariantCulture);

    private string Target(long start, long offset)
    {
        var target = start + offset;
        _labels.Add(target);
        return Label(target);
    }

    private string Word() => _reader.ReadInt16().ToString(CultureInfo.InvariantCulture);

    private string Var() => "0x" + _reader.ReadUInt16().ToString("X4", CultureInfo.InvariantCulture);

    private string Float() => _reader.ReadSingle().ToString("R", CultureInfo.InvariantCulture);

    private string Floats(int count) => string.Join(" ", Enumerable.Range(0, count).Select(_ => Float()));

    private bool Has(long bytes) => _reader.BaseStream.Position + bytes <= _length;

    /// <summary>
    /// Returns the SCASM line for the opcode, or null to stop.
    /// </summary>
    private string DecodeCommand(ushort opcode, long start)
    {
        switch (opcode)
        {
            case 0x00: // BGL_EOF
                return null;
            case 0x02: // BGL_NOOP
                return "Nop";
            case 0x22: // BGL_RETURN
                return "Return";
            case 0x0D: // BGL_JUMP
                return Has(2) ? $"Jump( {Target(start, _reader.ReadInt16())} )" : null;
            case 0x23: // BGL_CALL
                return Has(2) ? $"Call( {Target(start, _reader.ReadInt16())} )" : null;
            case 0x88: // BGL_JUMP32
                return Has(4) ? $"Jump32( {Target(start, _reader.ReadInt32())} )" : null;
            case 0x8A: // BGL_CALL32
                return Has(4) ? $"Call32( {Target(start, _reader.ReadInt32())} )" : null;
            case 0x24: // BGL_IFIN1
                return Has(8) ? $"IfVarRange( {Target(start, _reader.ReadInt16())} {Var()} {Word()} {Word()} )" : null;
            case 0x1C: // BGL_IFIN2
                return Has(14) ? $"IfVarRange2( {Target(start, _reader.ReadInt16())} {Var()} {Word()} {Word()} {Var()} {Word()} {Word()} )" : null;
            case 0x21: // BGL_IFIN3
                return Has(20) ? $"IfVarRange3( {Target(start, _reader.ReadInt16())} {Var()} {Word()} {Word()} {Var()} {Word()} {Word()} {Var()} {Word()} {Word()} )" : null;
            case 0x39: // BGL_IFMSK
                return Has(6) ? $"IfVarAnd( {Target(start, _reader.ReadInt16())} {Var()} {Word()} )" : null;
            case 0x5F: // BGL_IFSIZEV
                return Has(6) ? $"IfVSize( {Target(start, _reader.ReadInt16())} {Word()} {Word()} )" : null;
            case 0x96: // BGL_CRASH_START
                return Has(4) ? $"CrashStart( {Target(start, _reader.ReadInt16())} {Word()} )" : null;
            case 0x34: // BGL_SUPER_SCALE
                return Has(8) ? $"SuperScale( {Target(start, _reader.ReadInt16())} {Word()} {Word()} {Word()} )" : null;
            case 0xAC: // BGL_ZBIAS
                return Has(2) ? $"ZBias( {Word()} )" : null;
            case 0xAE: // BGL_TRANSFORM_END
                return "TransformEnd";
            case 0xAF: // BGL_TRANSFORM_MAT: translation, then the 3x3 matrix
                return Has(48) ? $"Transform_Mat( {Floats(12)} )" : null;
            case 0xB5: // BGL_VERTEX_LIST: count, reserved, then x y z nx ny nz u v per vertex
            {
                if (!Has(6)) return null;
                int count = _reader.ReadUInt16();
                _reader.ReadInt32();
                if (!Has(count * 32L)) return null;
                var sb = new StringBuilder("VertexList( 0");
                for (var i = 0; i < count; i++)
                    sb.Append(' ').Append(Floats(8));
                return sb.Append(" )").ToString();
            }
            case 0xB6: // BGL_MATERIAL_LIST: count, reserved, then 4 RGBA colours and the power per material
            {
                if (!Has(6)) return null;
                int count = _reader.ReadUInt16();
                _reader.ReadInt32();
                if (!Has(count * 68L)) return null;
                var sb = new StringBuilder("MaterialList( 0");
                for (var i = 0; i < count; i++)
                    sb.Append(' ').Append(Floats(17));
                return sb.Append(" )").ToString();
            }
            case 0xB7: // BGL_TEXTURE_LIST: count, reserved, then class, colour, reserved, size, name[64] per texture
            {
                if (!Has(6)) return null;
                int count = _reader.ReadUInt16();
                _reader.ReadInt32();
                if (!Has(count * 80L)) return null;
                var sb = new StringBuilder("TextureList( 0");
                for (var i = 0; i < count; i++)
                {
                    var textureClass = _reader.ReadInt32();
                    var color = _reader.ReadBytes(4);
                    var reserved = _reader.ReadInt32();
                    var size = Float();
                    var name = Encoding.ASCII.GetString(_reader.ReadBytes(64)).Split('\0')[0];
                    sb.Append($" {textureClass} {color[2]} {color[1]} {color[0]} {color[3]} {reserved} {size} \"{name}\"");
                }
                return sb.Append(" )").ToString();
            }
            case 0xB8: // BGL_SET_MATERIAL: material index, texture index (-1 for none)
                return Has(4) ? $"SetMaterial( {Word()} {Word()} )" : null;
            case 0xB9: // BGL_DRAW_TRILIST
            case 0xBA: // BGL_DRAW_LINELIST
            {
                if (!Has(6)) return null;
                var vertexBase = Word();
                _reader.ReadUInt16();
                int count = _reader.ReadUInt16();
                if (!Has(count * 2L)) return null;
                var sb = new StringBuilder(opcode == 0xB9 ? "DrawTriList( " : "DrawLineList( ").Append(vertexBase);
                for (var i = 0; i < count; i++)
                    sb.Append(' ').Append(_reader.ReadUInt16());
                return sb.Append(" )").ToString();
            }
            case 0xBC: // BGL_BEGIN
                return Has(4) ? $"BGLVersion( 0x{_reader.ReadUInt32():X} )" : null;
            case 0xBD: // BGL_END
                return "EndVersion";
            default:
                return null;
        }
    }
}
