/*
 * Parses one mouse-rectangle record from a binary reader into settable properties and compares
 * such records by value. Read takes a fixed run of 32-bit fields, then, when bytes remain and the
 * function or event calls for it, hands off to ReadSubBlocks, which walks tagged blocks and fills
 * the tooltip, parameter, drag and callback properties. Read stores the reader in a field, and
 * ReadSubBlocks and ReadStringBlock use that field, so they only work after Read has set it.
 * Equality matches strings after collapsing whitespace and doubles within 0.01, and Equals defers
 * to the == operator.
 */
using System;
using System.IO;

namespace EvviRex.FSUtils
{
    /// <summary>
    ///     MouseRect
    /// </summary>
    public class MouseRect
    {
        /// <summary>
        /// Set by Read and used by the sub-block helpers; Read never closes or disposes it, so the
        /// caller keeps ownership of the stream.
        /// </summary>
        private BinaryReader rectReader;

        /// <summary>
        /// Gives a rect that was never read unit scale factors and a preset flag value; Read
        /// overwrites MouseFlags but sets the scales only for Drag blocks.
        /// </summary>
        public MouseRect()
        {
            ScaleX = 1;
            ScaleY = 1;
            MouseFlags = 0x20000000;
        }

        public int TooltipID { get; set; }
        public int TooltipIDMetric { get; set; }
        public int TooltipIDEnglish { get; set; }
        public MouseRectCursor Cursor { get; set; }
        public int HelpID { get; set; }
        public uint MouseFlags { get; set; }
        public int EventID { get; set; }
        public MouseRectFunction MouseFunction { get; set; }
        public int ApiData { get; set; }
        public string Params { get; set; }
        public string TooltipText { get; set; }
        public int DeltaX { get; set; }
        public int DeltaY { get; set; }
        public int IncEventID { get; set; }
        public int IncEventValue { get; set; }
        public int DecEventID { get; set; }
        public int DecEventValue { get; set; }
        public int CallbackEventID { get; set; }
        public string CallbackParams { get; set; }
        public double VarScale { get; set; }
        public double VarBias { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }


        /// <summary>
        /// Needs a seekable stream, because the remaining-bytes check reads BaseStream.Length and
        /// Position. The eleven leading fields are read in a fixed order of 44 bytes.
        /// </summary>
        public void Read(BinaryReader reader, bool p3dv2)
        {
            rectReader = reader;

            // Read and discarded, as is the read two lines on; removing either one shifts every
            // later property by four bytes.
            rectReader.ReadInt32();

            TooltipID = rectReader.ReadInt32();
            rectReader.ReadInt32();
            TooltipIDMetric = rectReader.ReadInt32();
            TooltipIDEnglish = rectReader.ReadInt32();
            Cursor = (MouseRectCursor)rectReader.ReadInt32();
            HelpID = rectReader.ReadInt32();

            MouseFlags = rectReader.ReadUInt32();

            EventID = rectReader.ReadInt32();

            MouseFunction = (MouseRectFunction)rectReader.ReadInt32();
            ApiData = rectReader.ReadInt32();

            if (rectReader.BaseStream.Length - rectReader.BaseStream.Position > 0)
            {
                // A function value above zero leads into the sub-blocks, and so does a nonzero
                // EventID alone when p3dv2 is set; otherwise any remaining bytes are left unread.
                if (MouseFunction > 0 || (p3dv2 && EventID != 0))
                {
                    ReadSubBlocks(MouseFunction);
                }
            }
        }

        /// <summary>
        /// Each block starts with an 8-byte header of type and user type, and the loop runs while
        /// the type is 4. A non-4 header ends the loop after its 8 bytes have already been
        /// consumed.
        /// </summary>
        private void ReadSubBlocks(MouseRectFunction mouseFunction)
        {
            var type = rectReader.ReadInt32();
            var userType = rectReader.ReadInt32();

            var skip = true;

            while (type == 4)
            {
                // Repeated blocks append, so two tooltip blocks holding "Gear" and " Up" give
                // "Gear Up".
                if (userType == 1)
                {
                    // 36 chars tooltip text.
                    TooltipText += ReadStringBlock();
                }
                else if (userType == 2 && mouseFunction == MouseRectFunction.Language)
                {
                    Params += ReadStringBlock();
                }
                else if (userType == 2 && mouseFunction == MouseRectFunction.DragSteps)
                {
                    // Six ints, 24 bytes, for DragSteps; a user type 2 block under any other
                    // function than the three handled ones falls through to the exception.
                    DeltaX = rectReader.ReadInt32();
                    DeltaY = rectReader.ReadInt32();
                    IncEventID = rectReader.ReadInt32();
                    IncEventValue = rectReader.ReadInt32();
                    DecEventID = rectReader.ReadInt32();
                    DecEventValue = rectReader.ReadInt32();
                }
                else if (userType == 2 && mouseFunction == MouseRectFunction.Drag)
                {
                    // The first Drag block is numeric and later ones are text, with skip marking
                    // that the numeric one has been consumed. Four floats, three ints and two
                    // padding ints make 36 bytes, the same as a string block.
                    if (skip)
                    {
                        // ReadSingle gives a float, which widens to double without loss.
                        VarScale = rectReader.ReadSingle();
                        VarBias = rectReader.ReadSingle();
                        ScaleX = rectReader.ReadSingle();
                        ScaleY = rectReader.ReadSingle();
                        MinValue = rectReader.ReadInt32();
                        MaxValue = rectReader.ReadInt32();
                        CallbackEventID = rectReader.ReadInt32();
                        rectReader.ReadInt32(); // Padding.
                        rectReader.ReadInt32(); // Padding.
                        skip = false;
                    }
                    else
                    {
                        CallbackParams += ReadStringBlock();
                    }
                }
                else if (userType == 3)
                {
                    var parsedNumber = ReadStringBlock();
                    // The parsed id is only taken when no callback id is set yet, such as from a
                    // Drag block, and the function is not Null; otherwise the block is read and
                    // dropped.
                    if (CallbackEventID == 0 && mouseFunction != MouseRectFunction.Null)
                    {
                        CallbackEventID = ModelDef.ParseId(parsedNumber);
                    }
                }
                else
                {
                    throw new InvalidDataException("unknown usertype " + userType);
                }

                // At the end of the stream, -1 stops the loop, because no further header can be
                // read there.
                if (rectReader.BaseStream.Position != rectReader.BaseStream.Length)
                {
                    type = rectReader.ReadInt32();
                    userType = rectReader.ReadInt32();
                }
                else
                {
                    type = -1;
                    userType = -1;
                }
            }
        }

