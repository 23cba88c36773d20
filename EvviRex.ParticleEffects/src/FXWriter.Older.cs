/*
 * Writes a text effect-definition file for a light, made of bracketed sections with key=value
 * lines. Each public Write...LightFX method creates or overwrites the named file and passes one
 * StreamWriter through the section writers in a fixed order: library header, properties, emitter,
 * particle, then particle attributes. The billboard variant uses particle type 19 with fixed
 * scales and alpha 128. The spot variant uses type 28 and passes its strength, range, cone angles
 * and falloff into the particle sections. blinkDuration shapes both the emitter timing and the
 * particle lifetime.
 */
namespace EvviRex.ParticleEffects {

    using System;
    using System.IO;
    using System.Globalization;
    using EvviRex.Object.DataModel;
    using EvviRex.Utils;

    public static class FXWriter {
        /// <summary>
        /// Writes the same header values for every effect, whatever the light's settings. The empty
        /// WriteLine ends the section with a blank line, as each section writer does except the
        /// last.
        /// </summary>
        private static void WriteFXLibrary(StreamWriter fxFile){
            fxFile.WriteLine("[Library Effect]");
            fxFile.WriteLine("Lifetime=5");
            fxFile.WriteLine("Version=2.00");
            fxFile.WriteLine("Display Name=" + "MCX light");
            fxFile.WriteLine("Radius=-1");
            fxFile.WriteLine("Priority=0");
            fxFile.WriteLine("");
        }
        private static void WriteFXProperties(StreamWriter fxFile){
            fxFile.WriteLine("[Properties]");
            fxFile.WriteLine("Spot=1");
            fxFile.WriteLine("Tower=1");
            fxFile.WriteLine("Map=1");
            fxFile.WriteLine("");
        }
        /// <summary>
        /// Every key is written as two equal comma-separated values. A positive blinkDuration
        /// changes only the Lifetime and Rate lines; the rest are fixed zeros.
        /// </summary>
        private static void WriteFXEmitter(StreamWriter fxFile, double blinkDuration){
            fxFile.WriteLine("[Emitter.0]");
            // Only a strictly positive blinkDuration counts as blinking, so zero or negative
            // values take the else branches for both Lifetime and Rate.
            if(blinkDuration > 0){
                fxFile.WriteLine("Lifetime=0.00, 0.00");
            } else{
                fxFile.WriteLine("Lifetime=0.50, 0.50");
            }
            fxFile.WriteLine("Delay=0.00, 0.00");
            fxFile.WriteLine("Bounce=0.00");
            if(blinkDuration > 0){
                // The emission rate is one particle per blink period, so blinkDuration 2 gives
                // Rate=0.5, 0.5. This value uses the invariant culture's number format.
                fxFile.WriteLine("Rate=" + (1 / blinkDuration).ToString(CultureInfo.InvariantCulture) + ", " + (1 / blinkDuration).ToString(CultureInfo.InvariantCulture));
            } else {
                // Zero or negative blinkDuration reaches this branch, so the division in the other
                // branch never runs with zero.
                fxFile.WriteLine("Rate=1.00, 1.00");
            }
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
        /// <summary>
        /// This is the one public section writer, so callers outside this class can emit a particle
        /// section on its own. Lifetime is half the blink duration: blinkDuration 2 gives 1 on both
        /// sides, and 0 gives 0.
        /// </summary>
        public static void WriteFXParticle(StreamWriter fxFile, double blinkDuration, int type, double scalex, double scaley){
            fxFile.WriteLine("[Particle.0]");
            fxFile.WriteLine("Lifetime=" + Converter.ToString(blinkDuration/2, false) + ", " + Converter.ToString(blinkDuration/2, false));
            fxFile.WriteLine("Type=" + type);
            // The "0.00" format with the invariant culture rounds to two decimals with a dot, so
            // 0.5 is written as 0.50. The spot light passes its range here as the X scale.
            fxFile.WriteLine("X Scale=" + scalex.ToString("0.00", CultureInfo.InvariantCulture) + ", " + scalex.ToString("0.00", CultureInfo.InvariantCulture));
            fxFile.WriteLine("Y Scale=" + scaley.ToString("0.00", CultureInfo.InvariantCulture) + ", " + scaley.ToString("0.00", CultureInfo.InvariantCulture));
            fxFile.WriteLine("Z Scale=0.00" + ", " + "0.00");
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
            // Only type 19 gets Face=1, 1, 1; every other type, including 28, gets zeros.
            if(type == 19){
                fxFile.WriteLine("Face=1, 1, 1");
            } else {
                fxFile.WriteLine("Face=0, 0, 0");
            }
            fxFile.WriteLine("");
        }
        /// <summary>
        /// When duringDay is false, Color Start has alpha 0 while Color End keeps a, so only the
        /// start alpha differs. The type then selects trailing keys: 19 adds blend, texture and uv
        /// keys, 28 adds falloff and cone angles, and any other type adds neither. No blank line
        /// follows, because this is the final section.
        /// </summary>
        private static void WriteFXParticleAttributes(StreamWriter fxFile, int r, int g, int b, int a, bool duringDay, int type, double falloffExponent, double innerConeAngle, double outerConeAngle){
            fxFile.WriteLine("[ParticleAttributes.0]");
            if(duringDay){
                fxFile.WriteLine("Color Start=" + r + ", " + g + ", " + b + ", " + a);
            } else {
                fxFile.WriteLine("Color Start=" + r + ", " + g + ", " + b + ", " + 0);
            }
            fxFile.WriteLine("Color End=" + r + ", " + g + ", " + b + ", " + a);
            fxFile.WriteLine("Bounce=0.00");
            fxFile.WriteLine("X Scale Goal=0.00");
            fxFile.WriteLine("Y Scale Goal=0.00");
            fxFile.WriteLine("Z Scale Goal=0.00");
            if(type == 19){
                fxFile.WriteLine("Blend Mode=2");
                fxFile.WriteLine("Texture=fx_2.bmp");
                fxFile.WriteLine("Jitter Distance=0.00");
                fxFile.WriteLine("Jitter Time=0.00");
                fxFile.WriteLine("uv1=0.00, 0.00");
                fxFile.WriteLine("uv2=0.50, 0.50");
                fxFile.WriteLine("Extrude Length=0.00");
                fxFile.WriteLine("Extrude Pitch Max=0.00");
                fxFile.WriteLine("Extrude Heading Max=0.00");
            } else if(type == 28){
                fxFile.WriteLine("Falloff Exponent=" + falloffExponent.ToString("0.00", CultureInfo.InvariantCulture));
                fxFile.WriteLine("Inner Cone Angle=" + innerConeAngle.ToString("0.00", CultureInfo.InvariantCulture));
                fxFile.WriteLine("Outer Cone Angle=" + outerConeAngle.ToString("0.00", CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Writes a billboard light with type 19, 0.5 scales, alpha 128 and duringDay true. The
        /// zero falloff and cone arguments are never written, because only type 28 reads them.
        /// </summary>
        public static void WriteBillboardLightFX(string fileName, Color color, double blinkDuration) {
            // Passing false as the append flag truncates any existing file at fileName.
            using (StreamWriter fxFile = new System.IO.StreamWriter(fileName,false)) {
                // Only the RGB channels are read from color; the alpha comes from the call that
                // follows.
                int r = color.R;
                int g = color.G;
                int b = color.B;
                WriteFXLibrary(fxFile);
                WriteFXProperties(fxFile);
                WriteFXEmitter(fxFile, blinkDuration);
                WriteFXParticle(fxFile, blinkDuration, 19, 0.5, 0.5);
                WriteFXParticleAttributes(fxFile, r, g, b, 128, true, 19, 0, 0, 0);
                fxFile.Close();
            }
        }

            /// <summary>
            /// Writes a spot light with type 28. strength becomes the alpha of Color End, and of
            /// Color Start when duringDay is true. range becomes the X scale and falloutExponent
            /// becomes the Falloff Exponent line.
            /// </summary>
            public static void WriteSpotLightFX(string fileName, Color color, int strength, bool duringDay, double blinkDuration, double innerConeAngle, double outerConeAngle, double falloutExponent, double range)
        {
            using (StreamWriter fxFile = new System.IO.StreamWriter(fileName,false)) {
                int r = color.R;
                int g = color.G;
                int b = color.B;
                WriteFXLibrary(fxFile);
                WriteFXProperties(fxFile);
                WriteFXEmitter(fxFile, blinkDuration);
                // The Y scale is fixed at 0 for spot lights, so only range sets a nonzero scale.
                WriteFXParticle(fxFile, blinkDuration, 28, range, 0);
                WriteFXParticleAttributes(fxFile, r, g, b, strength, duringDay, 28, falloutExponent, innerConeAngle, outerConeAngle);
                fxFile.Close();
            }
        }
    }
}
