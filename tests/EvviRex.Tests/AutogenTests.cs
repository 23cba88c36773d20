/*
 * Runs the autogen console tools and library against one shared tile text. Each tool's Main is
 * found by reflection and run in-process with the console captured, so a test can check both the
 * files written and what was printed. Round trips go text, AGN, text, AGN and compare bytes. The
 * statistics test puts one AgnEncoder9 and one AgnEncoderX file in a folder. The configuration
 * test builds a small simulator folder and points the global FSX path at it, putting the old value
 * back in a finally block.
 */
using System.Reflection;
using EvviRex.Autogen;
using EvviRex.AutogenConfiguration;
using EvviRex.Utils.FS;
using Xunit;

namespace EvviRex.Tests
{
    public class AutogenTests
    {
        /// <summary>
        /// Eight header lines and seven object lines. The statistics test shows that the txt2agn9
        /// file holds five of the objects: the generic building, both library objects, the
        /// rectangular vegetation and the row house, but no poly building or poly vegetation.
        /// </summary>
        private const string Tile = @"# tile in agn2txt's layout
Location 0123
Variant 3
GenericBuildingTexture gbtex.bmp
RowHouseTexture Default
BuildingHeights 0.5 0.25 0.15 0.1
VegetationClasses 4 7
VegetationDensity 0.4 0.8
VegetationHeights 2 5.5 8 12.25
AgnGenericBuilding {c0c0c0c0-1111-2222-3333-444455556666} 10.5 20.25 1 0 12 8
AgnLibraryObject {1a2b3c4d-0000-1111-2222-333344445555} 100 200 0.5 0.5 3 4
AgnLibraryObject {99999999-8888-7777-6666-555544443333} 50 60 0 1 2 2
AgnRectangularVegetation {00000000-0000-0000-0000-000000000000} 5 6 20 30
AgnRowHouse 70 80 1 0 10 5
AgnPolyBuilding {abcdefab-1234-5678-9abc-def012345678} True 3.5 0 0 10 0 10 10
AgnPolyVegetation {12121212-3434-5656-7878-909090909090} 1 1 5 1 5 5
";

        private static string NewFolder()
        {
            // A GUID in the name gives each call its own empty folder, so tools that write fixed
            // names like 0123an3.agn do not meet another test's output.
            string folder = Path.Combine(Path.GetTempPath(), "agn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs a console tool's Main and returns what it printed.</summary>
        private static string Run(string tool, string type, params string[] args)
        {
            MethodInfo main = Assembly.Load(tool).GetType(type).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Console.Out is global, so everything printed until the finally is captured. The old
            // writer is put back even when Main throws, in which case Invoke's
            // TargetInvocationException passes out of this method.
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Theory]
        [InlineData("txt2agn9", "EvviRex.txt2agn9.Txt2Agn9", 5)]
        [InlineData("txt2agnx", "EvviRex.txt2agnx.Txt2AgnX", 7)]
        public void TextToAgnToTextRoundTrips(string tool, string type, int objects)
        {
            string folder = NewFolder(), again = NewFolder();
            File.WriteAllText(Path.Combine(folder, "tile.txt"), Tile);
            // The output is named from Location and Variant, so 0123 and 3 give 0123an3.agn.
            Run(tool, type, Path.Combine(folder, "tile.txt"), folder);
            string agn = Path.Combine(folder, "0123an3.agn");

            string text = Run("agn2txt", "EvviRex.agn2txt.Agn2Txt", agn);
            // Eight header lines (Location through VegetationHeights) plus one line per object: 13
            // lines for txt2agn9's five objects and 15 for txt2agnx's seven.
            string[] lines = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(8 + objects, lines.Length);
            Assert.Contains("GenericBuildingTexture gbtex.bmp", text);
            Assert.Contains("BuildingHeights 0.5 0.25 0.15 0.1", text);
            Assert.Contains("AgnLibraryObject {99999999-8888-7777-6666-555544443333} 50 60 0 1 2 2", text);
            Assert.Equal(objects == 7, text.Contains("AgnPolyBuilding {abcdefab-1234-5678-9abc-def012345678} True 3.5 0 0 10 0 10 10"));

            // Encoding the decoded text again in a second folder must give identical bytes, which
            // shows agn2txt prints everything the encoder stores.
            File.WriteAllText(Path.Combine(again, "tile.txt"), text);
            Run(tool, type, Path.Combine(again, "tile.txt"), again);
            Assert.Equal(File.ReadAllBytes(agn), File.ReadAllBytes(Path.Combine(again, "0123an3.agn")));
        }

        [Fact]
        public void StatisticsCountAFolderOfTwoFiles()
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "tile.txt"), Tile);
            Assert.True(new AgnEncoder9().Encode(AgnTile.ParseTXT(Path.Combine(folder, "tile.txt")), folder));
            // Both encoders write 0123an3.agn, so the first file is renamed to keep the second
            // encode from overwriting it.
            File.Move(Path.Combine(folder, "0123an3.agn"), Path.Combine(folder, "0122an3.agn"));
            Assert.True(new AgnEncoderX().Encode(AgnTile.ParseTXT(Path.Combine(folder, "tile.txt")), folder));

