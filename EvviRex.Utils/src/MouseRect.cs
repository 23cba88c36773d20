/*
 * Parses one mouse-rectangle record from a binary model stream into a MouseRect and compares such
 * records by value. Read takes a fixed run of 32-bit header fields. Depending on the mouse
 * function and the P3D v2 flag, it then hands off to ReadSubBlocks, which walks tagged blocks
 * until it meets a block id other than 4 or reaches the end of the stream. ReadSubBlocks and
 * ReadStringBlock use the reader that Read stores, so Read must run first. Equality compares every
 * property, with a tolerance on the floating-point ones, and the hash uses only exactly compared
 * properties.
 */
using System;
using System.IO;

namespace EvviRex.Utils
{
    /// <summary>
    /// Read casts values straight from the stored integer, so an integer with no member here is
    /// kept as an unnamed enum value rather than rejected.
    /// </summary>
    public enum MouseRectCursor
    {
        None = -1,
        Normal = 0,
        UpArrow = 1,
        DownArrow = 2,
        LeftArrow = 3,
        RightArrow = 4,
        Hand = 5,
        Crosshair = 6,
        Grab = 7
    }

    /// <summary>
    /// There is no member for 0. Read treats 0 or any non-positive value as no function, and
    /// outside the P3D v2 case it then reads no sub-blocks.
    /// </summary>
    public enum MouseRectFunction
    {
        Language = 1,
        Drag = 2,
        DragSteps = 3
    }

    public class MouseRect
    {
        /// <summary>
        /// Stored by Read and used by the sub-block helpers; nothing in this class closes it.
        /// </summary>
        private BinaryReader rectReader;

        private int tooltipID;
        public int TooltipID
        {
            get { return tooltipID; }
            set { tooltipID = value;  }
        }
        private int tooltipIDMetric;
        public int TooltipIDMetric
        {
            get { return tooltipIDMetric; }
            set { tooltipIDMetric = value; }
        }
        private int tooltipIDEnglish;
        public int TooltipIDEnglish
        {
            get { return tooltipIDEnglish; }
            set { tooltipIDEnglish = value; }
        }
        private MouseRectCursor cursor;
        public MouseRectCursor Cursor
        {
            get { return cursor; }
            set { cursor = value; }
        }
        private int helpID;
        public int HelpID
        {
            get { return helpID; }
            set { helpID = value; }
        }
        private uint mouseFlags;
        public uint MouseFlags
        {
            get { return mouseFlags; }
            set { mouseFlags = value; }
        }
        private int eventID;
        public int EventID
        {
            get { return eventID; }
            set { eventID = value; }
        }
        private MouseRectFunction mouseFunction;
        public MouseRectFunction MouseFunction
        {
            get { return mouseFunction; }
            set { mouseFunction = value; }
        }
        private int apiData;
        public int ApiData
        {
            get { return apiData; }
            set { apiData = value; }
        }
        /// <summary>
        /// Params is backed by this field and collects the string blocks of a Language rectangle,
        /// concatenated in file order.
        /// </summary>
        private string variablename;
        public string Params
        {
            get { return variablename; }
            set { variablename = value; }
        }
        /// <summary>
        /// Starts null; each usertype 1 block is appended, and appending to null yields just that
        /// block's text.
        /// </summary>
        private string tooltipText;
        public string TooltipText
        {
            get { return tooltipText; }
            set { tooltipText = value; }
        }
        private int deltaX;
        public int DeltaX
        {
            get { return deltaX; }
            set { deltaX = value; }
        }
        private int deltaY;
        public int DeltaY
        {
            get { return deltaY; }
            set { deltaY = value; }
        }
        private int incEventID;
        public int IncEventID
        {
            get { return incEventID; }
            set { incEventID = value; }
        }
        private int incEventValue;
        public int IncEventValue
        {
            get { return incEventValue; }
            set { incEventValue = value; }
        }
        private int decEventID;
        public int DecEventID
        {
            get { return decEventID; }
            set { decEventID = value; }
        }
        private int decEventValue;
        public int DecEventValue
        {
            get { return decEventValue; }
            set { decEventValue = value; }
        }
        private int callbackEventID;
        public int CallbackEventID
        {
            get { return callbackEventID; }
            set { callbackEventID = value; }
        }
        private string callbackParams;
        public string CallbackParams
        {
            get { return callbackParams; }
            set { callbackParams = value; }
        }
        /// <summary>
        /// VarScale, VarBias, ScaleX and ScaleY are read as 32-bit floats from the first Drag block
        /// and widened to double.
        /// </summary>
        private double varScale;
        public double VarScale
        {
            get { return varScale; }
            set { varScale = value; }
        }
        private double varBias;
        public double VarBias
        {
            get { return varBias; }
            set { varBias = value; }
        }
        private double scaleX;
        public double ScaleX
        {
            get { return scaleX; }
            set { scaleX = value; }
        }
        private double scaleY;
        public double ScaleY
        {
            get { return scaleY; }
            set { scaleY = value; }
        }
        private int minValue;
        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }
        private int maxValue;
        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        public MouseRect()
        {
            // Read replaces these only when a Drag rectangle carries its first usertype 2 block;
            // otherwise the 1.0 defaults remain.
            scaleX = 1.0;// these values are normally zero because the value in the MDL is ignored
            scaleY = 1.0;
            MouseFlags = (uint)0x20000000;// default value on vbutton creation
        }

