/*
 * Builds lookup tables that map four-character RIFF chunk tags to RiffSectionInfo entries
 * describing how each chunk is treated. One table covers the FS2004 layout. The other covers the
 * FSX-era layout and comes in two variants chosen by a flag. The flag decides whether LODE, ANIB
 * and SHAM are containers, and whether the XAN/XAP animation tags or PART are known. Both methods
 * return a newly built dictionary on every call, so a caller may add or remove entries without
 * affecting later calls.
 */
using System.Collections.Generic;
using EvviRex.Utils.FS;

namespace EvviRex.Utils.FS;

public static class RiffFormatInfo
{
    /// <summary>
    /// Only RIFF and EXTE are marked as having subsections. RIFF also gets 4, matching the RIFF
    /// entry in GetFsxFormatInfo, and every other tag is built with no arguments.
    /// </summary>
    public static Dictionary<string, RiffSectionInfo> GetFs2004FormatInfo()
    {
        // The dictionary uses the default ordinal, case-sensitive string comparison, so a lookup
        // must match a tag exactly, including the trailing space in "BGL ".
        return new Dictionary<string, RiffSectionInfo>
        {
            {
                "RIFF",
                new RiffSectionInfo(true, 4)
            },
            {
                "MDLH",
                new RiffSectionInfo()
            },
            {
                "ISFT",
                new RiffSectionInfo()
            },
            {
                "CRAS",
                new RiffSectionInfo()
            },
            {
                "BBOX",
                new RiffSectionInfo()
            },
            {
                "DICT",
                new RiffSectionInfo()
            },
            {
                "SHAD",
                new RiffSectionInfo()
            },
            {
                "EXTE",
                new RiffSectionInfo(true)
            },
            {
                "TEXT",
                new RiffSectionInfo()
            },
            {
                "MATE",
                new RiffSectionInfo()
            },
            {
                "VERT",
                new RiffSectionInfo()
            },
            {
                "BGL ",
                new RiffSectionInfo()
            },
            {
                "TRAN",
                new RiffSectionInfo()
            },
            {
                "ANIP",
                new RiffSectionInfo()
            },
            {
                "ANIC",
                new RiffSectionInfo()
            },
            {
                "SCEN",
                new RiffSectionInfo()
            },
            {
                "ATTA",
                new RiffSectionInfo()
            },
            {
                "ATTO",
                new RiffSectionInfo()
            },
            {
                "PLAT",
                new RiffSectionInfo()
            }
        };
    }

