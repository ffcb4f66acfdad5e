// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Net): enums, session properties, exception. Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    public enum NetworkSessionState
    {
        Creating,
        Lobby,
        Playing,
        Ended
    }

    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = 3,
        Chat = 4
    }

    public class NetworkSessionProperties
    {
        internal const int SlotCount = 32;

        int?[] values = new int?[SlotCount];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message)
            : base(message)
        {
        }
    }
}
