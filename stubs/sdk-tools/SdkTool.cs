// Stand-in for the simulator SDK tools XtoMDL.exe and MakeMDL.exe (X file -> .mdl), scasm.exe
// (SCASM source -> .bgl), shp2vec.exe (shapefile + XML -> .bgl) and FSPackageTool.exe (MSFS project
// -> package folder). It compiles nothing: the program's own name picks the tool, it checks that the
// input parses (an X file starts with "xof "; the SCASM areas are closed; the shapefile parts and the
// XML exist; the project and package definition XML load) and writes the output file the caller
// expects: a bare RIFF MDLX/MDL9 .mdl (with /KEEP or /keep also the .asm and its _0.asm include), an
// empty .bgl (shp2vec: <folder>/<prefix>.bgl), or Packages/<name>/layout.json. Exit code 0 on
// success, 1 with an "error:" line on bad input.
using System.Text.RegularExpressions;
using System.Xml;

internal static class SdkTool
{
    private static int Main(string[] args)
    {
        string tool = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName).ToLower();
        try
        {
            string output = tool switch
            {
                "xtomdl" or "makemdl" => Mdl(args, tool == "xtomdl" ? "MDLX" : "MDL9"),
                "scasm" => Scasm(args[0], args[1]),
                "shp2vec" => Shp2Vec(args[0], args[1]),
                _ => Package(args.Last(a => !a.StartsWith("-")))
            };
            Console.WriteLine($"stand-in {tool} wrote {output}");
            return 0;
        }
        catch (Exception e) when (e is IOException or XmlException or InvalidDataException)
        {
            Console.WriteLine("error: " + e.Message);
            return 1;
        }
    }

    private static string Mdl(string[] args, string type)
    {
        string input = args.LastOrDefault(a => a.EndsWith(".x", StringComparison.OrdinalIgnoreCase)) ?? "";
        if (!File.Exists(input) || !File.ReadAllText(input).StartsWith("xof "))
            throw new InvalidDataException("no X file: " + input);
        string output = args.FirstOrDefault(a => a.StartsWith("/out:", StringComparison.OrdinalIgnoreCase))?.Substring(5).Trim('"')
                        ?? Path.ChangeExtension(input, ".mdl");
        using (var writer = new BinaryWriter(File.Create(output)))
        {
            writer.Write("RIFF".ToCharArray());
            writer.Write(4);
            writer.Write(type.ToCharArray());
        }
        if (args.Any(a => a.Equals("/keep", StringComparison.OrdinalIgnoreCase)))
        {
            // XtoMDL keeps <mdl>.asm, MakeMDL <x>.asm; each includes its _0.asm.
            string asm = Path.ChangeExtension(type == "MDLX" ? output : input, ".asm");
            string sub = Path.GetFileNameWithoutExtension(asm).Replace(" ", "_") + "_0.asm";
            File.WriteAllText(asm, $"; {type} model\n    include {sub}\n");
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(asm)), sub), "; model parts\n");
        }
        return output;
    }

    private static string Scasm(string input, string output)
    {
        string source = File.ReadAllText(input);
        if (Regex.Matches(source, @"^\s*Area\s*\(", RegexOptions.Multiline | RegexOptions.IgnoreCase).Count !=
            Regex.Matches(source, @"^\s*EndA\b", RegexOptions.Multiline | RegexOptions.IgnoreCase).Count)
            throw new InvalidDataException("unclosed Area in " + input);
        File.WriteAllBytes(output, new byte[0]);
        return output;
    }

    private static string Shp2Vec(string folder, string prefix)
    {
        foreach (string shp in Directory.GetFiles(folder, "*.shp"))
        {
            foreach (string part in new[] { ".shx", ".dbf", ".xml" })
                if (!File.Exists(Path.ChangeExtension(shp, part)))
                    throw new FileNotFoundException("missing " + Path.ChangeExtension(shp, part));
            new XmlDocument().Load(Path.ChangeExtension(shp, ".xml"));
        }
        string output = Path.Combine(folder, prefix + ".bgl");
        File.WriteAllBytes(output, new byte[0]);
        return output;
    }

    private static string Package(string project)
    {
        var xml = new XmlDocument();
        xml.Load(project);
        string folder = Path.GetDirectoryName(Path.GetFullPath(project));
        string output = null;
        foreach (XmlNode package in xml.SelectNodes("/Project/Packages/Package"))
        {
            var definition = new XmlDocument();
            definition.Load(Path.Combine(folder, package.InnerText.Replace('\\', '/')));
            string name = definition.DocumentElement.GetAttribute("Name");
            string packageFolder = Path.Combine(folder, xml.SelectSingleNode("/Project/OutputDirectory")?.InnerText ?? ".", "Packages", name);
            Directory.CreateDirectory(packageFolder);
            output = Path.Combine(packageFolder, "layout.json");
            File.WriteAllText(output, "{\"content\":[]}");
        }
        return output ?? throw new InvalidDataException("no package in " + project);
    }
}
