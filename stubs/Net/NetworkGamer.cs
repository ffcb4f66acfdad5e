// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Net): gamers of a network session. Not part of the game.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        byte id;
        bool isHost;
        bool isLocal;
        internal bool ready;

        internal NetworkGamer(string gamertag, byte id, bool isHost, bool isLocal)
            : base(gamertag)
        {
            this.id = id;
            this.isHost = isHost;
            this.isLocal = isLocal;
        }

        public byte Id
        {
            get { return id; }
        }

        public bool IsHost
        {
            get { return isHost; }
        }

        public bool IsLocal
        {
            get { return isLocal; }
        }

        public bool IsGuest
        {
            // Always false here; XNA gives true for a guest.
            get { return false; }
        }

        public bool IsReady
        {
            get { return ready; }
        }

        // No headsets.
        public bool HasVoice
        {
            get { return false; }
        }

        public bool IsTalking
        {
            get { return false; }
        }

        public bool IsMutedByLocalUser
        {
            get { return false; }
        }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        NetworkSession session;
        SignedInGamer signedInGamer;
        internal Queue<Packet> inbox = new Queue<Packet>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer, byte id, bool isHost)
            : base(signedInGamer.Gamertag, id, isHost, true)
        {
            this.session = session;
            this.signedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer
        {
            get { return signedInGamer; }
        }

        public new bool IsReady
        {
            get { return ready; }
            set { ready = value; }
        }

        public bool IsDataAvailable
        {
            get { return inbox.Count > 0; }
        }

        // To every other gamer of the session; the writer is emptied. Delivered by NetworkSession.Update.
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // The options are ignored: every packet arrives, in send order, at the next
            // NetworkSession.Update.
            session.Send(this, data, null);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            session.Send(this, data, recipient);
        }

        // Hands the oldest packet to the reader (Position 0) and returns its length.
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (inbox.Count == 0)
            {
                throw new InvalidOperationException("No network data is available.");
            }
            Packet packet = inbox.Dequeue();
            data.Load(packet.Data);
            sender = packet.Sender;
            return packet.Data.Length;
        }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list)
            : base(list)
        {
        }
    }
}
