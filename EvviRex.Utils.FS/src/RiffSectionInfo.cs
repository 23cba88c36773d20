namespace EvviRex.Utils.FS
{
    /// <summary>
    ///     RIFF Format Info Holder
    /// </summary>
    public class RiffSectionInfo
    {
        /// <summary>
        /// HasChild: read DataLength bytes, then child sections. Otherwise the whole body is read
        /// as opaque data.
        /// </summary>
        /// <remarks>isAnimation: RiffFormatInfo sets it for XANI; no reader looks at it.</remarks>
        public RiffSectionInfo(bool hasSubSection = false, int dataLength = 0, bool isAnimation = false)
        {
            HasChild = hasSubSection;
            DataLength = dataLength;
        }

        /// <summary>
        /// The order EvviRex.Object.Reader's Mdl_Bgl/MdlXReader writes: fixed data length first.
        /// </summary>
        public RiffSectionInfo(int dataLength, bool hasSubSection) : this(hasSubSection, dataLength)
        {
        }

        public bool HasChild { get; set; }
        public int DataLength { get; set; }
    }
}