        /// <summary>
        /// Read mouse rect from file
        /// </summary>
        /// <param name="reader">Stream reader for the file with opened MouseRect section</param>
        public void Read(BinaryReader reader, bool p3dv2)
        {
            this.rectReader = reader;

            // datasize and sizeMetric are read only to move past them; their values are not used.
            int datasize = rectReader.ReadInt32();
            TooltipID = rectReader.ReadInt32();
            int sizeMetric = rectReader.ReadInt32();
            TooltipIDMetric = rectReader.ReadInt32();
            TooltipIDEnglish = rectReader.ReadInt32();
            Cursor = (MouseRectCursor)rectReader.ReadInt32();
            HelpID = rectReader.ReadInt32();
            MouseFlags = rectReader.ReadUInt32();
            EventID = rectReader.ReadInt32();
            MouseFunction = (MouseRectFunction)rectReader.ReadInt32();
            ApiData = rectReader.ReadInt32();
            // MouseFunction > 0 compares the enum's integer value, so any positive code enters the
            // sub-block loop. For P3D v2 a non-zero event id also does; if the function is then 0,
            // only usertype 1 and 3 blocks are handled.
            if (MouseFunction > 0 || (p3dv2 && EventID != 0))
            {
                ReadSubBlocks(MouseFunction);
            }
        }

        private void ReadSubBlocks(MouseRectFunction mouseFunction)
        {
            // The first id/type pair is read unconditionally, so at least 8 more bytes must follow
            // the header fields.
            int blockid = rectReader.ReadInt32();
            int usertype = rectReader.ReadInt32();
            bool isfirst = true;
            // Each block is tagged with id 4, and the loop ends at the first other id; the 8 bytes
            // of that ending pair have already been read when the method returns.
            while (blockid == 4)
            {
                // A usertype 2 block is read according to the mouse function. A usertype with no
                // matching branch reads no body, and the next 8 bytes are taken as the next
                // id/type pair.
                if (usertype == 1)
                {
                    TooltipText += ReadStringBlock();
                }
                else if (usertype == 2 && mouseFunction == MouseRectFunction.Language)
                {
                    Params += ReadStringBlock();
                }
                else if (usertype == 2 && mouseFunction == MouseRectFunction.DragSteps)
                {
                    DeltaX = rectReader.ReadInt32();
                    DeltaY = rectReader.ReadInt32();
                    IncEventID = rectReader.ReadInt32();
                    IncEventValue = rectReader.ReadInt32();
                    DecEventID = rectReader.ReadInt32();
                    DecEventValue = rectReader.ReadInt32();
                }
                else if (usertype == 2 && mouseFunction == MouseRectFunction.Drag)
                {
                    // Only the first Drag usertype 2 block holds the numeric layout: four floats
                    // and five ints, with the last two skipped, 36 bytes in all. Later Drag blocks
                    // are string blocks appended to CallbackParams.
                    if (isfirst)
                    {
                        VarScale = rectReader.ReadSingle();
                        VarBias = rectReader.ReadSingle();
                        ScaleX = rectReader.ReadSingle();
                        ScaleY = rectReader.ReadSingle();
                        MinValue = rectReader.ReadInt32();
                        MaxValue = rectReader.ReadInt32();
                        CallbackEventID = rectReader.ReadInt32();
                        rectReader.ReadInt32();
                        rectReader.ReadInt32();
                        isfirst = false;
                    }
                    else
                    {
                        CallbackParams += ReadStringBlock();
                    }
                }
                else if (usertype == 3)
                {
                    // The string is read only to move past the block; it is not stored.
                    string preconditionFile = ReadStringBlock();
                }
                // At end of stream the -1 pair stops the loop instead of reading past the end.
                if (rectReader.BaseStream.Position != rectReader.BaseStream.Length)
                {
                    blockid = rectReader.ReadInt32();
                    usertype = rectReader.ReadInt32();
                }
                else
                {
                    blockid = -1;
                    usertype = -1;
                }
            }
        }

