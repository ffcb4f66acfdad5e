// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.GamerServices): the Guide (sign-in, marketplace). Not part of the game.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool simulateTrialMode = true;

        // The store always answers unpaid: only a test setting this changes IsTrialMode.
        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        public static bool IsTrialMode
        {
            get { return simulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        // Signs in the lowest pads that have no profile yet, one a pane.
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four && paneCount > 0; i++)
            {
                if (Gamer.SignedInGamers[i] == null)
                {
                    Gamer.SignIn(i);
                    paneCount--;
                }
            }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
            {
                throw new GamerPrivilegeException("No profile is signed in on controller " + player + ".");
            }
            Console.WriteLine("marketplace: " + gamer.Gamertag);
        }
    }
}
