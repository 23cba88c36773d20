/*
 * Tests the file-system utilities on small files built in one shared temporary folder: a RIFF
 * model assembled byte by byte from nested chunks, a BGL that wraps that model, cfg text,
 * simulator folder settings and an asm compile. Chunk, Ints, Floats and Text lay out the bytes and
 * TempFile writes them. Each reader or writer is then checked against sizes and counts traced from
 * that layout. The settings tests assign static properties of FsUtilsSettingsWrapper.
 * UserCfgOptTests moves the XDG variables to a temporary home and puts them back in finally.
 */
using System.Text;
using EvviRex.Utils.FS;
using Xunit;

namespace EvviRex.Tests;

public class UtilsFSTests
{
    /// <summary>
    /// Every test in the class writes into this one folder, so file names must differ between
    /// tests.
    /// </summary>
    private static readonly string Dir = Path.Combine(Path.GetTempPath(), "utilsfs-tests");
    private static readonly Guid ModelGuid = new("11223344-5566-7788-99aa-bbccddeeff00");

    /// <summary>
    /// Without bytes only the path is returned and nothing is written, for files the code under
    /// test creates.
    /// </summary>
    private static string TempFile(string name, byte[] bytes = null)
    {
        Directory.CreateDirectory(Dir);
        string path = Path.Combine(Dir, name);
        if (bytes != null) File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// A chunk is its ASCII name, the body length from BitConverter, then the body, e.g.
    /// Chunk("MDLN", Text("tower", 6)) is 4 + 4 + 6 = 14 bytes; names are always given as four
    /// characters here.
    /// </summary>
    private static byte[] Chunk(string name, params byte[][] body)
    {
        var data = body.SelectMany(b => b).ToArray();
        return Encoding.ASCII.GetBytes(name).Concat(BitConverter.GetBytes(data.Length)).Concat(data).ToArray();
    }

    private static byte[] Ints(params int[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
    private static byte[] Floats(params float[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
    /// <summary>
    /// Pads with NULs up to size; PadRight never shortens, so a longer string would keep its full
    /// length.
    /// </summary>
    private static byte[] Text(string s, int size) => Encoding.ASCII.GetBytes(s.PadRight(size, '\0'));

    /// <summary>A small FSX model: one texture, one textured material, LOD 100 with one part of 4 vertices, 6 indices.</summary>
    private static byte[] Mdl(bool withName = true) => Chunk("RIFF", Text("MDLX", 4),
        withName ? Chunk("MDLN", Text("tower", 6)) : new byte[0],
        Chunk("BBOX", Floats(1, 2, 3, 4, 5, 6)),
        Chunk("MDLD",
            Chunk("TEXT", Text("tex.dds", 64)),
            Chunk("MATE", Ints(2, 120, 0), new byte[108]),
            Chunk("LODT", Chunk("LODE", Ints(100), Chunk("PART", Ints(0, 0, 0, 0, 0, 4, 0, 6, 0))))));

    [Fact]
    public void RiffObjectReadsNestedSectionsAndWritesThemBack()
    {
        // Traced sizes: MDLN 14, BBOX 32, TEXT 72, MATE 128, PART 44, LODE 56, LODT 64, MDLD 272,
        // so the whole RIFF chunk is 8 + 4 + 14 + 32 + 272 = 330 bytes.
        byte[] mdl = Mdl();
        var riff = new RiffObject();
        riff.Read(TempFile("riff.mdl", mdl), RiffFormatInfo.GetFsxFormatInfo(false));

        Assert.Equal("MDLX", Encoding.ASCII.GetString(riff.Data));
        // GetLength matches the 330 file bytes, so it counts the header of every nested chunk.
        Assert.Equal(mdl.Length, riff.GetLength());
        // LODE keeps its 4 leading bytes (the LOD) as data, then holds PART as a child
        Assert.Equal(100, BitConverter.ToInt32(riff.FindChild("LODE").Data, 0));
        // PART's nine ints give 36 bytes of data.
        Assert.Equal(36, riff.FindChild("LODE").FindChild("PART").Data.Length);
        Assert.Null(riff.FindChild("SHAM"));

        string copy = TempFile("riff-copy.mdl");
        riff.Write(copy);
        // Writing back must reproduce the input byte for byte.
        Assert.Equal(mdl, File.ReadAllBytes(copy));
    }

    [Fact]
    public void AddShadowModelPutsTheShadowMdldInOneShamSection()
    {
        byte[] mdl = Mdl();
        string shadow = TempFile("shadow.mdl", mdl);
        var riff = new RiffObject();
        riff.Read(TempFile("model.mdl", mdl), RiffFormatInfo.GetFsxFormatInfo(false));
        // The same shadow is added a second time.
        riff.AddShadowModel(shadow, true);
        riff.AddShadowModel(shadow, true);

        // The file may grow by this one amount only, whatever the second call did.
        int mdldLength = riff.FindChild("MDLD").GetLength() - riff.FindChild("SHAM").GetLength();
        Assert.Equal(mdl.Length + mdldLength, riff.GetLength());

        string saved = TempFile("model-shadow.mdl");
        riff.Write(saved);
        var reread = new RiffObject();
        reread.Read(saved, RiffFormatInfo.GetFsxFormatInfo(false));
        // The shadow's LOD survives a write and a fresh read, found under SHAM.
        Assert.Equal(100, BitConverter.ToInt32(reread.FindChild("SHAM").FindChild("LODE").Data, 0));
    }

    [Fact]
    public void MdlStatsReaderCountsLodPartsAndTextures()
    {
        // The stats reader takes only the path and opens the file itself.
        ObjectStatistics stats = new MdlStatsReader().GetStatistics(TempFile("stats.mdl", Mdl()));

        Assert.Equal(FsVersion.FSX, stats.Version);
        Assert.Equal("tower", stats.Name);
        Assert.Equal(new[] { "tex.dds" }, stats.TextureList);
        Assert.Equal(3, stats.BoundingBox.Min.Y); // file order x, y, z is stored as x, z, y
        StatisticsLod lod = Assert.Single(stats.StatisticsLodList);
        // 6 indices make 2 triangles, 4 vertices are counted once, and the single part is one draw
        // call.
        Assert.Equal((100, 2, 4, 1), (lod.Lod, lod.Triangles, lod.Vertices, lod.DrawCalls));
        Assert.Equal("tex.dds", lod.PartList[0].Texture);
        Assert.Equal(2, stats.Triangles);
        // Looking a LOD up returns the instance already in the list.
        Assert.Same(lod, stats.GetStatisticsLod(100));
        // The lookup must not have added a second entry for LOD 100.
        Assert.Single(stats.StatisticsLodList);
    }

    [Fact]
    public void BglXStatsReaderFindsModelsAndNamesThemFromTheTxtList()
    {
        // Without MDLN the model carries no name of its own, so its name must come from the txt
        // list or the fallback.
        byte[] mdl = Mdl(withName: false);
        // header (56 bytes) with one section pointer of type 0x2b at 56, its subsection at 76,
        // the record table at 92 and the model right after the record
        byte[] header = Ints(0x19920201, 0, 0, 0, 0, 1).Concat(new byte[32]).ToArray();
        // The record's 16-byte GUID and two ints fill 24 bytes, so the model begins at 116.
        byte[] bgl = header.Concat(Ints(0x2b, 0, 1, 76, 0)).Concat(Ints(0, 1, 92, 0))
            .Concat(ModelGuid.ToByteArray()).Concat(Ints(24, mdl.Length)).Concat(mdl).ToArray();
        string path = TempFile("lib.bgl", bgl);
        // The list gives the GUID in FS2004 form followed by the name, so "Tower One" keeps its
        // space; the "#" line ahead of it is not taken as an entry.
        File.WriteAllText(Path.ChangeExtension(path, ".txt"), "# names\n" + GuidConverter.FSXtoFS2004(ModelGuid) + " Tower One\n");

        ObjectStatistics stats = Assert.Single(new BglXStatsReader().ReadStatistics(path));
        Assert.Equal(ModelGuid, stats.Guid);
        Assert.Equal("Tower One", stats.Name);
        Assert.Equal(2, stats.Triangles);

        File.Delete(Path.ChangeExtension(path, ".txt"));
        // With no list the name falls back to the file name plus a three-digit number.
        Assert.Equal("lib001", new BglXStatsReader().ReadStatistics(path)[0].Name);
        // The same bytes saved under a .txt name give no models.
        Assert.Empty(new BglXStatsReader().ReadStatistics(TempFile("lib.txt", bgl)));
    }

    [Fact]
    public void CfgFilesGiveTheirGroupsAndValues()
    {
        var aircraft = new AircraftCfg("aircraft.cfg", new[]
        {
            "[fltsim.0]", "title=A", "model=", "texture=one", "[fltsim.1]", "model=\"Heavy\"", "texture=two",
            "[airplane_geometry]", "elevator_up_limit = 20.5", "[exits]", "exit.0=0.4, 0", "exit.1=0.4, 1"
        });
        // An empty model= gives "" and a quoted one is unquoted and lowercased, in fltsim order.
        Assert.Equal(new[] { "", "heavy" }, aircraft.GetModels());
        // Liveries are grouped by the model each fltsim section names.
        Assert.Equal(new[] { "one" }, aircraft.GetLiveries(""));
        Assert.Equal(new[] { "two" }, aircraft.GetLiveries("heavy"));
        // Spaces around "=" are trimmed before the number is read.
        Assert.Equal(20.5, aircraft.GetDeflectionLimits()["elevator_up_limit"]);
        // exit.0 and exit.1 count as two exits.
        Assert.Equal(2, aircraft.GetExits().Count);

        File.WriteAllLines(TempFile("model.cfg"), new[] { "[models]", "exterior=Tower.MDL" });
        // The model name drops its extension and is lowercased.
        Assert.Equal("tower", new ModelCfg(Path.Combine(Dir, "model.cfg")).GetNormalModel());

        File.WriteAllLines(TempFile("terrain.cfg"), new[] { "[texture.1]", "name=Grass", "guid={ABC}", "[texture.2]", "name=Other", "guid={abc}" });
        // GUID keys are lowercased, so "{ABC}" and "{abc}" share one key and the first section's
        // name, lowercased, is kept.
        Assert.Equal("grass", new TerrainCfg(Path.Combine(Dir, "terrain.cfg")).GetGUIDNameDict()["{abc}"]);
    }

    [Fact]
    public void ACommentRightAfterAValueLeavesTheValueWhole()
    {
        // The value stops at ";", so the comment text does not spoil the number.
        var aircraft = new AircraftCfg("aircraft.cfg", new[] { "[airplane_geometry]", "elevator_up_limit=20.5;degrees" });
        Assert.Equal(20.5, aircraft.GetDeflectionLimits()["elevator_up_limit"]);
    }

    [Fact]
    public void SteamEditionGivesItsOwnFolder()
    {
        FsUtilsSettingsWrapper.FsxSePath = "/sims/fsxse";
        Assert.Equal("/sims/fsxse", FsUtilsSettingsWrapper.GetFsFolder(FsVersion.FSX_SteamEdition));
    }

    [Fact]
    public void SettingsTellTheSimulatorOfAFolder()
    {
        FsUtilsSettingsWrapper.P3Dv4Path = "/sims/p3d4";
        FsUtilsSettingsWrapper.PreferredFsVersion = FsVersion.FSX;
        // The folder is matched as a path prefix without regard to case.
        Assert.Equal(FsVersion.Prepar3Dv4, FsUtilsSettingsWrapper.DetectFsFolder("/SIMS/P3D4/SimObjects/a.mdl"));
        // A path outside every known folder falls back to the preferred version.
        Assert.Equal(FsVersion.FSX, FsUtilsSettingsWrapper.DetectFsFolder("/elsewhere/a.mdl"));
        Assert.Equal("/sims/p3d4", FsUtilsSettingsWrapper.GetFsFolder(FsVersion.Prepar3Dv4));
    }

    [Fact]
    public void Bglc9CompilesAsmThroughTheToolsFolder()
    {
        string asm = TempFile("obj.asm");
        File.WriteAllText(asm, "; model\ninclude obj_0.asm\n");
        // Deleting first keeps a part left by an earlier run from making the first compile pass.
        File.Delete(Path.Combine(Dir, "obj_0.asm"));
        Assert.False(Bglc9.CompileAsm(asm)); // the included part is missing

        File.WriteAllText(Path.Combine(Dir, "obj_0.asm"), "; part\n");
        Assert.True(Bglc9.CompileAsm(asm));
        // The compiled model lands beside the asm with the .mdl extension and opens with a RIFF
        // chunk.
        Assert.Equal("RIFF", Encoding.ASCII.GetString(File.ReadAllBytes(Path.ChangeExtension(asm, ".mdl")), 0, 4));
    }
}

// Changes the process's XDG folders for a moment, so it runs alone.
[CollectionDefinition(nameof(UserCfgOptTests), DisableParallelization = true)]
[Collection(nameof(UserCfgOptTests))]
public class UserCfgOptTests
{
    [Fact]
    public void UserCfgOptGivesEachSimulatorsPackagesPath()
    {
        // The current values are kept so finally can restore them, including when they were unset.
        string home = Path.Combine(Path.GetTempPath(), "utilsfs-xdg"), config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
        try
        {
            // The 2020 file is looked up under XDG_CONFIG_HOME in a "Microsoft Flight Simulator"
            // folder.
            string cfg2020 = Path.Combine(home, "Microsoft Flight Simulator", "UserCfg.opt");
            Directory.CreateDirectory(Path.GetDirectoryName(cfg2020));
            File.WriteAllText(cfg2020, "Version 1\nInstalledPackagesPath \"D:\\MSFS Packages\"\n");

            // The quotes are dropped, while the backslash and the space inside stay.
            Assert.Equal("D:\\MSFS Packages", UserCfgOpt.Msfs2020InstalledPackagesPath);
            // No 2024 file exists under the temporary home, so its path is null.
            Assert.Null(UserCfgOpt.Msfs2024InstalledPackagesPath);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        }
    }
}
