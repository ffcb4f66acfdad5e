// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Input): Keys (XNA's names and values). Not part of the game.
namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        None = 0,
        Back = 8,
        Enter = 13,
        Escape = 27,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }
}
