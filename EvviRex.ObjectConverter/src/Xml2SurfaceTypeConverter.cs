/*
 * Converts airport aprons read from an XML document into a text scenery file in which each apron
 * becomes a triangulated area. Each apron's vertices are read as longitude and latitude, averaged
 * into a reference point and triangulated. The bounds of all triangles form the header. Each apron
 * is then written around its reference point, with its triangle corners given as flat-earth
 * offsets from that point.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace EvviRex.ObjectConverter
{
    //! Convert the airports' aprons to a sca file
    public class Xml2SurfaceTypeConverter
    {
        public void ConvertXML2SCA(string xmlfile, string scafile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlfile);
            XmlNode dataNode = xmlDoc.DocumentElement.SelectSingleNode("Airport");
            // Without an Airport element, or without Aprons below it, the method returns before
            // the output file is opened, so no file is written.
            if (dataNode == null) return;
            dataNode = dataNode.SelectSingleNode("Aprons");
            if (dataNode == null) return;

            List<List<Triangle>> buffer = new List<List<Triangle>>();
            List<Vector3D> refPos = new List<Vector3D>();

            foreach (XmlNode node in dataNode.SelectNodes("Apron"))
            {
                Polygon p = new Polygon();
                Vector3D posCenter = new Vector3D();
                int points = 0;
                foreach (XmlNode node2 in node.ChildNodes)
                {
                    // The vector holds longitude in x and latitude in y; the header and area lines
                    // below rely on this order.
                    Vector3D pos = new Vector3D(Convert.ToDouble(node2.Attributes.GetNamedItem("lon").Value, CultureInfo.InvariantCulture), Convert.ToDouble(node2.Attributes.GetNamedItem("lat").Value, CultureInfo.InvariantCulture), 0);
                    posCenter += pos;
                    points++;
                    p.AddVertex(new Vertex(Convert.ToDouble(node2.Attributes.GetNamedItem("lon").Value, CultureInfo.InvariantCulture), Convert.ToDouble(node2.Attributes.GetNamedItem("lat").Value, CultureInfo.InvariantCulture), 0));
                }
                // The reference point is the plain mean of the vertices, e.g. (0,0), (2,0), (2,2)
                // and (0,2) give (1,1).
                posCenter /= points;
                buffer.Add(Triangulator.TriangulatePolygon(p));
                refPos.Add(posCenter);
            }

            StreamWriter sw = new StreamWriter(scafile, false);
            BoundingBox bound = new BoundingBox();
            foreach (var b in buffer)
            {
                foreach (var t in b)
                    bound += t.GetBoundingBox();
            }
            // The bounds are written as maximum latitude, minimum latitude, minimum longitude and
            // maximum longitude.
            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Header( 1 {0} {1} {2} {3} )", bound.max.y, bound.min.y, bound.min.x, bound.max.x));
            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "LatRange( {0} {1} )", bound.min.y, bound.max.y));
            for (int i = 0; i < buffer.Count; i++)
            {
                List<Triangle> tl = buffer[i];
                Vector3D rp = refPos[i];
                CoordinateConverter cc = new CoordinateConverter();
                // The reference point is written latitude first, then longitude.
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Area( 5 {0} {1} 22 )", rp.y, rp.x));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "RefPoint( 7 : 0.1 {0} {1} v1= 2000 v2= 2000 )", rp.y, rp.x));
                for (int j = 0; j < tl.Count; j++)
                {
                    Triangle t = tl[j];
                    // Triangle labels restart at t0 for every apron.
                    sw.WriteLine("SenseBorder( :t{0}", j);
                    foreach (Vertex v in t.Vertices)
                    {
                        Vector3D p3 = v.Coor;
                        Vector3D p4 = cc.LatLongWGS84toFlatEarthXYZ(p3, rp);
                        // Offsets are scaled by ten and rounded, so an x offset of 12.34 is
                        // written as 123.
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}", Math.Round(p4.x * 10), Math.Round(p4.y * 10)));
                    }
                    sw.WriteLine(")");
                    sw.WriteLine(":t{0}", j);
                }
                sw.WriteLine(":st");
                sw.WriteLine("SurfaceType( 0 20000 20000 0 )");
                sw.WriteLine("EndA");
                sw.WriteLine();
            }
            sw.Close();
        }
    }
}
