// Stand-in for ProjApi: PROJ.4's pj_init_plus and pj_transform. A "+proj=..." definition becomes a
// ProjNET coordinate system (built as OGC WKT), and pj_transform runs ProjNET's transformation
// between two of them, with PROJ.4's conventions: geographic coordinates in radians, projected ones
// in the definition's units, points point_offset entries apart.
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace ProjApi
{
    public static class Proj
    {
        /// <summary>Coordinate systems by handle - 1; HasDatum tells whether the definition named a datum or a shift to WGS84.</summary>
        private static readonly List<(CoordinateSystem System, bool HasDatum)> Systems = new List<(CoordinateSystem, bool)>();
        private static readonly Dictionary<(IntPtr, IntPtr), MathTransform[]> Transforms = new Dictionary<(IntPtr, IntPtr), MathTransform[]>();

        /// <summary>Ellipsoids by PROJ name: semi-major axis (m) and inverse flattening.</summary>
        private static readonly Dictionary<string, (double A, double Rf)> Ellipsoids = new Dictionary<string, (double, double)>
        {
            ["WGS84"] = (6378137, 298.257223563), ["GRS80"] = (6378137, 298.257222101), ["WGS72"] = (6378135, 298.26),
            ["intl"] = (6378388, 297), ["bessel"] = (6377397.155, 299.1528128), ["clrk66"] = (6378206.4, 294.9786982),
            ["clrk80"] = (6378249.145, 293.4663), ["airy"] = (6377563.396, 299.3249646), ["krass"] = (6378245, 298.3)
        };

        /// <summary>Datums PROJ names without a grid: their ellipsoid and shift to WGS84.</summary>
        private static readonly Dictionary<string, (string Ellipsoid, string ToWgs84)> Datums = new Dictionary<string, (string, string)>
        {
            ["WGS84"] = ("WGS84", "0,0,0"), ["NAD83"] = ("GRS80", "0,0,0")
        };

        private static readonly Dictionary<string, string> Units = new Dictionary<string, string>
        {
            ["m"] = "1", ["km"] = "1000", ["ft"] = "0.3048", ["us-ft"] = "0.304800609601219"
        };

        /// <summary>PROJ projection name: OGC projection name and its parameters as (OGC name, PROJ name, default).</summary>
        private static readonly Dictionary<string, (string Name, (string Wkt, string Proj, double Default)[] Parameters)> Projections =
            new Dictionary<string, (string, (string, string, double)[])>
            {
                ["tmerc"] = ("Transverse_Mercator", new[] { ("latitude_of_origin", "lat_0", 0.0), ("central_meridian", "lon_0", 0), ("scale_factor", "k", 1) }),
                ["merc"] = ("Mercator_1SP", new[] { ("latitude_of_origin", "lat_0", 0.0), ("central_meridian", "lon_0", 0), ("scale_factor", "k", 1) }),
                ["lcc"] = ("Lambert_Conformal_Conic_2SP", new[] { ("standard_parallel_1", "lat_1", 0.0), ("standard_parallel_2", "lat_2", double.NaN),
                                                                  ("latitude_of_origin", "lat_0", 0), ("central_meridian", "lon_0", 0) }),
                ["aea"] = ("Albers_Conic_Equal_Area", new[] { ("standard_parallel_1", "lat_1", 0.0), ("standard_parallel_2", "lat_2", double.NaN),
                                                              ("latitude_of_center", "lat_0", 0), ("longitude_of_center", "lon_0", 0) }),
                ["laea"] = ("Lambert_Azimuthal_Equal_Area", new[] { ("latitude_of_center", "lat_0", 0.0), ("longitude_of_center", "lon_0", 0) }),
                ["sterea"] = ("Oblique_Stereographic", new[] { ("latitude_of_origin", "lat_0", 0.0), ("central_meridian", "lon_0", 0), ("scale_factor", "k", 1) }),
                ["poly"] = ("Polyconic", new[] { ("latitude_of_origin", "lat_0", 0.0), ("central_meridian", "lon_0", 0) }),
                ["cass"] = ("Cassini_Soldner", new[] { ("latitude_of_origin", "lat_0", 0.0), ("central_meridian", "lon_0", 0) })
            };

        /// <summary>A handle to the coordinate system that the PROJ.4 definition describes, IntPtr.Zero if it can't be read.</summary>
        public static IntPtr pj_init_plus(string definition)
        {
            CoordinateSystem system;
            Dictionary<string, string> parameters = Parse(definition);
            try
            {
                // Some definitions that PROJ.4 accepts give IntPtr.Zero here. Any projection,
                // ellipsoid, datum or unit missing from the tables above throws and is caught. So
                // does a +init=... definition, which has no +proj key here, while PROJ.4 reads it
                // from its init files.
                system = new CoordinateSystemFactory().CreateFromWkt(ToWkt(parameters));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
            lock (Systems)
            {
                Systems.Add((system, parameters.ContainsKey("datum") || parameters.ContainsKey("towgs84")));
                return new IntPtr(Systems.Count);
            }
        }

        /// <summary>
        /// Transforms point_count points in place (z may be null); failed points become infinity. 0 on success.
        /// As in PROJ.4, the datum is shifted only when both definitions name one; otherwise latitude and
        /// longitude pass from one ellipsoid to the other unchanged.
        /// </summary>
        public static int pj_transform(IntPtr src, IntPtr dst, long point_count, int point_offset, double[] x, double[] y, double[] z)
        {
            MathTransform[] transforms;
            CoordinateSystem source, target;
            lock (Systems)
            {
                if (src.ToInt64() < 1 || src.ToInt64() > Systems.Count || dst.ToInt64() < 1 || dst.ToInt64() > Systems.Count)
                    return -1;
                (source, bool sourceDatum) = Systems[(int)src - 1];
                (target, bool targetDatum) = Systems[(int)dst - 1];
                if (!Transforms.TryGetValue((src, dst), out transforms))
                {
                    var factory = new CoordinateTransformationFactory();
                    transforms = sourceDatum && targetDatum
                        ? new[] { factory.CreateFromCoordinateSystems(source, target).MathTransform }
                        : new[] { factory.CreateFromCoordinateSystems(source, Geographic(source)).MathTransform,
                                  factory.CreateFromCoordinateSystems(Geographic(target), target).MathTransform };
                    Transforms[(src, dst)] = transforms;
                }
            }
            double inScale = source is GeographicCoordinateSystem ? 180 / Math.PI : 1;
            double outScale = target is GeographicCoordinateSystem ? Math.PI / 180 : 1;
            int result = 0;
            for (long i = 0; i < point_count; i++)
            {
                long k = i * Math.Max(point_offset, 1);
                double px = x[k] * inScale, py = y[k] * inScale, pz = z?[k] ?? 0;
                try
                {
                    foreach (MathTransform transform in transforms)
                        transform.Transform(ref px, ref py, ref pz);
                    x[k] = px * outScale;
                    y[k] = py * outScale;
                    if (z != null) z[k] = pz;
                }
                catch (Exception)
                {
                    x[k] = y[k] = double.PositiveInfinity;
                    result = -14;
                }
            }
            return result;
        }

        private static CoordinateSystem Geographic(CoordinateSystem system) =>
            system is ProjectedCoordinateSystem projected ? projected.GeographicCoordinateSystem : system;

        private static Dictionary<string, string> Parse(string definition)
        {
            var parameters = new Dictionary<string, string>();
            foreach (string token in (definition ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string item = token.TrimStart('+');
                int equals = item.IndexOf('=');
                parameters[equals < 0 ? item : item.Substring(0, equals)] = equals < 0 ? string.Empty : item.Substring(equals + 1);
            }
            return parameters;
        }

        private static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        private static double Get(Dictionary<string, string> p, string name, double fallback) =>
            p.TryGetValue(name, out string value) ? double.Parse(value, CultureInfo.InvariantCulture) : fallback;

        private static string ToWkt(Dictionary<string, string> p)
        {
            string proj = p["proj"];
            if (proj == "utm")
            {
                int zone = (int)Get(p, "zone", double.NaN);
                // When +zone is missing, PROJ.4 takes the zone whose central meridian is nearest
                // +lon_0. Here a missing or out-of-range zone throws, so pj_init_plus returns
                // IntPtr.Zero.
                if (zone < 1 || zone > 60) throw new ArgumentException("utm needs +zone=1..60");
                p["lon_0"] = Number(zone * 6 - 183);
                p["k"] = "0.9996";
                p["x_0"] = "500000";
                p["y_0"] = p.ContainsKey("south") ? "10000000" : "0";
                proj = "tmerc";
            }
            if (p.TryGetValue("k_0", out string k0)) p["k"] = k0;

            // +nadgrids and other grid-shift parameters, which PROJ.4 applies, are never read
            // here, so only a +datum from the table or a +towgs84 shift is ever used.
            string datumName = p.TryGetValue("datum", out string datum) ? datum : "unknown";
            string towgs84 = p.TryGetValue("towgs84", out string shift) ? shift : null;
            if (datum != null)
            {
                (string ellipsoid, string datumShift) = Datums[datum];
                p["ellps"] = ellipsoid;
                towgs84 ??= datumShift;
            }
            (double a, double rf) = Ellipsoids[p.TryGetValue("ellps", out string ellps) ? ellps : "WGS84"];
            if (p.ContainsKey("R")) (a, rf) = (Get(p, "R", 0), 0);
            if (p.ContainsKey("a")) a = Get(p, "a", a);
            if (p.ContainsKey("rf")) rf = Get(p, "rf", rf);
            if (p.ContainsKey("b")) { double b = Get(p, "b", a); rf = b == a ? 0 : a / (a - b); }
            string shiftWkt = towgs84 == null ? string.Empty
                : ",TOWGS84[" + string.Join(",", (towgs84 + ",0,0,0,0").Split(',').Take(7)) + "]";
            // The prime meridian is always Greenwich, because +pm, which PROJ.4 honours, is never
            // read.
            string geographic = $"GEOGCS[\"{datumName}\",DATUM[\"{datumName}\",SPHEROID[\"{ellps ?? "WGS84"}\",{Number(a)},{Number(rf)}]{shiftWkt}]," +
                                "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
            if (proj == "latlong" || proj == "longlat" || proj == "latlon" || proj == "lonlat")
                return geographic;

            string metersPerUnit = p.TryGetValue("to_meter", out string toMeter) ? toMeter : Units[p.TryGetValue("units", out string units) ? units : "m"];
            double unit = double.Parse(metersPerUnit, CultureInfo.InvariantCulture);
            (string name, var parameters) = Projections[proj];
            if (proj == "merc" && p.ContainsKey("lat_ts"))
                (name, parameters) = ("Mercator_2SP", new[] { ("standard_parallel_1", "lat_ts", 0.0), ("central_meridian", "lon_0", 0) });
            var wkt = new List<string>();
            foreach (var (wktName, projName, fallback) in parameters)
                wkt.Add($"PARAMETER[\"{wktName}\",{Number(Get(p, projName, double.IsNaN(fallback) ? Get(p, "lat_1", 0) : fallback))}]");
            // PROJ gives the false origin in metres; OGC WKT in the coordinate system's unit.
            wkt.Add($"PARAMETER[\"false_easting\",{Number(Get(p, "x_0", 0) / unit)}]");
            wkt.Add($"PARAMETER[\"false_northing\",{Number(Get(p, "y_0", 0) / unit)}]");
            return $"PROJCS[\"{proj}\",{geographic},PROJECTION[\"{name}\"],{string.Join(",", wkt)},UNIT[\"unit\",{metersPerUnit}]]";
        }
    }
}
