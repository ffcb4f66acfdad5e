using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using TalbeNor;

namespace CaptureTheSpice
{
    /// <summary>
    /// Keeps the active network session: registered as a game service, it updates the session
    /// every frame and removes itself once the session is disposed.
    /// </summary>
    class NetworkSessionComponent : GameComponent
    {
        ScreenManager m_ScreenManager;
        NetworkSession m_NetworkSession;

        NetworkSessionComponent(ScreenManager screenManager, NetworkSession networkSession)
            : base(screenManager.Game)
        {
            m_ScreenManager = screenManager;
            m_NetworkSession = networkSession;
        }

        /// <summary>
        /// The gamers who join a new session. The pad's own profile comes first, so it hosts;
        /// without one the list stays empty and the create fails. A local session takes every
        /// other signed-in profile, a network session those allowed online.
        /// </summary>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();
            SignedInGamer controllingGamer = Gamer.SignedInGamers[playerIndex];

            if (controllingGamer != null)
            {
                gamers.Add(controllingGamer);

                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer != controllingGamer &&
                        (sessionType == NetworkSessionType.Local || gamer.Privileges.AllowOnlineSessions))
                    {
                        gamers.Add(gamer);
                    }
                }
            }

            return gamers;
        }

        /// <summary>
        /// Registers a newly created session and the component that updates it.
        /// </summary>
        public static void Create(ScreenManager screenManager, NetworkSession networkSession)
        {
            Game game = screenManager.Game;

            NetworkSessionComponent component = new NetworkSessionComponent(screenManager, networkSession);

            game.Services.AddService(typeof(NetworkSessionComponent), component);
            game.Components.Add(component);
        }

        public override void Update(GameTime gameTime)
        {
            if (m_NetworkSession.IsDisposed)
            {
                Game.Components.Remove(this);
                Game.Services.RemoveService(typeof(NetworkSessionComponent));
            }
            else
            {
                m_NetworkSession.Update();
            }
        }

        /// <summary>
        /// Asks the player, then disposes the session and goes back to the main menu.
        /// </summary>
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            NetworkSessionComponent self = (NetworkSessionComponent)screenManager.Game.Services.GetService(typeof(NetworkSessionComponent));

            if (self != null)
            {
                MessageBoxScreen confirmMessageBox = new MessageBoxScreen(Resources.ConfirmLeaveSession);

                confirmMessageBox.Accepted += self.ConfirmLeaveSessionMessageBoxAccepted;

                screenManager.AddScreen(confirmMessageBox, playerIndex);
            }
        }

        void ConfirmLeaveSessionMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            m_NetworkSession.Dispose();

            LoadingScreen.Load(m_ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(Game, m_ScreenManager.m_Graphics));
        }
    }
}
