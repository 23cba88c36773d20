using System;
using System.Collections.Generic;

namespace EvviRex.Utils
{
    /// <summary>
    /// Table of the chunk ids the reader knows. A chunk id missing from it makes RIFFObject throw
    /// KeyNotFoundException while reading, so every chunk that can appear in a file needs an entry
    /// here. Keys must be exactly four characters, because ids are read as four chars.
    /// </summary>
    public class RIFFFormatInfo
    {
        /// <summary>
        /// For each chunk, the first argument true means its body is parsed as nested chunks, after
        /// DataLength leading bytes kept as the section's own data. False means the whole body is
        /// kept as raw bytes and never searched for children. Dictionary.Add throws on a repeated
        /// id, so each id may appear only once.
        /// </summary>
        public static Dictionary<string, RIFFSectionInfo> GetFSXFormatInfo()
        {
            Dictionary<string, RIFFSectionInfo> formatInfo = new Dictionary<string, RIFFSectionInfo>();
            // The top-level header is read directly by RIFFObject.Read; this entry is used only
            // when a RIFF chunk appears nested.
            formatInfo.Add(
                "RIFF",  // RIFF
                new RIFFSectionInfo(true, 4));
            formatInfo.Add(
                "MDLH",  // Model Header
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MDLG",  // Group
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MDLN",  // Group Definition
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SMAP",  // RIFFLink Map
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "PARA",  // ModelLink#GetType()
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "CRAS",  // Cast Shadow Flag
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "BBOX",  // Bounding Box
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "RADI",  // Radius
                new RIFFSectionInfo(false, 0));
            // Containers like this keep no data of their own; all their bytes are children.
            formatInfo.Add(
                "MDLD",  // Model Data
                new RIFFSectionInfo(true, 0));
            formatInfo.Add(
                "TEXT",  // City Model Texture List
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MATE",  // Model Material List (version 2)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MAT3",  // Model Material List (version 3)
                new RIFFSectionInfo(false, 0));
    formatInfo.Add(
                "INDE",  // Index List (version 2)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "IND3",  // Index List (version 3)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "VERB",  // Vertex Batch (from preview release of gmax converter, no version)
                new RIFFSectionInfo(true, 0));
            formatInfo.Add(
                "VERT",  // Vertex Buffer (version 2)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "TANS",  // Tangent Space Vertex Buffer (version 2)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "BMAP",  // Bump Map Data (version 2)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SKIN",  // Skin List
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "TRAN",  // Transformation Type
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "IKJC",  // IK Joint Controller
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "VISL",  // Model Visibility List
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MREC",  // Mouse Rectangle
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MRE2",  // Mouse Rectangle (v2)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MREI",  // Mouse Rectangle (v3)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "MRI2",  // Mouse Rectangle (v4)
                new RIFFSectionInfo(false, 0));
            
            formatInfo.Add(
                "AMAP",  // Animation Data (version 2)
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SCEN",  // Scenery Data
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SGAL",  // Scenery Animation List
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SGVL",  // Scenery Visibility List
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SGJC",  // Scenery Joint Controller
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SGBR",  // Scenery Breakable Objects configuration
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "LODT",  // CityScript Lod Table
                new RIFFSectionInfo(true, 0));
            // LODE, like a nested RIFF, is a container with its own data: its first 4 bytes are kept as Data and
            // the rest is read as child chunks.
            formatInfo.Add(
                "LODE",  // CityScript LOD Table Entry
                new RIFFSectionInfo(true, 4));
            formatInfo.Add(
                "PART",  // Particle Data: Version 2
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "ANIB",  // Animated Model Behavior List: Version 2
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "SHAM",  // Shadow Data
                new RIFFSectionInfo(true, 0));
            formatInfo.Add(
                "REFL",  // Reflection Data
                new RIFFSectionInfo(true, 0));
            formatInfo.Add(
                "REFP",  // Reflection Map List
                new RIFFSectionInfo(false, 0));
            
            formatInfo.Add(
                "ATTO",  // Project3d callable vehicle for ATC aircraft
                new RIFFSectionInfo(false, 0));
            formatInfo.Add(
                "PLAL",  // Project3d RIFF used to export a player aircraft to CFG
                new RIFFSectionInfo(true, 0));
            formatInfo.Add(
                "PLAT",  // Project3d callable vehicle for ATC aircraft
                new RIFFSectionInfo(false, 0));
            return formatInfo;
        }
    }
}
