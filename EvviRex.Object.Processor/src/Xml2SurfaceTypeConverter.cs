/*
 * Reads an airport XML document and writes its aprons as a text file of surface areas. Each Apron
 * node under Airport/Aprons becomes a polygon built from its child nodes' lon and lat attributes.
 * That polygon is triangulated, and the average of its vertices is kept as the apron's reference
 * position. Writing starts only after every apron is read: first a header taken from the bounding
 * box of all triangles, then one Area block per apron. That block lists each triangle corner as a
 * flat-earth offset from the reference position.
 */
namespace EvviRex.Object.Processor
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Xml;
    using System.Xml.Linq;
  using EvviRex.Coordinates;

  using EvviRex.Geometry;

  using DataModel;
  using DataModel.Interfaces;

  /// <summary>
  /// Converts XML containing airport data to ADE ".sca" format.
  /// </summary>
  public static class Xml2SurfaceTypeConverter
  {
    /// <summary>
    /// Convert XML file to SCA.
    /// </summary>
    /// <param name="xmlFile">Input XML file.</param>
    /// <param name="scaFile">Output SCA file.</param>
    public static void ConvertXml2Sca(string xmlFile, string scaFile)
    {
      XmlDocument xmlDoc = new XmlDocument();
      // With no resolver, loading does not fetch external DTDs or entities the XML refers to.
      xmlDoc.XmlResolver = null;
      xmlDoc.Load(xmlFile);

      // Airport
      XmlNode mainNode = xmlDoc.DocumentElement.SelectSingleNode("Airport");
      // Returning here or at the Aprons check means no output file is created.
      if (mainNode == null)
      {
        return;
      }

      // Aprons
      mainNode = mainNode.SelectSingleNode("Aprons");
      if (mainNode == null)
      {
        return;
      }

      // Process polygons
      List<List<Triangle>> allTrianglesList = new List<List<Triangle>>();
      List<Vector3D> positionList = new List<Vector3D>();
      foreach (XmlNode n in mainNode.SelectNodes("Apron"))
      {
        Polygon p = new Polygon();
        Vector3D center = new Vector3D();
        int count = 0;
        // Every child node is read as a vertex, so each one must carry lon and lat attributes.
        foreach (XmlNode v in n.ChildNodes)
        {
          // X holds longitude, Y latitude and Z stays zero.
          Vector3D vc = new Vector3D(Convert.ToDouble(v.Attributes.GetNamedItem("lon").Value, CultureInfo.InvariantCulture), Convert.ToDouble(v.Attributes.GetNamedItem("lat").Value, CultureInfo.InvariantCulture), 0);
          center += vc;
          count++;
          p.AddVertex(new Vertex(Convert.ToDouble(v.Attributes.GetNamedItem("lon").Value, CultureInfo.InvariantCulture), Convert.ToDouble(v.Attributes.GetNamedItem("lat").Value, CultureInfo.InvariantCulture), 0));
        }

        // The reference position is the plain average of the vertices; for example, (4, 50) and
        // (6, 52) give (5, 51).
        center /= count;

        allTrianglesList.Add(Triangulator.TriangulatePolygon(p));
        positionList.Add(center);
      }

      // Passing false overwrites any existing file.
      StreamWriter sw = new StreamWriter(scaFile, false);

      // The box gathers the triangles of every apron, so the header spans all areas.
      BoundingBox bb = new BoundingBox();
      foreach (List<Triangle> allTrianglesSublist in allTrianglesList)
      {
        foreach (Triangle t in allTrianglesSublist)
        {
          bb += t.GetBoundingBox();
        }
      }

      // Header
      sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Header( 1 {0} {1} {2} {3} )", bb.Max.Y, bb.Min.Y, bb.Min.X, bb.Max.X));
      sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "LatRange( {0} {1} )", bb.Min.Y, bb.Max.Y));

      // Body
      for (int n = 0; n < allTrianglesList.Count; n++)
      {
        List<Triangle> allTriangles = allTrianglesList[n];
        Vector3D position = positionList[n];

        CoordinateConverter cc = new CoordinateConverter();

        // Latitude is written before longitude, the reverse of the stored X and Y.
        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Area( 5 {0} {1} 22 )", position.Y, position.X));
        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "RefPoint( 7 : 0.1 {0} {1} v1= 2000 v2= 2000 )", position.Y, position.X));
        for (int u = 0; u < allTriangles.Count; u++)
        {
          Triangle t = allTriangles[u];
          // Labels restart at t0 for each apron.
          sw.WriteLine("SenseBorder( :t{0}", u);
          foreach (Vertex v in t.Vertices)
          {
            Vector3D coorWgs = v.Coor;
            // The offset is measured from the apron's reference position, so 12.34 m is written as
            // 123.
            Vector3D coorXY = cc.LatLongWGS84toFlatEarthXYZ(coorWgs, position);

            // Convert from meters to decimeters
            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}", Math.Round(coorXY.X * 10), Math.Round(coorXY.Y * 10)));
          }

          sw.WriteLine(")");
          sw.WriteLine(":t{0}", u);
        }

        sw.WriteLine(":st");

        sw.WriteLine("SurfaceType( 0 20000 20000 0 )");
        sw.WriteLine("EndA");
        sw.WriteLine("");
      }

      // Closing flushes the buffered lines to disk.
      sw.Close();
    }
  }
}
