// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Net): enums, session properties, event arguments, exception. Not part of the game.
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

    public enum NetworkSessionEndReason
    {
        ClientSignedOut,
        HostEndedSession,
        RemovedByHost,
        Disconnected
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

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        NetworkGamer gamer;

        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            this.gamer = gamer;
        }

        public NetworkGamer Gamer
        {
            get { return gamer; }
        }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        NetworkGamer gamer;

        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            this.gamer = gamer;
        }

        public NetworkGamer Gamer
        {
            get { return gamer; }
        }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        NetworkSessionEndReason endReason;

        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            this.endReason = endReason;
        }

        public NetworkSessionEndReason EndReason
        {
            get { return endReason; }
        }
    }
}
