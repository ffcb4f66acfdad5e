// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): math types. Not part of the game.

namespace Microsoft.Xna.Framework
{
    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