    /// <summary>
    /// mdlReader defaults to true. Tags added outside the if/else appear in both variants, and the
    /// chosen branch then adds its own set.
    /// </summary>
    public static Dictionary<string, RiffSectionInfo> GetFsxFormatInfo(bool mdlReader = true)
    {
        // Dictionary.Add throws ArgumentException on a duplicate key, so each tag may be added
        // only once along any path through this method.
        Dictionary<string, RiffSectionInfo> dictionary = new Dictionary<string, RiffSectionInfo>();
        // RIFF is a container with dataLength 4 here, as in the FS2004 table.
        dictionary.Add("RIFF", new RiffSectionInfo(hasSubSection: true, dataLength: 4));
        dictionary.Add("MDLH", new RiffSectionInfo());
        dictionary.Add("MDLG", new RiffSectionInfo());
        dictionary.Add("MDLN", new RiffSectionInfo());
        dictionary.Add("SMAP", new RiffSectionInfo());
        dictionary.Add("PARA", new RiffSectionInfo());
        dictionary.Add("CRAS", new RiffSectionInfo());
        dictionary.Add("BBOX", new RiffSectionInfo());
        dictionary.Add("RADI", new RiffSectionInfo());
        // MDLD is one of the containers shared by both variants, along with VERB, LODT, REFL and
        // PLAL.
        dictionary.Add("MDLD", new RiffSectionInfo(hasSubSection: true));
        dictionary.Add("TEXT", new RiffSectionInfo());
        dictionary.Add("MATE", new RiffSectionInfo());
        dictionary.Add("MAT3", new RiffSectionInfo());
        dictionary.Add("PBRM", new RiffSectionInfo());
        dictionary.Add("INDE", new RiffSectionInfo());
        dictionary.Add("IND3", new RiffSectionInfo());
        dictionary.Add("INDX", new RiffSectionInfo());
        dictionary.Add("VERB", new RiffSectionInfo(hasSubSection: true));
        dictionary.Add("VERT", new RiffSectionInfo());
        dictionary.Add("TANS", new RiffSectionInfo());
        dictionary.Add("VTXC", new RiffSectionInfo());
        dictionary.Add("BMAP", new RiffSectionInfo());
        dictionary.Add("SKIN", new RiffSectionInfo());
        dictionary.Add("TRAN", new RiffSectionInfo());
        dictionary.Add("IKJC", new RiffSectionInfo());
        dictionary.Add("IKCL", new RiffSectionInfo());
        dictionary.Add("VISL", new RiffSectionInfo());
        dictionary.Add("MREC", new RiffSectionInfo());
        dictionary.Add("MRE2", new RiffSectionInfo());
        dictionary.Add("MREI", new RiffSectionInfo());
        dictionary.Add("MRI2", new RiffSectionInfo());
        dictionary.Add("AMAP", new RiffSectionInfo());
        dictionary.Add("SCEN", new RiffSectionInfo());
        dictionary.Add("SGAL", new RiffSectionInfo());
        dictionary.Add("SGVL", new RiffSectionInfo());
        dictionary.Add("SGJC", new RiffSectionInfo());
        dictionary.Add("SGBR", new RiffSectionInfo());
        dictionary.Add("SGBN", new RiffSectionInfo());
        dictionary.Add("LODT", new RiffSectionInfo(hasSubSection: true));
        // LODE, ANIB and SHAM appear in both branches with different settings; only one branch
        // runs, so Add never sees them twice.
        if (mdlReader)
        {
            dictionary.Add("LODE", new RiffSectionInfo());
            // In this variant ANIB is a container with 8, while LODE and SHAM are plain entries.
            dictionary.Add("ANIB", new RiffSectionInfo(hasSubSection: true, 8));
            dictionary.Add("SHAM", new RiffSectionInfo());
            dictionary.Add("XANH", new RiffSectionInfo());
            dictionary.Add("XANL", new RiffSectionInfo(hasSubSection: true));
            // XANI takes the largest number in the table, 36, plus a third argument of true that
            // no other entry passes.
            dictionary.Add("XANI", new RiffSectionInfo(hasSubSection: true, 36, true));
            dictionary.Add("XAPS", new RiffSectionInfo());
            dictionary.Add("XAPC", new RiffSectionInfo());
            dictionary.Add("XANS", new RiffSectionInfo(hasSubSection: true, 12));
            dictionary.Add("XANK", new RiffSectionInfo());
        }
        else
        {
            // In this variant LODE is a container with 4, SHAM is a container, ANIB is plain, and
            // PART is known while the X-prefixed animation tags are not.
            dictionary.Add("LODE", new RiffSectionInfo(hasSubSection: true, 4));
            dictionary.Add("PART", new RiffSectionInfo());
            dictionary.Add("ANIB", new RiffSectionInfo());
            dictionary.Add("SHAM", new RiffSectionInfo(hasSubSection: true));
        }
        dictionary.Add("REFL", new RiffSectionInfo(hasSubSection: true));
        dictionary.Add("REFP", new RiffSectionInfo());
        dictionary.Add("ATTO", new RiffSectionInfo());
        dictionary.Add("PLAL", new RiffSectionInfo(hasSubSection: true));
        dictionary.Add("PLAT", new RiffSectionInfo());
        dictionary.Add("SCRP", new RiffSectionInfo());
        dictionary.Add("UVST", new RiffSectionInfo());
        dictionary.Add("EMT1", new RiffSectionInfo());
        return dictionary;
    }
}
