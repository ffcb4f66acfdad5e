using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;
using CaptureTheSpice;
namespace TalbeNor
{
    /// <summary>
    /// The lobby screen is a place for players to hang out together and
    /// talk trash before we start the match. It shows a list of who has
    /// joined the session, and allows them to mark themselves ready.
    /// When everyone is ready, the host starts the game.
    /// </summary>
    class LobbyScreen : MenuScreen
    {
        #region Fields


        NetworkSession networkSession;

        Texture2D isReadyTexture;
        Texture2D hasVoiceTexture;
        Texture2D isTalkingTexture;
        Texture2D voiceMutedTexture;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new lobby screen.
        /// </summary>
        public LobbyScreen(NetworkSession networkSession)
            : base(Resources.Lobby)
        {
            // Add the session type to the menu title.
            string sessionTypeStr = "";
            // Only these three session types get a suffix; any other type leaves the title as the
            // base constructor set it.
            switch (networkSession.SessionType)
            {
                case NetworkSessionType.Local:
                    sessionTypeStr = " (Local)";
                    break;
                case NetworkSessionType.SystemLink:
                    sessionTypeStr = " (System Link)";
                    break;
                case NetworkSessionType.PlayerMatch:
                    sessionTypeStr = " (LIVE)";
                    break;
            }

            // The suffix is appended to the title built from Resources.Lobby, so a PlayerMatch
            // lobby reads as that title followed by " (LIVE)".
            menuTitle += sessionTypeStr;

            this.networkSession = networkSession;
            m_bShowPurchase = false;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            m_bBackButtonEnabled = true;
            m_bAButtonEnabled = true;
            m_bShowMenuTitle = true;

            m_sSelectText = "Start";
        }


        /// <summary>
        /// Loads graphics content used by the screen.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            isReadyTexture = content.Load<Texture2D>(@"Images\Network\chat_ready");
            hasVoiceTexture = content.Load<Texture2D>(@"Images\Network\chat_able");
            isTalkingTexture = content.Load<Texture2D>(@"Images\Network\chat_talking");
            voiceMutedTexture = content.Load<Texture2D>(@"Images\Network\chat_mute");
        }

        #endregion

        #region Update and HandleInput