        private string ReadStringBlock()
        {
            // Reads a fixed 36-character field in the reader's encoding and strips NUL padding
            // from both ends, so a field of all NULs gives an empty string.
            return new string(rectReader.ReadChars(36)).Trim('\0');
        }


        /// <summary>
        /// Two nulls are equal, and a null compared with a non-null is not. The four double
        /// properties match when they differ by less than 0.01, so a VarScale of 1.004 equals 1.0
        /// but 1.02 does not. All other properties, including strings by content, must match
        /// exactly.
        /// </summary>
        public static bool operator == (MouseRect lhs, MouseRect rhs)
        {
            if (!Object.ReferenceEquals(rhs, null))
            {
                if (Object.ReferenceEquals(lhs, null))
                    return false;
                if (lhs.TooltipID == rhs.TooltipID &&
                    lhs.TooltipIDMetric == rhs.TooltipIDMetric &&
                    lhs.TooltipIDEnglish == rhs.TooltipIDEnglish &&
                    lhs.Cursor == rhs.Cursor &&
                    lhs.HelpID == rhs.HelpID &&
                    lhs.MouseFlags == rhs.MouseFlags &&
                    lhs.EventID == rhs.EventID &&
                    lhs.MouseFunction == rhs.MouseFunction &&
                    lhs.ApiData == rhs.ApiData &&
                    lhs.Params == rhs.Params &&
                    lhs.TooltipText == rhs.TooltipText &&
                    lhs.DeltaX == rhs.DeltaX &&
                    lhs.DeltaY == rhs.DeltaY &&
                    lhs.IncEventID == rhs.IncEventID &&
                    lhs.IncEventValue == rhs.IncEventValue &&
                    lhs.DecEventID == rhs.DecEventID &&
                    lhs.DecEventValue == rhs.DecEventValue &&
                    lhs.CallbackEventID == rhs.CallbackEventID &&
                    lhs.CallbackParams == rhs.CallbackParams &&
                    (Math.Abs(lhs.VarScale - rhs.VarScale) < 0.01) &&
                    (Math.Abs(lhs.VarBias - rhs.VarBias) < 0.01) &&
                    (Math.Abs(lhs.ScaleX - rhs.ScaleX) < 0.01) &&
                    (Math.Abs(lhs.ScaleY - rhs.ScaleY) < 0.01) &&
                    lhs.MinValue == rhs.MinValue &&
                    lhs.MaxValue == rhs.MaxValue)
                    return true;
                else
                    return false;
            }
            else // rhs == null
            {
                if (Object.ReferenceEquals(lhs, null))
                    return true;
                else
                    return false;
            }
        }
        public static bool operator != (MouseRect lhs, MouseRect rhs)
        {
            return !(lhs == rhs);
        }
        /// <summary>
        /// Null and non-MouseRect arguments give false; otherwise it defers to the == operator.
        /// </summary>
        public override bool Equals(object obj)
        {
            MouseRect p = obj as MouseRect;
            if ((object)p == null)
            {
                return false;
            }
            return (this == p);
        }

        /// <summary>
        /// Uses only properties that == compares exactly, so equal objects get equal hashes despite
        /// the float tolerance. Null strings add nothing, and the sum wraps on overflow under
        /// default unchecked arithmetic.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;
            hashCode += MouseFlags.GetHashCode() + TooltipID.GetHashCode() + MouseFunction.GetHashCode();
            if (Params != null) hashCode += Params.GetHashCode();
            if (CallbackParams != null) hashCode += CallbackParams.GetHashCode();

            return hashCode;
        }
    }
}
