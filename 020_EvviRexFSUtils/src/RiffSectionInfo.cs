namespace EvviRex.FSUtils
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
        public RiffSectionInfo(bool hasChild, int dataLength)
        {
            HasChild = hasChild;
            DataLength = dataLength;
        }

        public bool HasChild { get; set; }
        public int DataLength { get; set; }
    }
}
