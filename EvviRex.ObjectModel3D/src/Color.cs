using System;
using System.Linq;
using System.Drawing;

namespace EvviRex.ObjectModel3D
{
	/// <summary>
	/// Ein Farbwert im RGBA-Farbraum. 
	/// </summary>
	public sealed class Color : IEquatable<Color>
	{
		public Color Clone()
		{
			return new Color(r, g, b, a);
		}

		/// <summary>
		/// Erzeugt eine neue Farbe. Wenn alle Farbwerte 0 sind, ist die Farbe schwarz.
		/// </summary>
		public Color()
		{
			r = 0;
			g = 0;
			b = 0;
			a = 1;
		}

		/// <summary>
		/// Erzeugt eine neue, unabhängige Farbe.
		/// </summary>
		/// <param name="r">Wert für den roten Farbkanal im Bereich von 0.0 bis 1.0.</param>
		/// <param name="g">Wert für den grünen Farbkanal im Bereich von 0.0 bis 1.0.</param>
		/// <param name="b">Wert für den blauen Farbkanal im Bereich von 0.0 bis 1.0.</param>
		public Color(double r, double g, double b)
		{
            this.r = Math.Max(Math.Min(r, 1), 0);
            this.g = Math.Max(Math.Min(g, 1), 0);
            this.b = Math.Max(Math.Min(b, 1), 0);
			this.a = 1;
		}

        /// <summary>
        /// Erzeugt eine neue, unabhängige Farbe.
        /// </summary>
        /// <param name="r">Wert für den roten Farbkanal im Bereich von 0.0 bis 1.0.</param>
        /// <param name="g">Wert für den grünen Farbkanal im Bereich von 0.0 bis 1.0.</param>
        /// <param name="b">Wert für den blauen Farbkanal im Bereich von 0.0 bis 1.0.</param>
        /// <param name="a">Wert für den Alphakanal im Bereich von 0.0 bis 1.0.</param>
        public Color(double r, double g, double b, double a)
        {
            this.r = Math.Max(Math.Min(r, 1), 0);
            this.g = Math.Max(Math.Min(g, 1), 0);
            this.b = Math.Max(Math.Min(b, 1), 0);
            this.a = Math.Max(Math.Min(a, 1), 0);
        }

		/// <summary>
		/// Erzeugt eine neue Farbe.
		/// </summary>
		/// <param name="c"> Farbwert im Intel-Format 0xAARRGGBB</param>
		public Color(uint c)
		{
            // The low byte is red, then green and blue, and the top byte is alpha. For example
            // 0x80FF0000 gives b = 1.0 and a ≈ 0.502. Each byte divided by 255 always lies in
            // 0..1, so no clamping is needed here.
            r = (c & 0x000000FF) / 255d;
            g = ((c & 0x0000FF00) >> 8) / 255d;
            b = ((c & 0x00FF0000) >> 16) / 255d;
            a = ((c & 0xFF000000) >> 24) / 255d;
		}

        /// <summary>
        /// Der Rotanteil der Farbe im Bereich von 0.0 bis 1.0.
        /// </summary>
        public double r { get; set; }

		/// <summary>
		/// Der Rotanteil der Farbe im Bereich von 0 bis 255. Intern wird der Wert auf den Wertebereich von 0.0 bis 1.0 umgerechnet.
		/// </summary>
		public int R { get { return (int)Math.Round(r * 255f); } set { r = value / 255d; } }

        /// <summary>
        /// Der Grünanteil der Farbe im Bereich von 0.0 bis 1.0.
        /// </summary>
        public double g { get; set; }

		/// <summary>
		/// Der Grünanteil der Farbe im Bereich von 0 bis 255. Intern wird der Wert auf den Wertebereich von 0.0 bis 1.0 umgerechnet.
		/// </summary>
		public int G { get { return (int)Math.Round(g * 255f); } set { g = value / 255d; } }

        /// <summary>
        /// Der Blauanteil der Farbe im Bereich von 0.0 bis 1.0.
        /// </summary>
        public double b { get; set; }

		/// <summary>
		/// Der Blauanteil der Farbe im Bereich von 0 bis 255. Intern wird der Wert auf den Wertebereich von 0.0 bis 1.0 umgerechnet.
		/// </summary>
		public int B { get { return (int)Math.Round(b * 255f); } set { b = value / 255d; } }

        /// <summary>
        /// Der Alphaanteil der Farbe im Bereich von 0.0 bis 1.0.
        /// </summary>
        public double a { get; set; }

        /// <summary>
		/// Der Alphanteil der Farbe im Bereich von 0 bis 255. Intern wird der Wert auf den Wertebereich von 0.0 bis 1.0 umgerechnet.
		/// </summary>
		public int A { get { return (int)Math.Round(a * 255f); } set { a = value / 255d; } }

		/// <summary>
		/// Erzeugt ein Packed Color für den von 3Dstudio verwendeten Intel-Farbwert 0xAARRGGBB.
		/// </summary>
        public Int32 PackedColor()
		{
            Int32 pc;
            Int32 r = (Int32)Math.Round(this.r * 255f);
            Int32 g = (Int32)Math.Round(this.g * 255f);
            Int32 b = (Int32)Math.Round(this.b * 255f);
            Int32 a = (Int32)Math.Round(this.a * 255f);
			// This uses the same byte layout as the uint constructor. In the default unchecked
			// context, any alpha of 128 or more wraps the result to a negative Int32. For example,
			// opaque black gives -16777216.
			pc = r + g * 256 + b * 256 * 256 + a * 256 * 256 * 256;
			return pc;
		}
		
		public static bool operator ==(Color lhs, Color rhs)
		{
			if((Object)rhs == null)
			{
			    return ((Object)lhs == null) ? true : false;
			}
			if((Object)lhs == null)
			{
			    return false;
			}
			// Equality compares the rounded 0..255 values. Channels that differ by less than about
			// half a step therefore compare equal.
			if(lhs.R == rhs.R && lhs.G == rhs.G && lhs.B == rhs.B && lhs.A == rhs.A)
			{
				return true;
			}
			return false;
		}
		
		public static bool operator !=(Color lhs, Color rhs)
		{
			return !(lhs == rhs);
		}
		
		public bool Equals(Color other)
		{
			return (this == other);
		}
		
		public override bool Equals(object obj)
		{
			// A null argument fails the 'is' test and returns false.
			if(!(obj is Color))
			{
				return false;
			}
			return (this == (Color)obj);
		}
		
		public override int GetHashCode()
		{
			// Alpha is left out of the hash. This stays consistent with equality, since equal
			// colours always share R, G and B.
			return R + (255 * G) + (255 * 255 * B);
		}
		
		public System.Drawing.Color DrawingColor
		{
			get
			{
				// FromArgb throws when a channel falls outside 0..255. The unclamping setters can
				// produce such a channel.
				return System.Drawing.Color.FromArgb(A, R, G, B);
			}
			set
			{
				R = value.R;
				G = value.G;
				B = value.B;
				A = value.A;
			}
		}

        public override string ToString()
        {
            return string.Format("R:{0} G:{1} B:{2} A:{3}", R, G, B, A);
        }
	}
}
