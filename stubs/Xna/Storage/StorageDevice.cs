// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Storage): the StorageDevice type. Not part of the game.

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }
    }
}
