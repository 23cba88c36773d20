/*
 * RGBA colour stored as four doubles in 0 to 1, with 0 to 255 integer views, a packed 32-bit form
 * and a bridge to System.Drawing. Equality and hashing compare the rounded 0 to 255 channels, so
 * colours closer than half a step count as equal.
 */
using System;

namespace EvviRex.Object.DataModel {
    public sealed class Color : System.IEquatable<Color> {
        public Color Clone() {
            return new Color(this.r, this.g, this.b, this.a);
        }

        /// <summary>
        /// The default is opaque black.
        /// </summary>
        public Color() {
            this.r = 0;
            this.g = 0;
            this.b = 0;
            this.a = 1;
        }

        public Color(double r, double g, double b) {
            // Components are clamped to 0..1; for example, (1.4, -0.2, 0.5) is stored as (1, 0,
            // 0.5).
            this.r = Math.Max(Math.Min(r, 1.0), 0);
            this.g = Math.Max(Math.Min(g, 1.0), 0);
            this.b = Math.Max(Math.Min(b, 1.0), 0);
            this.a = 1.0;
        }

        public Color(double r, double g, double b, double a) {
            this.r = Math.Max(Math.Min(r, 1.0), 0);
            this.g = Math.Max(Math.Min(g, 1.0), 0);
            this.b = Math.Max(Math.Min(b, 1.0), 0);
            this.a = Math.Max(Math.Min(a, 1.0), 0);
        }

        /// <summary>
        /// Byte 0 is red, byte 1 green, byte 2 blue and byte 3 alpha, so 0xFF0000FF is opaque red.
        /// </summary>
        public Color(uint c) {
            this.r = ((double)(c & 0x000000FF)) / 255;
            this.g = ((double)((c & 0x0000FF00) >> 8)) / 255;
            this.b = ((double)((c & 0x00FF0000) >> 16)) / 255;
            this.a = ((double)((c & 0xFF000000) >> 24)) / 255;
        }

        public double r { get; set; }

        public int R {
            get => (int)Math.Round(this.r * 255.0);
            // The integer setters store value / 255, so 128 becomes about 0.502 and reads back as
            // 128.
            set => this.r = ((double)value / 255.0);
        }

        public double g { get; set; }

        public int G {
            get => (int)Math.Round(this.g * 255.0);
            set => this.g = ((double)value / 255.0);
        }

        public double b { get; set; }

        public int B {
            get => (int)Math.Round(this.b * 255.0);
            set => this.b = ((double)value / 255.0);
        }

        public double a { get; set; }

        public int A {
            get => (int)Math.Round(this.a * 255.0);
            set => this.a = ((double)value / 255.0);
        }

        public int PackedColor() {
            int R = (int)Math.Round(this.r * 255.0);
            int G = (int)Math.Round(this.g * 255.0);
            int B = (int)Math.Round(this.b * 255.0);
            int A = (int)Math.Round(this.a * 255.0);
            // Uses the same byte order the uint constructor reads, red lowest and alpha highest;
            // for example, r=1, g=0.5, b=0, a=0 gives 255 + 128 × 256 = 33023.
            return R + G * 256 + B * 256 * 256 + A * 256 * 256 * 256;
        }

        public static bool operator ==(Color lhs, Color rhs) {
            if ((object)rhs == null) {
                return (object)lhs == null;
            }

            if ((object)lhs == null) {
                return false;
            }

            // Comparing the rounded integers rather than the doubles makes 0.5 and 0.501 equal,
            // since both round to 128.
            return lhs.R == rhs.R && lhs.G == rhs.G && lhs.B == rhs.B && lhs.A == rhs.A;
        }

        public static bool operator !=(Color lhs, Color rhs) {
            return !(lhs == rhs);
        }

        public bool Equals(Color other) {
            return this == other;
        }

        public override bool Equals(object obj) {
            Color other = obj as Color;
            if ((object)other == null) {
                return false;
            }

            return this == other;
        }

        public override int GetHashCode() {
            // Alpha is left out; colours equal under == still share a hash because they share R, G
            // and B.
            return this.R + (255 * this.G) + (65025 * this.B);
        }

        // The colour last set is given back while the channels still match it: Mono's property grid
        // reports an edit only when the property reads back Equal to the value set, and a named
        // colour (its converter makes "0, 255, 0" Lime) never equals a FromArgb one.
        private System.Drawing.Color? drawingColor;

        public System.Drawing.Color DrawingColor {
            get {
                System.Drawing.Color color = System.Drawing.Color.FromArgb(this.A, this.R, this.G, this.B);
                // If r, g, b or a changed since the last set, ToArgb no longer matches and a fresh
                // FromArgb colour is returned; with nothing cached, the comparison is against null
                // and also falls through to that.
                return this.drawingColor?.ToArgb() == color.ToArgb() ? this.drawingColor.Value : color;
            }
            set {
                this.drawingColor = value;
                // The channels come from the given colour, so r, g, b and a end up as its bytes
                // divided by 255.
                this.R = value.R;
                this.G = value.G;
                this.B = value.B;
                this.A = value.A;
            }
        }

        public override string ToString() {
            return $"R:{this.R} G:{this.G} B:{this.B} A:{this.A}";
        }
    }
}
