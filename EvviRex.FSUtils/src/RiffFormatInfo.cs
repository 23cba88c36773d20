/*
 * Builds lookup tables of the top-level chunk identifiers of two model file layouts, mapping each
 * four-character ID to a RiffSectionInfo built from a flag and a number. Each method builds and
 * returns a new dictionary on every call, so a caller may change its copy without affecting
 * another's. The second method takes a flag that swaps in one of two sets of extra entries before
 * a shared set is appended.
 */
using System.Collections.Generic;
using System.Drawing.Design;

namespace EvviRex.FSUtils
{
    public static class RiffFormatInfo
    {

        #region RIFF info

        /// <summary>
        /// Gets the format information of the FS2002/FS2004 mdl file format
        /// (At the moment only top-level sections)
        /// </summary>
        public static Dictionary<string, RiffSectionInfo> GetFS2004FormatInfo()
        {
            // Keys use the default ordinal comparer, so lookups are case-sensitive: "RIFF"
            // matches, "riff" does not. The "BGL " key keeps its trailing space so it stays four
            // characters long like every other ID.
            Dictionary<string, RiffSectionInfo> dict = new Dictionary<string, RiffSectionInfo>
            {
                { "RIFF", new RiffSectionInfo(true, 4)},
                { "MDLH", new RiffSectionInfo(false, 0)},
                { "ISFT", new RiffSectionInfo(false, 0)},
                { "CRAS", new RiffSectionInfo(false, 0)},
                { "BBOX", new RiffSectionInfo(false, 0)},
                { "DICT", new RiffSectionInfo(false, 0)},
                { "SHAD", new RiffSectionInfo(false, 0)},
                { "EXTE", new RiffSectionInfo(true, 0)},
                { "TEXT", new RiffSectionInfo(false, 0)},
                { "MATE", new RiffSectionInfo(false, 0)},
                { "VERT", new RiffSectionInfo(false, 0)},
                { "BGL ", new RiffSectionInfo(false, 0)},
                { "TRAN", new RiffSectionInfo(false, 0)},
                { "ANIP", new RiffSectionInfo(false, 0)},
                { "ANIC", new RiffSectionInfo(false, 0)},
                { "SCEN", new RiffSectionInfo(false, 0)},
                { "ATTA", new RiffSectionInfo(false, 0)},
                { "ATTO", new RiffSectionInfo(false, 0)},
                { "PLAT", new RiffSectionInfo(false, 0)},
            };

            // A null is never returned; the dictionary always holds the entries above.
            return dict;
        }

