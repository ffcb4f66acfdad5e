// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Net): the network session, in-process on one console. Not part of the game.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        /// <summary>
        /// The type does not change how data moves: every session here holds only this console's
        /// local gamers and no remote one.
        /// </summary>
        NetworkSessionType sessionType;
        NetworkSessionState sessionState;
        NetworkSessionProperties sessionProperties;
        List<NetworkGamer> allGamers = new List<NetworkGamer>();
        List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        GamerCollection<NetworkGamer> allGamersView;
        GamerCollection<LocalNetworkGamer> localGamersView;
        NetworkGamer host;
        bool isDisposed;

        // Packets sent since the last Update, delivered by Update in the order sent.
        List<KeyValuePair<LocalNetworkGamer, Packet>> outgoing = new List<KeyValuePair<LocalNetworkGamer, Packet>>();

        NetworkSession(NetworkSessionType sessionType, List<SignedInGamer> gamers, NetworkSessionProperties properties)
        {
            this.sessionType = sessionType;
            sessionState = NetworkSessionState.Lobby;
            sessionProperties = new NetworkSessionProperties();
            if (properties != null)
            {
                for (int i = 0; i < NetworkSessionProperties.SlotCount; i++)
                {
                    sessionProperties[i] = properties[i];
                }
            }
            allGamersView = new GamerCollection<NetworkGamer>(allGamers);
            localGamersView = new GamerCollection<LocalNetworkGamer>(localGamers);

            // The given profiles join as local gamers; the first one hosts. Ids start at 1.
            byte id = 1;
            foreach (SignedInGamer signedInGamer in gamers)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(this, signedInGamer, id, allGamers.Count == 0);
                id++;
                if (host == null)
                {
                    host = gamer;
                }
                allGamers.Add(gamer);
                localGamers.Add(gamer);
            }
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback,
            object asyncState)
        {
            // Completes at once, unlike XNA's asynchronous create: the callback runs before this
            // returns, and maxGamers and privateGamerSlots are ignored.
            CreateAsyncResult result = new CreateAsyncResult(asyncState);
            result.SessionType = sessionType;
            result.Properties = sessionProperties;
            if (localGamers != null)
            {
                result.Gamers.AddRange(localGamers);
            }
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            CreateAsyncResult create = (CreateAsyncResult)result;
            if (create.Gamers.Count == 0 || create.Gamers.Contains(null))
            {
                throw new NetworkException("A network session needs a signed-in profile for every local gamer.");
            }
            return new NetworkSession(create.SessionType, create.Gamers, create.Properties);
        }

        public NetworkSessionType SessionType
        {
            get { return sessionType; }
        }

        public NetworkSessionState SessionState
        {
            get { return sessionState; }
        }

        public NetworkSessionProperties SessionProperties
        {
            get { return sessionProperties; }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return allGamersView; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return localGamersView; }
        }

        public NetworkGamer Host
        {
            get { return host; }
        }

        // The host is always on this console.
        public bool IsHost
        {
            get { return host != null && host.IsLocal; }
        }

        public bool IsEveryoneReady
        {
            get
            {
                foreach (NetworkGamer gamer in allGamers)
                {
                    if (!gamer.IsReady)
                    {
                        return false;
                    }
                }
                return allGamers.Count > 0;
            }
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            foreach (NetworkGamer gamer in allGamers)
            {
                if (gamer.Id == gamerId)
                {
                    return gamer;
                }
            }
            return null;
        }

        public void StartGame()
        {
            // Sets Playing from any state and raises no GameStarted event, which XNA's StartGame
            // does.
            sessionState = NetworkSessionState.Playing;
        }

        // Back to the lobby; as in XNA the ready flags are cleared at the end of every game.
        public void EndGame()
        {
            sessionState = NetworkSessionState.Lobby;
            foreach (NetworkGamer gamer in allGamers)
            {
                gamer.ready = false;
            }
        }

        // Delivers the packets sent since the last Update.
        public void Update()
        {
            foreach (KeyValuePair<LocalNetworkGamer, Packet> item in outgoing)
            {
                // Only local inboxes are filled; XNA's Update also sends and receives over the
                // network and raises the session's events.
                item.Key.inbox.Enqueue(item.Value);
            }
            outgoing.Clear();
        }

        public void Dispose()
        {
            // Only sets the flag and drops unsent packets; XNA's Dispose also leaves the session
            // on the network.
            isDisposed = true;
            outgoing.Clear();
        }

        internal void Send(LocalNetworkGamer sender, PacketWriter data, NetworkGamer recipient)
        {
            Packet packet = new Packet(sender, data.TakeData());
            foreach (LocalNetworkGamer gamer in localGamers)
            {
                if (recipient != null ? gamer == recipient : gamer != sender)
                {
                    outgoing.Add(new KeyValuePair<LocalNetworkGamer, Packet>(gamer, packet));
                }
            }
        }

        sealed class CreateAsyncResult : IAsyncResult
        {
            object asyncState;
            WaitHandle waitHandle;

            public NetworkSessionType SessionType;
            public NetworkSessionProperties Properties;
            public List<SignedInGamer> Gamers = new List<SignedInGamer>();

            public CreateAsyncResult(object asyncState)
            {
                this.asyncState = asyncState;
            }

            public object AsyncState
            {
                get { return asyncState; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    if (waitHandle == null)
                    {
                        waitHandle = new ManualResetEvent(true);
                    }
                    return waitHandle;
                }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }

    sealed class Packet
    {
        public NetworkGamer Sender;
        public byte[] Data;

        public Packet(NetworkGamer sender, byte[] data)
        {
            Sender = sender;
            Data = data;
        }
    }
}
