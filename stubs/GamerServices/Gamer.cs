// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.GamerServices): profiles and sign-in. Not part of the game.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static List<SignedInGamer> signedIn = new List<SignedInGamer>();
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection(signedIn);

        string gamertag;

        static Gamer()
        {
            Start();
        }

        // At start the profile of pad One is signed in, and no other.
        internal static void Start()
        {
            signedIn.Clear();
            SignIn(PlayerIndex.One);
        }

        protected Gamer(string gamertag)
        {
            this.gamertag = gamertag;
        }

        public string Gamertag
        {
            get { return gamertag; }
        }

        public object Tag { get; set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        // Signs in the profile of a pad that has none; the list stays ordered by pad.
        internal static void SignIn(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = new SignedInGamer("Player" + ((int)playerIndex + 1), playerIndex);
            int nPos = 0;
            while (nPos < signedIn.Count && signedIn[nPos].PlayerIndex < playerIndex)
            {
                nPos++;
            }
            signedIn.Insert(nPos, gamer);
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list)
            : base(list)
        {
        }

        // Null for a pad with no profile.
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        PlayerIndex playerIndex;
        GamerPrivileges privileges;
        AvatarDescription avatar;

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            this.playerIndex = playerIndex;
            privileges = new GamerPrivileges();
            // Each sign-in gets a random avatar, where XNA gives the profile's own.
            avatar = AvatarDescription.CreateRandom();
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        public bool IsGuest
        {
            // Always false; XNA reports true for a guest profile.
            get { return false; }
        }

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }

        public AvatarDescription Avatar
        {
            get { return avatar; }
        }
    }

    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowOnlineSessions
        {
            // Always true; in XNA this depends on the profile's account and settings.
            get { return true; }
        }
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message)
            : base(message)
        {
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        // Each game starts its gamer services afresh: only pad One is signed in.
        public GamerServicesComponent(Game game)
            : base(game)
        {
            Gamer.Start();
        }
    }
}