        private string ReadStringBlock()
        {
            // Reads 36 characters in the reader's encoding, which is 36 bytes only for single-byte
            // characters, and trims NULs from both ends only. For example "ABC" followed by 33
            // NULs gives "ABC".
            return new string(rectReader.ReadChars(36)).Trim('\0');
        }

        /// <summary>
        /// Two nulls match, and one null never matches. Otherwise each whitespace run becomes one
        /// space before trimming, so "a  b\n" equals " a b".
        /// </summary>
        private static bool StringCompare(string lhs, string rhs)
        {
            if (lhs == null && rhs == null)
            {
                return true;
            }

            if (lhs == null || rhs == null)
            {
                return false;
            }

            var left = System.Text.RegularExpressions.Regex.Replace(lhs, @"\s+", " ").Trim();
            var right = System.Text.RegularExpressions.Regex.Replace(rhs, @"\s+", " ").Trim();
            return left == right;
        }

        /// <summary>
        /// Handles the null cases first, so null == null is true and a null on one side only is
        /// false.
        /// </summary>
        public static bool operator ==(MouseRect lhs, MouseRect rhs)
        {
            if (rhs is null)
            {
                return lhs is null;
            }

            if (lhs is null)
            {
                return false;
            }

            // The doubles compare within an absolute 0.01, so ScaleX values of 1.0 and 1.005
            // match, while 1.0 and 1.02 do not.
            if (lhs.TooltipID == rhs.TooltipID &&
                lhs.TooltipIDMetric == rhs.TooltipIDMetric &&
                lhs.TooltipIDEnglish == rhs.TooltipIDEnglish &&
                lhs.Cursor == rhs.Cursor &&
                lhs.HelpID == rhs.HelpID && lhs.MouseFlags == rhs.MouseFlags &&
                lhs.EventID == rhs.EventID &&
                lhs.MouseFunction == rhs.MouseFunction &&
                lhs.ApiData == rhs.ApiData && StringCompare(lhs.Params, rhs.Params) &&
                StringCompare(lhs.TooltipText, rhs.TooltipText) && lhs.DeltaX == rhs.DeltaX && lhs.DeltaY == rhs.DeltaY &&
                lhs.IncEventID == rhs.IncEventID && lhs.IncEventValue == rhs.IncEventValue &&
                lhs.DecEventID == rhs.DecEventID &&
                lhs.DecEventValue == rhs.DecEventValue && lhs.CallbackEventID == rhs.CallbackEventID &&
                StringCompare(lhs.CallbackParams, rhs.CallbackParams) && Math.Abs(lhs.VarScale - rhs.VarScale) < 0.01 &&
                Math.Abs(lhs.VarBias - rhs.VarBias) < 0.01 && Math.Abs(lhs.ScaleX - rhs.ScaleX) < 0.01 &&
                Math.Abs(lhs.ScaleY - rhs.ScaleY) < 0.01 && lhs.MinValue == rhs.MinValue &&
                lhs.MaxValue == rhs.MaxValue)
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(MouseRect lhs, MouseRect rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            // A null or any other type gives false before the cast.
            if (!(obj is MouseRect))
            {
                return false;
            }

            return this == (MouseRect)obj;
        }

        public override int GetHashCode()
        {
            var hashCode = 0;
            // Summing wraps on overflow in the default unchecked context. A null Params or
            // CallbackParams adds nothing.
            hashCode += MouseFlags.GetHashCode() + TooltipID.GetHashCode() + MouseFunction.GetHashCode();
            if (Params != null)
            {
                hashCode += Params.GetHashCode();
            }

            if (CallbackParams != null)
            {
                hashCode += CallbackParams.GetHashCode();
            }

            return hashCode;
        }
    }
}
