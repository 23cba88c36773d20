// Stand-in for the simulator SDK compilers BGLComp.exe (XML placement file -> .bgl) and bglc_9.exe
// (-mdl: model source .asm -> .mdl). It compiles nothing: it checks that the input parses (the XML
// loads; the .asm and the files it includes exist) and writes the output file the caller expects
// next to the input: an empty .bgl, or an .mdl that is a bare RIFF MDL9 header. Exit code 0 on
// success, 1 with an "error:" line on bad input.
using System.Text.RegularExpressions;
using System.Xml;

internal static class Program
{
    private static int Main(string[] args)
    {
        bool mdl = Array.IndexOf(args, "-mdl") >= 0; // not args.Contains: C# 14 binds that to the span overload (System.Memory), which the Tools folder lacks
        string input = args.LastOrDefault(a => !a.StartsWith("-"));
        try
        {
            if (string.IsNullOrEmpty(input) || !File.Exists(input))
                throw new FileNotFoundException("input file not found: " + input);
            string output = Path.ChangeExtension(input, mdl ? ".mdl" : ".bgl");
            if (mdl)
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(input));
                foreach (Match include in Regex.Matches(File.ReadAllText(input), @"^\s*include\s+(\S+)", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (!File.Exists(Path.Combine(folder, include.Groups[1].Value)))
                        throw new FileNotFoundException("included file not found: " + include.Groups[1].Value);
                }

                using var writer = new BinaryWriter(File.Create(output));
                writer.Write("RIFF".ToCharArray());
                writer.Write(4);
                writer.Write("MDL9".ToCharArray());
            }
            else
            {
                new XmlDocument().Load(input);
                File.WriteAllBytes(output, new byte[0]);
            }

            Console.WriteLine("stand-in compiler wrote " + output);
            return 0;
        }
        catch (Exception e) when (e is IOException or XmlException)
        {
            Console.WriteLine("error: " + e.Message);
            return 1;
        }
    }
}
