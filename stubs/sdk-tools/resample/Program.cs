// Stand-in for the simulator SDK tool resample.exe (raster sources listed in an INF file -> BGL). It
// resamples nothing: it reads the INF named on the command line, checks that every [Source] file
// exists (SourceDir\SourceFile, relative to the INF's folder; MultiSource sections list none
// themselves) and that a [Destination] names DestDir and DestBaseFileName, prints one progress line
// and writes an empty <DestDir>/<DestBaseFileName>.bgl. Exit code 0 on success, 1 with a
// "resample failed:" line on bad input.
internal static class Resample
{
    private static int Main(string[] args)
    {
        try
        {
            string inf = Path.GetFullPath(args[0]);
            string folder = Path.GetDirectoryName(inf);
            var sections = new List<Dictionary<string, string>>();
            foreach (string raw in File.ReadAllLines(inf))
            {
                string line = raw.Split(';')[0].Trim();
                if (line.StartsWith("["))
                    sections.Add(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["["] = line });
                else if (line.Contains("=") && sections.Count > 0)
                    sections[sections.Count - 1][line.Split('=')[0].Trim()] = line.Substring(line.IndexOf('=') + 1).Trim().Trim('"');
            }

            foreach (var source in sections.Where(s => s["["].StartsWith("[Source", StringComparison.OrdinalIgnoreCase)))
            {
                if (source.TryGetValue("Type", out string type) && type.Equals("MultiSource", StringComparison.OrdinalIgnoreCase))
                    continue;
                string file = Path.Combine(folder, source["SourceDir"].Replace('\\', '/'), source["SourceFile"]);
                if (!File.Exists(file))
                    throw new FileNotFoundException("missing source " + file);
            }

            var destination = sections.Single(s => s["["].Equals("[Destination]", StringComparison.OrdinalIgnoreCase));
            string output = Path.Combine(folder, destination["DestDir"].Replace('\\', '/'), destination["DestBaseFileName"] + ".bgl");
            Console.WriteLine("Cell 1 of 1 (100%)");
            File.WriteAllBytes(output, new byte[0]);
            Console.WriteLine("stand-in resample wrote " + output);
            return 0;
        }
        catch (Exception e) when (e is IOException or KeyNotFoundException or InvalidOperationException or IndexOutOfRangeException)
        {
            Console.WriteLine("resample failed: " + e.Message);
            return 1;
        }
    }
}
