// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): math types. Not part of the game.

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// No ToString is declared, so a value prints as its type name, unlike XNA, which lists X, Y, Z
    /// and W.
    /// </summary>
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        internal Quaternion(System.Numerics.Quaternion q)
        {
            X = q.X;
            Y = q.Y;
            Z = q.Z;
            W = q.W;
        }

        internal System.Numerics.Quaternion ToNumerics()
        {
            return new System.Numerics.Quaternion(X, Y, Z, W);
        }

        public static Quaternion Slerp(Quaternion quaternion1, Quaternion quaternion2, float amount)
        {
            return new Quaternion(System.Numerics.Quaternion.Slerp(quaternion1.ToNumerics(), quaternion2.ToNumerics(), amount));
        }
    }
}