        /// <summary>
        /// Lets the game respond to player input, unless the game is already exiting.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Once the screen is exiting, the session is neither started nor followed into
            // gameplay.
            if (!IsExiting)
            {
                // Check that there are a minimum of 2 players to start the session 
                bool canStartGame = false;

                // AllGamers counts local and remote gamers alike, so two local players on one
                // console already meet the minimum.
                canStartGame = (networkSession.AllGamers.Count > 1);

                // With fewer than two gamers present, a session that is already Playing is not
                // followed into gameplay either.
                if (canStartGame)
                {
                    // If the game is starting, go to the GameplayScreen.
                    if (networkSession.SessionState == NetworkSessionState.Playing)
                    {
                        // When the gameplay screen is created it will automatically
                        // discover that the network session is already running, and
                        // will start participating in it without calling Host/Join.
                        LoadingScreen.Load(ScreenManager, true, null,
                                           new GameplayScreen(ScreenManager.Game, ScreenManager.m_Graphics, networkSession));
                    }
                    else
                    {
                        // If the host is ready to start, tell everyone.
                        if (networkSession.IsHost && networkSession.IsEveryoneReady)
                        {
                            // StartGame only moves the session to Playing. The GameplayScreen is
                            // loaded on a later Update, when each machine, this one included, sees
                            // the Playing state above.
                            networkSession.StartGame();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Handles user input. Individual presses are checked for each local gamer.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Look up inputs for all active local gamers.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                // Each local gamer is polled on their own controller, so a controller can only
                // change its own gamer's ready flag or make that gamer leave.
                PlayerIndex Index = gamer.SignedInGamer.PlayerIndex;
                PlayerIndex playerIndex;
                
                // Select and cancel are exclusive within a frame. If both are pressed, only select
                // is handled.
                if (input.IsMenuSelect(Index, out playerIndex))
                {
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");
                    HandleMenuSelect(gamer);
                }
                else if (input.IsMenuCancel(Index, out playerIndex))
                {
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");
                    HandleMenuCancel(gamer);
                }
            }
        }


        /// <summary>
        /// Handles a "menu select" input event. If our Ready flag is clear,
        /// we set it. Otherwise, we check whether everyone is ready, and in
        /// that case the host will start the game.
        /// </summary>
        void HandleMenuSelect(LocalNetworkGamer gamer)
        {
            // A first select only marks the gamer ready. A second select does nothing unless the
            // gamer is the host.
            if (!gamer.IsReady)
            {
                // If we are not signalling ready, do so.
                gamer.IsReady = true;
            }
            else if (gamer.IsHost)
            {
                // The host has selected to start the game while some players are not marked
                // as ready.  Look through to see if at least 2 gamers are ready to start.
                bool minReady = false;

                // This counts every joined gamer, ready or not, so the host can offer a forced
                // start with two gamers even if the other is not ready.
                minReady = (networkSession.AllGamers.Count > 1);
                if (minReady)
                {
                    // Nothing starts here. StartGame is only called from
                    // ConfirmStartGameMessageBoxAccepted once the host accepts the box.
                    MessageBoxScreen messageBox = new MessageBoxScreen(Resources.ConfirmForceStartGame);
                    messageBox.Accepted += ConfirmStartGameMessageBoxAccepted;
                    ScreenManager.AddScreen(messageBox, gamer.SignedInGamer.PlayerIndex);
                }
                else
                {
                    // LIVE player matches get a different alert text from system link and local
                    // sessions.
                    string alertMessage = networkSession.SessionType == NetworkSessionType.PlayerMatch ? Resources.NotEnoughPlayersOnline : Resources.NotEnoughPlayersOffline;
                    MessageBoxScreen messageBox = new MessageBoxScreen(alertMessage);
                    ScreenManager.AddScreen(messageBox, gamer.SignedInGamer.PlayerIndex);
                }
            }
        }


        /// <summary>
        /// The state check stops StartGame being called again if the session has already left the
        /// lobby while the box was open, e.g. because Update started it when everyone became ready.
        /// </summary>
        void ConfirmStartGameMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            //Tell network session to start the game
            if (networkSession.SessionState == NetworkSessionState.Lobby)
            {
                networkSession.StartGame();
            }
        }


        /// <summary>
        /// Handles a "menu cancel" input event. If our ready flag is set, we
        /// clear it. Otherwise, we exit the lobby, returning to the main menu.
        /// </summary>
        void HandleMenuCancel(LocalNetworkGamer gamer)
        {
            // Cancel steps back one stage. A ready gamer only becomes not ready, and only a gamer
            // who is not ready leaves the session.
            if (gamer.IsReady)
            {
                gamer.IsReady = false;
            }
            else
            {
                PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;

                NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex);
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the lobby screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Draw the list of connected gamers.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The list starts 150 pixels left of centre and 70 pixels below the top third; on a
            // 1280x720 viewport that is (490, 310).
            Vector2 position = new Vector2(viewport.Width / 2 - 150, viewport.Height / 3+ 70);

            // Slide the list into place during transitions.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
            {
                position.X -= transitionOffset * 256;
            }
            else
            {
                position.X += transitionOffset * 512;
            }

            // Draw the list of connected gamers.
            spriteBatch.Begin();

            int numberGamers = 0;

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                DrawGamer(gamer, position);
                numberGamers++;
                // After the eighth gamer, the list continues in a second column 433 pixels to the
                // right, starting at y = 150.
                if (numberGamers == 8)
                {
                    position.X += 433;
                    position.Y = 150;
                }
                else
                {
                    position.Y += font.LineSpacing;
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Helper draws a single network gamer.
        /// </summary>
        void DrawGamer(NetworkGamer gamer, Vector2 position)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Icons are 34 pixels apart and 12 pixels lower than the text. The ready icon sits two
            // steps left of the gamer tag and the voice icon one step left.
            Vector2 iconOffset = new Vector2(34, 0);
            Vector2 textOffset = new Vector2(0, 12);

            // Draw an icon indicating the ready status.
            Vector2 statusPosition = position + textOffset - iconOffset * 2;

            Color statusColor = gamer.IsReady ? Color.Lime : Color.Coral;

            spriteBatch.Draw(isReadyTexture, statusPosition, FadeAlphaDuringTransition(statusColor));

            statusPosition += iconOffset;

            // Draw an icon indicating the voice status.
            if (gamer.IsMutedByLocalUser)
            {
                // Highlight gamers who have been muted by the local user.
                spriteBatch.Draw(voiceMutedTexture, statusPosition, FadeAlphaDuringTransition(Color.Red));
            }
            else if (gamer.IsTalking)
            {
                // Draw an icon indicating which gamers are currently talking.
                spriteBatch.Draw(isTalkingTexture, statusPosition, FadeAlphaDuringTransition(Color.Yellow));
            }
            else if (gamer.HasVoice)
            {
                // Draw an icon indicating which gamers are able to talk.
                spriteBatch.Draw(hasVoiceTexture, statusPosition, FadeAlphaDuringTransition(Color.White));
            }

            // Draw the gamer tag.
            string text = gamer.Gamertag;

            if (gamer.IsHost)
                text += Resources.HostSuffix;

            // Draw the gamer tag
            Color color = gamer.IsLocal ? Color.Yellow : Color.White;

            // A black copy, offset one pixel down and right, is drawn first so it shows as a
            // shadow under the coloured text.
            spriteBatch.DrawString(font, text, position + Vector2.One, FadeAlphaDuringTransition(Color.Black));
            spriteBatch.DrawString(font, text, position, FadeAlphaDuringTransition(color));
        }

        Color FadeAlphaDuringTransition(Color color)
        {
            
            // RGB is kept and only alpha is replaced, so every lobby element fades with the screen
            // transition.
            return new Color(color.R, color.G, color.B,TransitionAlpha);      
        }

      

        #endregion
    }
}
