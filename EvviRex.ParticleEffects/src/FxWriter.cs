/*
 * Writes plain-text light effect files made of bracketed sections of Key=value lines, with a blank
 * line after each section except the last. Each public light writer overwrites its target file and
 * emits five sections in a fixed order: library header, properties, emitter, particle, then
 * particle attributes. The blink duration, colour, strength and geometry flow from the public
 * method into the shared section writers. The particle type number picks the Face line and the
 * extra attribute lines: 19 for billboard, 27 for point and 28 for spot. WriteControllerFx writes
 * a separate file whose effect.0 line refers to another effect by name.
 */
using System.Globalization;
using System.IO;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.ParticleEffects;

public static class FxWriter
{
    // WRITER COMMON

    private static void WriteFxLibrary(StreamWriter fxFile)
    {
        fxFile.WriteLine("[Library Effect]");
        fxFile.WriteLine("Lifetime=5");
        fxFile.WriteLine("Version=2.00");
        fxFile.WriteLine("Display Name=MCX light");
        fxFile.WriteLine("Radius=-1");
        fxFile.WriteLine("Priority=0");
        fxFile.WriteLine("");
    }

    private static void WriteFxProperties(StreamWriter fxFile)
    {
        fxFile.WriteLine("[Properties]");
        fxFile.WriteLine("Spot=1");
        fxFile.WriteLine("Tower=1");
        fxFile.WriteLine("Map=1");
        fxFile.WriteLine("");
    }