        /// <summary>
        /// Gets the format information of the FSX/P3D0-P3D6 mdl file format
        /// (At the moment only top-level sections)
        /// </summary>
        public static Dictionary<string, RiffSectionInfo> GetFSXFormatInfo(bool mdlReader = true)
        {
            // The initializer holds the entries shared by both reader modes. Add throws
            // ArgumentException on a key already present, so no ID added below may repeat one
            // listed here.
            Dictionary<string, RiffSectionInfo> dict = new Dictionary<string, RiffSectionInfo>
            {
                { "RIFF", new RiffSectionInfo(true, 4)},
                { "MDLH", new RiffSectionInfo(false, 0)},
                { "MDLG", new RiffSectionInfo(false, 0)},
                { "MDLN", new RiffSectionInfo(false, 0)},
                { "SMAP", new RiffSectionInfo(false, 0)},
                { "PARA", new RiffSectionInfo(false, 0)},
                { "CRAS", new RiffSectionInfo(false, 0)},
                { "BBOX", new RiffSectionInfo(false, 0)},
                { "RADI", new RiffSectionInfo(false, 0)},
                { "MDLD", new RiffSectionInfo(true, 0)},
                { "TEXT", new RiffSectionInfo(false, 0)},
                { "MATE", new RiffSectionInfo(false, 0)},
                { "MAT3", new RiffSectionInfo(false, 0)},
                { "PBRM", new RiffSectionInfo(false, 0)},
                { "INDE", new RiffSectionInfo(false, 0)},
                { "IND3", new RiffSectionInfo(false, 0)},
                { "INDX", new RiffSectionInfo(false, 0)},
                { "VERB", new RiffSectionInfo(true, 0)},
                { "VERT", new RiffSectionInfo(false, 0)},
                { "TANS", new RiffSectionInfo(false, 0)},
                { "VTXC", new RiffSectionInfo(false, 0)},
                { "BMAP", new RiffSectionInfo(false, 0)},
                { "SKIN", new RiffSectionInfo(false, 0)},
                { "TRAN", new RiffSectionInfo(false, 0)},
                { "IKJC", new RiffSectionInfo(false, 0)},
                { "IKCL", new RiffSectionInfo(false, 0)},
                { "VISL", new RiffSectionInfo(false, 0)},
                { "MREC", new RiffSectionInfo(false, 0)},
                { "MRE2", new RiffSectionInfo(false, 0)},
                { "MREI", new RiffSectionInfo(false, 0)},
                { "MRI2", new RiffSectionInfo(false, 0)},
                { "AMAP", new RiffSectionInfo(false, 0)},
                { "SCEN", new RiffSectionInfo(false, 0)},
                { "SGAL", new RiffSectionInfo(false, 0)},
                { "SGVL", new RiffSectionInfo(false, 0)},
                { "SGJC", new RiffSectionInfo(false, 0)},
                { "SGBR", new RiffSectionInfo(false, 0)},
                { "SGBN", new RiffSectionInfo(false, 0)},
                { "LODT", new RiffSectionInfo(true, 0)}
            };

            // With mdlReader true (the default), LODE, ANIB and SHAM get one set of values and the
            // X-prefixed IDs are added; with false, the same three IDs get different values and
            // PART is added instead. For example, ANIB maps to (true, 8) in the first mode and
            // (false, 0) in the second.
            if (mdlReader)
            {
                dict.Add("LODE", new RiffSectionInfo(false, 0));
                dict.Add("ANIB", new RiffSectionInfo(true, 8));
                dict.Add("SHAM", new RiffSectionInfo(false, 0));
                dict.Add("XANH", new RiffSectionInfo(false, 0));
                dict.Add("XANL", new RiffSectionInfo(true, 0));
                dict.Add("XANI", new RiffSectionInfo(true, 45));
                dict.Add("XAPS", new RiffSectionInfo(false, 0));
                dict.Add("XAPC", new RiffSectionInfo(false, 0));
                dict.Add("XANS", new RiffSectionInfo(true, 12));
                dict.Add("XANK", new RiffSectionInfo(false, 0));
            }
            else
            {
                // LODE gets (true, 4) here against (false, 0) in the other branch, and SHAM gets
                // (true, 0) against (false, 0).
                dict.Add("LODE", new RiffSectionInfo(true, 4));
                dict.Add("PART", new RiffSectionInfo(false, 0));
                dict.Add("ANIB", new RiffSectionInfo(false, 0));
                dict.Add("SHAM", new RiffSectionInfo(true, 0));
            }

            // These entries are added in both modes, so the two results share them as well as the
            // initializer's.
            dict.Add("REFL", new RiffSectionInfo(true, 0));
            dict.Add("REFP", new RiffSectionInfo(false, 0));
            dict.Add("ATTO", new RiffSectionInfo(false, 0));
            dict.Add("PLAL", new RiffSectionInfo(true, 0));
            dict.Add("PLAT", new RiffSectionInfo(false, 0));
            dict.Add("SCRP", new RiffSectionInfo(false, 0));
            dict.Add("UVST", new RiffSectionInfo(false, 0));
            dict.Add("EMT1", new RiffSectionInfo(false, 0));

            // An ID absent from the chosen mode, such as PART when mdlReader is true, has no
            // entry, and the dictionary indexer throws KeyNotFoundException for it.
            return dict;
        }

        #endregion
    }
}
