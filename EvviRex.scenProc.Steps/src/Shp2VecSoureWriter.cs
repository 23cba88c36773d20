/*
 * Produces the two parts of a vector source: a shape file of features written through the OGR
 * export helper, and an XML metadata file that lists the attribute blocks for one vector type.
 * WriteSHP is static and independent of the instance. WriteXML opens a StreamWriter into the
 * xmlWriter field, writes the header, hands each attribute block to WriteXmlAttributeBlock, and
 * then closes the writer. WriteXmlAttributeBlock writes through that field, so it only works while
 * a WriteXML call has the file open. Two WriteXML calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProc.DataModel;
using OSGeo.OGR;
using System.IO;
using System.Windows.Forms;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Coordinates;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Shp2VecSoureWriter
    /// </summary>
    public class Shp2VecSoureWriter
    {
        /// <summary>
        /// XML writer
        /// </summary>
        private StreamWriter xmlWriter;

        /// <summary>
        /// Write a SHP component file
        /// </summary>
        /// <param name="feats">List of features</param>
        /// <param name="filename">Filename to write</param>
        /// <param name="is3D">Write 3D shape</param>
        public static void WriteSHP(List<BaseFeature> feats, string filename, bool is3D)
        {
            // The layer is named terrain_vec and written with OGR's ESRI Shapefile driver, and
            // is3D is passed straight through.
            ExportOgr exportOgr = new ExportOgr();
            exportOgr.OGRWriteFeatures(feats, filename, "terrain_vec", "ESRI Shapefile", is3D);
        }

        /// <summary>
        /// Write an XML component file
        /// </summary>
        /// <param name="filename">Filename to write</param>
        /// <param name="vectorType">Vector type</param>
        public void WriteXML(string filename, VectorType vectorType)
        {
            // This StreamWriter constructor creates the file or overwrites an existing one. The
            // writer is kept in the field so that WriteXmlAttributeBlock can append to the same
            // file.
            xmlWriter = new StreamWriter(filename);
            xmlWriter.WriteLine("<?xml version=\"1.0\"?>");
            xmlWriter.WriteLine("<metadata xml:lang=\"en\">");
            xmlWriter.WriteLine("<FlightSim>");
            // The clip level is 11 for every type except FREEWAYTRAFFIC, which uses 15.
            int clipLevel = 11;
            if (vectorType == VectorType.FREEWAYTRAFFIC)
                clipLevel = 15;

            // The {0} placeholder is filled by WriteLine's format overload. For example, clipLevel
            // 15 gives <Geometry clipLevel="15"></Geometry>.
            xmlWriter.WriteLine("<Geometry clipLevel=\"{0}\"></Geometry>", clipLevel);
            xmlWriter.WriteLine("<AttributeSet>");

            // Most types write their own block followed by a Texture block that always carries the
            // same GUID. FREEWAYTRAFFIC and WATERPOLYGPS write no Texture block, WATERPOLY adds a
            // Slope block, and MSFS_EXCLUDE writes extra exclusion blocks. A VectorType with no
            // case here leaves the AttributeSet element empty.
            switch (vectorType)
            {
                case VectorType.ROAD:
                    WriteXmlAttributeBlock("Roads", "{560FA8E6-723D-407D-B730-AE08039102A5}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.RAILROAD:
                    WriteXmlAttributeBlock("Railways", "{33239EB4-D2B8-46F5-98AB-47B3D0922E2A}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.UTILITY:
                    WriteXmlAttributeBlock("Utilities", "{C7ACE4AE-871D-4938-8BDC-BB29C4BBF4E3}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.AIRPORTBOUND:
                    WriteXmlAttributeBlock("AirportBounds", "{359C73E8-06BE-4FB2-ABCB-EC942F7761D0}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.EXCLUSION:
                    WriteXmlAttributeBlock("Exclusions", "{AC39CDCB-DB78-4628-9A7C-051DA7AC864A}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.FREEWAYTRAFFIC:
                    // This is the only block that uses all three field pairs: Uuid, NumberOfLanes
                    // and TrafficDirection.
                    WriteXmlAttributeBlock("FreewayTrafficRoads", "{54B91ED8-BC02-41B7-8C3B-2B8449FF85EC}", "Uuid", "GUID", "NumberOfLanes", "UINT8", "TrafficDirection", "CHAR");
                    break;
                case VectorType.PARK:
                    WriteXmlAttributeBlock("Parks", "{91CB4A9B-9398-48E6-81DA-70AEA3295914}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.SHORELINE:
                    WriteXmlAttributeBlock("Shorelines", "{0CBC8FAD-DF73-40A1-AD2B-FE62F8004F6F}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.STREAM:
                    WriteXmlAttributeBlock("Streams", "{714BF912-F9DF-467E-80AE-28EB27374DBD}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    break;
                case VectorType.WATERPOLY:
                    WriteXmlAttributeBlock("WaterPolies", "{956A42AD-EC8A-41BE-B7CB-C68B5FF1727E}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    // One block holds two FLOAT32 fields, SlopeX and SlopeY, through the optional
                    // second pair.
                    WriteXmlAttributeBlock("Slope", "{CEB07D86-3605-44BE-B48A-97F8D01B74DE}", "SlopeX", "FLOAT32", "SlopeY", "FLOAT32");
                    break;
                case VectorType.WATERPOLYGPS:
                    WriteXmlAttributeBlock("WaterPoliesGPS", "{EA0C44F7-01DE-4D10-97EB-FB5510EB7B72}", "Uuid", "GUID");
                    break;
                case VectorType.MSFS_EXCLUDE:
                    // The Version block with a STRING field comes first. AirportBounds and Texture
                    // follow, and then five single-field flag blocks.
                    WriteXmlAttributeBlock("Version", "{CE85242F-4110-4706-8344-1F3A8EE422BE}", "version", "STRING");
                    WriteXmlAttributeBlock("AirportBounds", "{359C73E8-06BE-4FB2-ABCB-EC942F7761D0}", "Uuid", "GUID");
                    WriteXmlAttributeBlock("Texture", "{1B6A15BB-05FB-4401-A8D1-BB520E84904C}", "Guid", "GUID");
                    WriteXmlAttributeBlock("ExclusionFlags", "{4CACC252-E6DC-419A-B20C-16EC601DF70E}", "Exclusion", "UINT32");
                    WriteXmlAttributeBlock("ExcludeDetectedBuildings", "{5C1A2387-1F07-47DF-A569-962CF6258E55}", "DBuilding", "UINT8");
                    WriteXmlAttributeBlock("ExcludeOSMBuildings", "{F3C2635D-9F2F-458F-8663-90B3837BED09}", "OBuilding", "UINT8");
                    WriteXmlAttributeBlock("ExcludeMSBuildings", "{F78A3074-8AD5-4B8B-92C4-C1C948BB7AA5}", "MSBuilding", "UINT8");
                    WriteXmlAttributeBlock("ExcludeTIN", "{18B58CBF-AE02-4A19-8AA9-3809E8E73400}", "ExcludeTIN", "UINT8");
                    break;
            }

            // These closing tags mirror the three elements opened at the top. Close then flushes
            // the text and releases the file.
            xmlWriter.WriteLine("</AttributeSet>");
            xmlWriter.WriteLine("</FlightSim>");
            xmlWriter.WriteLine("</metadata>");
            xmlWriter.Close();
        }

        /// <summary>
        /// Write an attribute block
        /// </summary>
        /// <param name="name">Attribute name</param>
        /// <param name="guid">Attribute GUID</param>
        /// <param name="fieldName">Attribute field name</param>
        /// <param name="fieldType">Attribute field type</param>
        /// <param name="fieldName2">Second field name (if applicable)</param>
        /// <param name="fieldType2">Second field type (if applicable)</param>
        /// <param name="fieldName3">Third field name (if applicable)</param>
        /// <param name="fieldType3">Third field type (if applicable)</param>
        private void WriteXmlAttributeBlock(string name, string guid, string fieldName, string fieldType, string fieldName2 = null, string fieldType2 = null, string fieldName3 = null, string fieldType3 = null)
        {
            // The name and guid are inserted verbatim with no XML escaping, so they must not
            // contain quotes or angle brackets.
            xmlWriter.WriteLine("<AttributeBlock name=\"{0}\" guid=\"{1}\">", name, guid);
            xmlWriter.WriteLine("<Field name=\"{0}\" type=\"{1}\" />", fieldName, fieldType);
            // Optional pairs are checked only by their name. A non-null name with a null type
            // writes type="", because String.Format renders a null argument as empty text.
            if (fieldName2 != null)
                xmlWriter.WriteLine("<Field name=\"{0}\" type=\"{1}\" />", fieldName2, fieldType2);
            // The third pair is checked separately from the second, so fields appear in the order
            // their pairs are passed.
            if (fieldName3 != null)
                xmlWriter.WriteLine("<Field name=\"{0}\" type=\"{1}\" />", fieldName3, fieldType3);
            xmlWriter.WriteLine("</AttributeBlock>");
        }
    }

}
