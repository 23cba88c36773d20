/*
 * Turns a scenery into SCASM text for ground polygons. For every placement whose model the scenery
 * holds, it writes an area header and a reference point at the placement's latitude and longitude.
 * Then, for each non-empty model part, it writes a bitmap or colour command, the part's points and
 * one textured polygon per triangle. Parts are first moved into the model's root space with the
 * node transformation, and an area counter gives each area its own end label. Decimals are
 * formatted with the invariant culture.
 */
using System.Globalization;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Writes the SCASM source that scasm.exe assembles into a ground polygon BGL (BglGpWriter):
    /// one area per placed model with its reference point, and per model part the texture or
    /// colour, the points (x east, y up, z north) and one textured polygon per triangle.
    /// </summary>
    public class ScaGpWriter : SceneryWriter
    {
        /// <summary>
        /// Registers the sca extension and description for the single SCA_GP format, with a
        /// one-element MultipleRepresentationSupport array left at its default value.
        /// </summary>
        public ScaGpWriter() : base(["sca"], ["SCASM ground polygon source"], [ShortFormat.SCA_GP], new MultipleRepresentationSupport[1])
        {
        }

        /// <summary>Degrees and decimal minutes, e.g. N47:30.000000 for 47.5.</summary>
        private static string ToCoordinate(double value, char positive, char negative) =>
            string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2:0.000000}", value < 0 ? negative : positive,
                (int)Math.Abs(value), Math.Abs(value) % 1 * 60);

        /// <summary>
        /// Three decimals with a dot separator: for example, 1.23456 becomes 1.235 and 2 becomes
        /// 2.000.
        /// </summary>
        private static string Format(double value) => value.ToString("0.000", CultureInfo.InvariantCulture);

        protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
        {
            // The file is created or overwritten, and it is closed when the method returns, also
            // on an exception.
            using var sca = new StreamWriter(filename);
            sca.WriteLine("; Ground polygons for scasm");
            // Counts written areas so that each gets its own end label: :end0, :end1 and so on.
            int area = 0;
            // Placements whose model the scenery does not contain are skipped, so they use up no
            // area number.
            foreach (var placement in scenery.PlacementList.Where(scenery.ContainsObjectModel))
            {
                var model = scenery.GetObjectModel(placement);
                // For example, -122.25 becomes W122:15.000000: the sign picks the letter, the
                // integer part gives the degrees, and the fraction 0.25 times 60 gives the
                // minutes.
                var latitude = ToCoordinate(placement.Latitude, 'N', 'S');
                var longitude = ToCoordinate(placement.Longitude, 'E', 'W');
                sca.WriteLine($"Area( 5 {latitude} {longitude} 22 )");
                // A scale of zero or less is written as 1.000. The label end{area} names the label
                // written at the close of this same area.
                sca.WriteLine($"    RefPoint( {(ObjectWriterSettings.Default.AbsoluteReferencePoint ? "abs" : "rel")} :end{area} " +
                              $"{Format(placement.Scale > 0 ? placement.Scale : 1)} {latitude} {longitude} v1= 5000 v2= 100 )");
                // Parts marked EmptyLod or without triangles produce no output at all, not even a
                // colour command.
                foreach (var part in model.ModelPartList.Where(p => !p.EmptyLod && p.NumberOfTriangles > 0))
                {
                    // The total transformation from the root node to this part is applied to the
                    // clone, so the written points are in the model's root space.
                    var mesh = (ModelPart)part.Clone();
                    mesh.ApplyTransformationToModelPart(model.RootNode.GetTotalTransformation(part));
                    // The material comes from the original part; only the geometry is taken from
                    // the transformed clone.
                    var material = part.Material;
                    // A diffuse texture name wins; the diffuse colour is written only when there
                    // is no texture name.
                    if (!string.IsNullOrEmpty(material.DiffuseTexture))
                    {
                        sca.WriteLine($"    LoadBitmap( 0 EF 0 0 0 0 {material.DiffuseTexture} )");
                    }
                    else
                    {
                        var color = material.DiffuseColor;
                        // Channels are scaled to 0–255 and truncated, so 0.5 becomes 127 rather
                        // than 128.
                        sca.WriteLine($"    RGBSColor( EF {(int)(color.r * 255)} {(int)(color.g * 255)} {(int)(color.b * 255)} )");
                    }

                    var positions = mesh.PositionArray;
                    var uv = mesh.TextureCoordinateArray;
                    // Point numbers restart at 0 in every part, matching that part's own
                    // IndexArray.
                    for (int i = 0; i < positions.Length / 3; i++)
                    {
                        // Written in the order x, z, y, so the second stored coordinate goes last:
                        // a stored (1, 2, 3) is written as 1.000 3.000 2.000.
                        sca.WriteLine($"    Points( {i} {Format(positions[3 * i])} {Format(positions[3 * i + 2])} {Format(positions[3 * i + 1])} )");
                    }

                    var indices = mesh.IndexArray;
                    // Leftover indices that do not fill a whole triangle are dropped by the
                    // integer division.
                    for (int t = 0; t < indices.Length / 3; t++)
                    {
                        // Each corner is its point number followed by u and v, scaled to 0–255 and
                        // rounded: for example, u 0.5 gives 128 and v 0.25 gives 64.
                        var corners = Enumerable.Range(0, 3).Select(c => indices[3 * t + c])
                            .Select(v => $"{v} {(int)Math.Round(uv[2 * v] * 255)} {(int)Math.Round(uv[2 * v + 1] * 255)}");
                        sca.WriteLine($"    TexPoly( a {string.Join(" ", corners)} )");
                    }
                }

                // Closing label matching the one named in this area's RefPoint.
                sca.WriteLine($"    :end{area}");
                sca.WriteLine("EndA");
                area++;
            }
        }
    }
}