    private static void WriteFxEmitter(StreamWriter fxFile, double blinkDuration)
    {
        fxFile.WriteLine("[Emitter.0]");
        // A positive blink duration writes an emitter lifetime of 0.00; zero or negative writes a
        // fixed 0.50. This check matches the Rate branch below.
        fxFile.WriteLine(blinkDuration > 0 ? "Lifetime=0.00, 0.00" : "Lifetime=0.50, 0.50");
        fxFile.WriteLine("Delay=0.00, 0.00");
        fxFile.WriteLine("Bounce=0.00");

        // The rate is blinks per second, so a blink duration of 0.5 gives Rate=2.00, 2.00; this branch
        // only runs for a positive duration, so there is no division by zero.
        if (blinkDuration > 0)
            fxFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "Rate={0:0.00}, {0:0.00}", 1 / blinkDuration));
        else
            fxFile.WriteLine("Rate=1.00, 1.00");

        fxFile.WriteLine("X Emitter Velocity=0.00, 0.00");
        fxFile.WriteLine("Y Emitter Velocity=0.00, 0.00");
        fxFile.WriteLine("Z Emitter Velocity=0.00, 0.00");
        fxFile.WriteLine("Drag=0.00, 0.00");
        fxFile.WriteLine("X Particle Velocity=0.00, 0.00");
        fxFile.WriteLine("Y Particle Velocity=0.00, 0.00");
        fxFile.WriteLine("Z Particle Velocity=0.00, 0.00");
        fxFile.WriteLine("X Rotation=0.00, 0.00");
        fxFile.WriteLine("Y Rotation=0.00, 0.00");
        fxFile.WriteLine("Z Rotation=0.00, 0.00");
        fxFile.WriteLine("X Offset=0.00, 0.00");
        fxFile.WriteLine("Y Offset=0.00, 0.00");
        fxFile.WriteLine("Z Offset=0.00, 0.00");
        fxFile.WriteLine("Pitch=0.00, 0.00");
        fxFile.WriteLine("Bank=0.00, 0.00");
        fxFile.WriteLine("Heading=0.00, 0.00");
        fxFile.WriteLine("");
    }

    private static void WriteFxParticle(StreamWriter fxFile, double blinkDuration, int type, double scaleX, double scaleY)
    {
        fxFile.WriteLine("[Particle.0]");
        // The particle lives for half the blink duration, so a 1.0 s blink gives 0.5. A zero
        // duration gives a zero lifetime.
        fxFile.WriteLine("Lifetime={0}, {0}", Converter.ToString(blinkDuration / 2, false));
        fxFile.WriteLine("Type={0}", type);
        // InvariantCulture keeps a period as the decimal separator whatever the machine locale, so
        // 0.5 is always written as "X Scale=0.50, 0.50".
        fxFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "X Scale={0:0.00}, {0:0.00}", scaleX));
        fxFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "Y Scale={0:0.00}, {0:0.00}", scaleY));
        fxFile.WriteLine("Z Scale=0.00, 0.00");
        fxFile.WriteLine("X Scale Rate=0.00, 0.00");
        fxFile.WriteLine("Y Scale Rate=0.00, 0.00");
        fxFile.WriteLine("Z Scale Rate=0.00, 0.00");
        fxFile.WriteLine("Drag=0.00, 0.00");
        fxFile.WriteLine("Color Rate=0.00, 0.00");
        fxFile.WriteLine("X Offset=0.00, 0.00");
        fxFile.WriteLine("Y Offset=0.00, 0.00");
        fxFile.WriteLine("Z Offset=0.00, 0.00");
        fxFile.WriteLine("Fade In=0.00, 0.00");
        fxFile.WriteLine("Fade Out=0.00, 0.00");
        fxFile.WriteLine("Static=1");
        // Only billboard particles (type 19) enable all three Face flags; the light types write
        // them as zero.
        fxFile.WriteLine(type == 19 ? "Face=1, 1, 1" : "Face=0, 0, 0");
        fxFile.WriteLine("");
    }

    private static void WriteFxParticleAttributes(StreamWriter fxFile, int r,
        int g, int b, int a, bool duringDay, int type,
        double falloffExponent, double innerConeAngle,
        double outerConeAngle)
    {
        fxFile.WriteLine("[ParticleAttributes.0]");
        // When the light is off during the day, the start alpha is 0 while the end keeps the full
        // alpha. For example, a=200 with duringDay false gives start alpha 0 and end alpha 200.
        fxFile.WriteLine("Color Start={0}, {1}, {2}, {3}", r, g, b, duringDay ? a : 0);
        fxFile.WriteLine("Color End={0}, {1}, {2}, {3}", r, g, b, a);
        fxFile.WriteLine("Bounce=0.00");
        fxFile.WriteLine("X Scale Goal=0.00");
        fxFile.WriteLine("Y Scale Goal=0.00");
        fxFile.WriteLine("Z Scale Goal=0.00");

        // Types other than 19, 27 and 28 fall through with no extra lines. The falloff and cone
        // arguments are then ignored.
        switch (type)
        {
            case 19:
                fxFile.WriteLine("Blend Mode=2");
                fxFile.WriteLine("Texture=fx_2.bmp");
                fxFile.WriteLine("Jitter Distance=0.00");
                fxFile.WriteLine("Jitter Time=0.00");
                fxFile.WriteLine("uv1=0.00, 0.00");
                fxFile.WriteLine("uv2=0.50, 0.50");
                fxFile.WriteLine("Extrude Length=0.00");
                fxFile.WriteLine("Extrude Pitch Max=0.00");
                fxFile.WriteLine("Extrude Heading Max=0.00");
                break;
            case 27:
                // The point light writes only the falloff exponent. Any cone angles passed in are
                // dropped.
                fxFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "Falloff Exponent={0:0.00}", falloffExponent));
                break;
            case 28:
                fxFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "Falloff Exponent={0:0.00}", falloffExponent));
                fxFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "Inner Cone Angle={0:0.00}", innerConeAngle));
                fxFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "Outer Cone Angle={0:0.00}", outerConeAngle));
                break;
        }
    }

    /// <summary>
    /// The false argument truncates an existing file rather than appending to it. fxName is written
    /// verbatim into the effect.0 entry, followed by eight zero fields.
    /// </summary>
    public static void WriteControllerFx(string filename, string fxName)
    {
        using StreamWriter fxFile = new(filename, false);
        fxFile.WriteLine("[Library Effect]");
        fxFile.WriteLine("Display Name=MCX light controller");
        fxFile.WriteLine("Lifetime=5");
        fxFile.WriteLine("Version=1.00");
        fxFile.WriteLine("Radius=200");
        fxFile.WriteLine("Priority=0");
        fxFile.WriteLine("");
        fxFile.WriteLine("[controller.0]");
        fxFile.WriteLine("lifetime=0.0, 0.0");
        fxFile.WriteLine("type=3");
        fxFile.WriteLine("distance=10000.00, 10000.00");
        fxFile.WriteLine("delay=10000000.00, 10000000.00");
        fxFile.WriteLine("x offset=0.00, 0.00");
        fxFile.WriteLine("y offset=0.00, 0.00");
        fxFile.WriteLine("z offset=0.00, 0.00");
        fxFile.WriteLine("effect.0={0}, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00", fxName);
        fxFile.Close();
    }

    // WRITER FUNCTIONS

    public static void WriteBillboardLightFx(string fileName, Color color,
        double blinkDuration)
    {
        using StreamWriter fxFile = new(fileName, false);
        // Only RGB are taken from the colour. The alpha written for the billboard is the fixed 128
        // passed below.
        int red = color.R;
        int green = color.G;
        int blue = color.B;

        WriteFxLibrary(fxFile);
        WriteFxProperties(fxFile);
        WriteFxEmitter(fxFile, blinkDuration);
        // The billboard uses a fixed 0.5 × 0.5 scale, whatever the colour or blink settings.
        WriteFxParticle(fxFile, blinkDuration, 19, 0.5, 0.5);
        // duringDay is true here, so both start and end alpha are 128. The zero falloff and cone
        // values are not written for type 19.
        WriteFxParticleAttributes(fxFile, red, green, blue, 128, true, 19, 0, 0, 0);
        fxFile.Close();
    }

    public static void WriteSpotLightFx(string fileName, Color color, int strength, bool duringDay, double blinkDuration,
        double innerConeAngle, double outerConeAngle, double falloutExponent, double range)
    {
        using StreamWriter fxFile = new(fileName, false);
        int red = color.R;
        int green = color.G;
        int blue = color.B;

        WriteFxLibrary(fxFile);
        WriteFxProperties(fxFile);
        WriteFxEmitter(fxFile, blinkDuration);
        // The light range is carried in the X Scale field, and Y Scale is 0. For example, range 12
        // writes "X Scale=12.00, 12.00".
        WriteFxParticle(fxFile, blinkDuration, 28, range, 0);
        // Strength becomes the alpha channel of the colour lines. With duringDay false, only the
        // end colour carries that strength.
        WriteFxParticleAttributes(fxFile, red, green, blue, strength, duringDay, 28, falloutExponent, innerConeAngle,
            outerConeAngle);
        fxFile.Close();
    }

    public static void WritePointLightFx(string fileName, Color color, int strength, bool duringDay,
        double blinkDuration, double falloutExponent, double range)
    {
        using StreamWriter fxFile = new(fileName, false);
        int red = color.R;
        int green = color.G;
        int blue = color.B;

        WriteFxLibrary(fxFile);
        WriteFxProperties(fxFile);
        WriteFxEmitter(fxFile, blinkDuration);
        // Like the spot light, the point light stores its range as the particle X scale.
        WriteFxParticle(fxFile, blinkDuration, 27, range, 0);
        // Cone angles are passed as 0 only to fill the signature. The type 27 branch never writes
        // them.
        WriteFxParticleAttributes(fxFile, red, green, blue, strength, duringDay, 27, falloutExponent, 0, 0);
        fxFile.Close();
    }
}
