// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): math types. Not part of the game.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Color : IEquatable<Color>
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color(Color rgb, byte a)
            : this(rgb.R, rgb.G, rgb.B, a)
        {
        }

        /// <summary>
        /// Only nine named colours exist here; XNA has the full named set.
        /// </summary>
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Coral { get { return new Color(255, 127, 80); } }
        public static Color Gold { get { return new Color(255, 215, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color Khaki { get { return new Color(240, 230, 140); } }
        public static Color Lime { get { return new Color(0, 255, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public bool Equals(Color other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }

        public override int GetHashCode()
        {
            // HashCode.Combine is seeded per process, so hashes differ between runs, unlike XNA's
            // hash of the packed colour.
            return HashCode.Combine(R, G, B, A);
        }
    }
}
