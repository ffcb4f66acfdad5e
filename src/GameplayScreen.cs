using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace TalbeNor
{
    /// <summary>
    /// Runs a match: the GameMode is updated while the screen is active, the pause input opens
    /// the pause menu, and once the match is finished a select opens the end screen. When the
    /// screen is removed it ends its GameMode and leaves the session.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        Game m_Game;
        GraphicsDeviceManager m_Graphics;
        NetworkSession m_NetworkSession;
        GameMode m_GameMode;

        public GameplayScreen(Game game, GraphicsDeviceManager graphics, NetworkSession networkSession)
        {
            m_Game = game;
            m_Graphics = graphics;
            m_NetworkSession = networkSession;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            m_GameMode = new GameMode();
            m_GameMode.Init(ScreenManager, m_Game, m_NetworkSession, m_Graphics, ScreenManager.m_SoundBankGameplay);

            // Selects the level's song and marks it not started for ScreenManager.
            ScreenManager.SetGameplayMusic(m_GameMode.GetLevelType());
            ScreenManager.m_bSongStarted = false;
        }

        public override void UnloadContent()
        {
            m_GameMode.End();

            // NetworkSessionComponent sees the disposed session and unregisters itself.
            m_NetworkSession.Dispose();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // A pause menu on top takes the focus, so the match stands still under it.
            if (IsActive)
            {
                m_GameMode.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (m_GameMode.IsGameFinished())
            {
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    ScreenManager.AddScreen(new EndGameScreen(m_Game, m_Graphics), ControllingPlayer);
                }
            }
            else if (input.IsPauseGame(ControllingPlayer))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(m_GameMode, false, Resources.Paused, Resources.Continue, m_Game, m_Graphics), ControllingPlayer);
            }
            else
            {
                m_GameMode.HandleInput(input);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            m_GameMode.Draw(gameTime, ScreenManager.SpriteBatch);
        }
    }
}
