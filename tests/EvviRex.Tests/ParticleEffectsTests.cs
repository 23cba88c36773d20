using System.Globalization;
using System.Threading;
using EvviRex.Object.DataModel;
using EvviRex.ParticleEffects;
using Xunit;

namespace EvviRex.Tests;

public class ParticleEffectsTests
{
    private static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.ParticleEffects", name);

    private static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "fx" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void SpotLightEffectIsReadAndWrittenBackUnchanged()
    {
        // Data("") gives the folder. The reader takes the effect name and the folder separately.
        var effect = new FxReader().Read("fx_spotlight.fx", Data(""));
        AttachedLight light = effect.GetSpotLight();
        Assert.Equal(LightType.Spot, light.Type);
        Assert.Equal(new[] { 255, 128, 0, 200 }, new[] { light.Color.R, light.Color.G, light.Color.B, (int)light.Strength });

        string outFile = Path.Combine(TempDir(), "fx_spotlight.fx");
        // The writer takes strength as an int. Output must match the source file byte for byte.
        FxWriter.WriteSpotLightFx(outFile, light.Color, Convert.ToInt32(light.Strength), true, 0,
            light.InnerConeAngle, light.OuterConeAngle, light.FalloffExponent, light.Range);
        Assert.Equal(File.ReadAllText(Data("fx_spotlight.fx")), File.ReadAllText(outFile));
    }

    [Fact]
    public void BlinkingSpotLightWrittenUnderACommaCultureReadsBack()
    {
        string file = Path.Combine(TempDir(), "fx_blink.fx");
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // de-DE writes decimals with a comma. The file must still hold dot decimals. The culture
        // is restored in finally so later tests on this thread keep theirs.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            FxWriter.WriteSpotLightFx(file, new Color(1, 1, 1), 200, true, 0.5, 30.5, 60, 1.5, 25);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        // Written from 0.5 under de-DE, the rate appears with dots.
        Assert.Contains("Rate=2.00, 2.00", File.ReadAllLines(file));
        // Reading happens under the restored culture. Fractions such as 30.5 and 1.5 must come
        // back exactly.
        AttachedLight light = new FxReader().Read(file).GetSpotLight();
        Assert.Equal((25, 1.5, 30.5, 60.0), (light.Range, light.FalloffExponent, light.InnerConeAngle, light.OuterConeAngle));
    }

    [Fact]
    public void ControllerLoadsItsEffectFromTheSameFolderAndPointLightShowsOnceAParticleLives()
    {
        string dir = TempDir();
        FxWriter.WritePointLightFx(Path.Combine(dir, "fx_pointlight.fx"), new Color(1, 1, 1), 255, true, 0, 2, 10);
        // The controller names its effect without the extension, and it is found in the
        // controller's own folder.
        FxWriter.WriteControllerFx(Path.Combine(dir, "cntrl_pointlight.fx"), "fx_pointlight");

        var controller = Assert.IsType<EffectController>(new FxReader().Read("cntrl_pointlight", dir));
        var effect = Assert.IsType<ParticleEffect>(Assert.Single(controller.GetActiveSubEffects()));
        // No particle lives yet, so there is no light.
        Assert.False(effect.IsSpotLight());

        effect.Update();
        // The first Update starts emission. After the pause the second Update has a live particle,
        // and only then is the light shown.
        Thread.Sleep(50);
        effect.Update();
        Assert.True(effect.IsSpotLight());
        AttachedLight light = effect.GetSpotLight();
        Assert.Equal(LightType.Point, light.Type);
        Assert.Equal(10, light.Range);
        Assert.Equal(2, light.FalloffExponent);
    }

    [Fact]
    public void NumericSoundLoopingFlagIsRead()
    {
        string dir = TempDir();
        // Looping is given as a number, not a word.
        File.WriteAllLines(Path.Combine(dir, "fx_sound.fx"), new[] { "[Sound]", "Looping=1" });
        var effect = Assert.IsType<ParticleEffect>(new FxReader().Read("fx_sound", dir));
        Assert.True(effect.SoundLooping);
    }

    [Fact]
    public void EmitterSpawnsItsRateOfParticlesPerSecond()
    {
        var emitter = new ParticleEmitter();
        emitter.SetTemplate(new ParticleTemplate());
        // 20 per second is one particle every 50 ms, so 600 ms gives about 12.
        emitter.SetRate(20);
        // The watch starts before Activate, so elapsed time covers the whole active period. The ±1
        // allows for timer jitter.
        var watch = System.Diagnostics.Stopwatch.StartNew();
        emitter.Activate();
        Thread.Sleep(600);
        emitter.Update();

        // one particle every 50 ms
        long steps = watch.ElapsedMilliseconds / 50;
        Assert.InRange(emitter.Particles.Count, steps - 1, steps + 1);
    }

    [Fact]
    public void MissingEffectGivesEmptyEffect()
    {
        // A missing file gives an empty effect, not an exception.
        var effect = Assert.IsType<ParticleEffect>(new FxReader().Read("no_such_effect", TempDir()));
        Assert.Empty(effect.GetEmitters());
    }
}