            var stats = new AutogenStatistics();
            stats.Generate(folder);
            // Each count sums both files: one building, two library objects, one rectangle and one
            // row house from each, plus the only poly building and poly vegetation, which come
            // from the X file.
            Assert.Equal(2, stats.NumberOfBuildings);
            Assert.Equal(4, stats.NumberOfLibObject);
            Assert.Equal(2, stats.NumberOfRectVegetation);
            Assert.Equal(2, stats.NumberOfRowHouse);
            Assert.Equal(1, stats.NumberOfPolyBuilding);
            Assert.Equal(1, stats.NumberOfPolyVegetation);

            string printed = Run("agnstats", "EvviRex.agnstats.AgnStats", folder);
            Assert.Contains("1\tc0c0c0c0-1111-2222-3333-444455556666", printed);
            Assert.Contains("Total: 4", printed);
        }

        [Fact]
        public void ToolsReportMissingInputAndWrongArguments()
        {
            // A missing input prints exactly one message, hence the comparison after Trim. A wrong
            // argument count (none, two, or one) prints the usage text instead.
            Assert.Equal("Failed to open file: none.agn", Run("agn2txt", "EvviRex.agn2txt.Agn2Txt", "none.agn").Trim());
            Assert.Equal("Folder doesn't exist: none", Run("agnstats", "EvviRex.agnstats.AgnStats", "none").Trim());
            Assert.Equal("Failed to open file: none.txt", Run("txt2agnx", "EvviRex.txt2agnx.Txt2AgnX", "none.txt", ".").Trim());
            Assert.Contains("Usage: agn2txt <agnfile>", Run("agn2txt", "EvviRex.agn2txt.Agn2Txt"));
            Assert.Contains("Usage: agnstats <folder>", Run("agnstats", "EvviRex.agnstats.AgnStats", "a", "b"));
            Assert.Contains("Usage: txt2agn9 <txtfile> <agnfolder>", Run("txt2agn9", "EvviRex.txt2agn9.Txt2Agn9", "a"));
        }

        [Fact]
        public void ConfigurationReadsNamesFromTheSimulatorFolder()
        {
            string fs = NewFolder();
            Directory.CreateDirectory(Path.Combine(fs, "PropDefs"));
            Directory.CreateDirectory(Path.Combine(fs, "Autogen"));
            // The same C0C0 id is both a roof entry and a grouping. The expected dictionary keeps
            // the roof entry's name, lower-cases the id and keeps its braces.
            File.WriteAllText(Path.Combine(fs, "Autogen", "RoofDescriptions.xml"), @"<SimBase.Document Type=""AutogenData"" version=""1,0"">
  <RoofDescriptions.RoofDescriptions>
    <RoofDescriptions.BuildingRoofs>
      <RoofDescriptions.RoofEntry id=""{C0C0C0C0-1111-2222-3333-444455556666}"" FriendlyName=""Red gable roof"" />
    </RoofDescriptions.BuildingRoofs>
    <RoofDescriptions.BuildingRoofGroups>
      <RoofDescriptions.Grouping id=""{C0C0C0C0-1111-2222-3333-444455556666}"" FriendlyName=""Shadowed"" />
      <RoofDescriptions.Grouping id=""{D0D0D0D0-1111-2222-3333-444455556666}"" FriendlyName=""Flat roofs"" />
    </RoofDescriptions.BuildingRoofGroups>
  </RoofDescriptions.RoofDescriptions>
</SimBase.Document>");
            // The CLASS GUID is 32 hex digits without dashes. The assertion below looks it up
            // under a braced, dashed, lower-case key whose four-digit groups stand in a different
            // order.
            File.WriteAllText(Path.Combine(fs, "Autogen", "default.xml"),
                "<AUTOGEN><REGION><CLASS><NAME>Church</NAME><GUID>1A2B3C4D111100003333222255554444</GUID></CLASS></REGION></AUTOGEN>");

            // FsxPath is a global setting, so it is saved here and restored in the finally. Inside
            // the try, all three readers resolve their files under the temporary folder.
            string fsx = FsUtilsSettingsWrapper.FsxPath;
            FsUtilsSettingsWrapper.FsxPath = fs;
            try
            {
                var roofs = new RoofDescriptions(FsVersion.FSX);
                Assert.False(roofs.FromSPB);
                Assert.Equal(new Dictionary<string, string>
                {
                    ["{c0c0c0c0-1111-2222-3333-444455556666}"] = "Red gable roof",
                    ["{d0d0d0d0-1111-2222-3333-444455556666}"] = "Flat roofs"
                }, roofs.GetObjectDictionary());
                Assert.Equal("Church", new DefaultXml(FsVersion.FSX).GetObjectDictionary()["{1a2b3c4d-0000-1111-2222-333344445555}"]);
                // No material file was written, so the material set dictionary comes back empty.
                Assert.Empty(new MaterialSets(FsVersion.FSX).GetObjectDictionary());
            }
            finally
            {
                FsUtilsSettingsWrapper.FsxPath = fsx;
            }
        }
    }
}
