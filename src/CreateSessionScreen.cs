using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CaptureTheSpice;

namespace TalbeNor
{
    /// <summary>
    /// Menu screen that lets the player pick a level and the match points
    /// before creating a network session of the given type.
    /// </summary>
    class CreateSessionScreen : MenuScreen
    {
        #region Fields
        NetworkSessionType sessionType;
        int m_iSelectedLevel;
        int m_iSelectedPoints;
        bool m_bSelectingLevel;
        Texture2D[] m_aLevelTextures;
        Texture2D m_SelectionBackground;
        #endregion
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateSessionScreen(NetworkSessionType sessionType)
            : base(GetMenuTitle(sessionType) +" Match")
        {            
            // GetMenuTitle runs in the base initializer, so an unsupported session type throws
            // before any field here is set.
            this.sessionType = sessionType;
            m_bAButtonEnabled = true;
            m_bShowPurchase = false;
            // Initial state: first level, first points option (3 points), and the level row has
            // focus.
            m_iSelectedLevel = 0;
            m_iSelectedPoints = 0;
            m_bSelectingLevel = true;

        }


        /// <summary>
        /// Accessor for localized menu title.
        /// </summary>
        private static string GetMenuTitle(NetworkSessionType sessionType)
        {
            // Only these three session types are accepted. Any other type throws
            // NotSupportedException.
            switch (sessionType)
            {
                case NetworkSessionType.PlayerMatch:
                    return Resources.PlayerMatch;
                case NetworkSessionType.SystemLink:
                    return Resources.SystemLink;
                case NetworkSessionType.Local:
                    return Resources.Local;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Loads content.
        /// </summary>
        public override void LoadContent()
        {
            // The array index is the level number stored in session property 0, and it is also the
            // left-to-right order of the pictures in Draw.
            m_aLevelTextures = new Texture2D[4];
            m_aLevelTextures[0] = ScreenManager.Game.Content.Load<Texture2D>(@"Images\Levels\Fiji");
            m_aLevelTextures[1] = ScreenManager.Game.Content.Load<Texture2D>(@"Images\Levels\Matterhorn");
            m_aLevelTextures[2] = ScreenManager.Game.Content.Load<Texture2D>(@"Images\Levels\Cyprus");
            m_aLevelTextures[3] = ScreenManager.Game.Content.Load<Texture2D>(@"Images\Levels\Denali");
            m_SelectionBackground = ScreenManager.Game.Content.Load<Texture2D>(@"Images\banda_seleccion");
        }

        #endregion
        #region Handler for when the user has chosen a menu entry.


    
        /// <summary>
        /// Creates the session asynchronously. A failure raised here, or one raised when the
        /// operation completes, ends on a NetworkErrorScreen.
        /// </summary>
        void CreateSessionSelected()
        {
            try
            {
                // Pause the local high score component while we travel
                HighscoreComponent.Global.Enabled = false;


                // Invite friends who we could potentially talk to.
                IEnumerable<SignedInGamer> gamersToInvite = NetworkSessionComponent.ChooseGamers(sessionType,ControllingPlayer.Value);

                // Always create a session with 4 players max.
                int maxPlayers = 4;

                // Property 0 takes the level index (0 to 3) and property 1 the points target.
                NetworkSessionProperties Properties = new NetworkSessionProperties();

                //0. Level selected
                //1. Points selected
                Properties[0] = m_iSelectedLevel;
                // Draw labels the options with the same 3 + 2 * index formula, e.g. index 2 gives
                // 7, so the two must change together.
                Properties[1] = 3 + (m_iSelectedPoints * 2);   //Points are 3, 5, 7 or 9

                // Slots 2 to 4 carry the same constant values on every session created here.
                Properties[2] = 19790814;
                Properties[3] = 19820117;
                Properties[4] = 19811116;

                // Begin an asynchronous operation to create the network session.
                IAsyncResult asyncResult = NetworkSession.BeginCreate(sessionType, gamersToInvite, maxPlayers, 0, Properties, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);

                // The completion handler is attached before the busy screen is added, so it is in
                // place before the screen can report completion.
                busyScreen.OperationCompleted += CreateSessionOperationCompleted;

                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }

            catch (Exception exception)
            {
                // Is it saying that we need to sign in before we can do whatever?
                NetworkErrorScreen networkErrorScreen = new NetworkErrorScreen(exception);
                ScreenManager.AddScreen(networkErrorScreen, ControllingPlayer);
            }
        }


        /// <summary>
        /// Event handler for when our asynchronous network session creation operation
        /// has completed (which might then be either success or failure).
        /// </summary>
        void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // End the network session asynchronous create operation. If we successfully
                // created the session, we'll get back a NetworkSession object that we
                // hang onto in the static NetworkSessionComponent for safe keeping.
                NetworkSession networkSession;

                // EndCreate rethrows any failure from the asynchronous create, and the catch below
                // turns it into an error screen.
                networkSession = NetworkSession.EndCreate(e.AsyncResult);

                // The session is registered with NetworkSessionComponent before the lobby opens.
                // The lobby gets a null controlling player and polls each local gamer itself.
                NetworkSessionComponent.Create(ScreenManager, networkSession);

                // Go to the lobby screen.
                ScreenManager.AddScreen(new LobbyScreen(networkSession), null);
            }
            catch (Exception exception)
            {
                // Whoops! We failed to create the session. Did someone sign out their
                // profile, or go offline, at the moment we were trying to do this?
                NetworkErrorScreen networkErrorScreen = new NetworkErrorScreen(exception);
                ScreenManager.AddScreen(networkErrorScreen, ControllingPlayer);
            }
        }


       
        #endregion


        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting or
        /// cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Left and right change the selected level or match points.
            PlayerIndex playerIndex;

            // Left and right change only the focused row. Both indexes are clamped to 0..3 without
            // wrap-around, and the cue still plays at the ends.
            if (m_bSelectingLevel)
            {
                if (input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex))
                {
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    m_iSelectedLevel++;
                    if (m_iSelectedLevel > 3)
                    {
                        m_iSelectedLevel = 3;
                    }
                }
                if (input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex))
                {
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    m_iSelectedLevel--;
                    if (m_iSelectedLevel < 0)
                    {
                        m_iSelectedLevel = 0;
                    }
                }
            }
            else
            {
                if (input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex))
                {
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    m_iSelectedPoints++;
                    if (m_iSelectedPoints > 3)
                    {
                        m_iSelectedPoints = 3;
                    }
                }
                if (input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex))
                {
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    m_iSelectedPoints--;
                    if (m_iSelectedPoints < 0)
                    {
                        m_iSelectedPoints = 0;
                    }
                }
            }

            // Up and down move focus between the two rows. The cue plays only when the focus
            // actually changes.
            if (input.IsMenuUp(ControllingPlayer))
            {
                if (!m_bSelectingLevel)
                {
                    m_bSelectingLevel = true;
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                }
            }
            if (input.IsMenuDown(ControllingPlayer))
            {
                if (m_bSelectingLevel)
                {
                    m_bSelectingLevel = false;
                    this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                }
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
           



            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");
                // Select creates the session from either row, using whatever level and points are
                // currently chosen.
                CreateSessionSelected();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                this.ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");
                // playerIndex is whoever pressed cancel, which can differ from ControllingPlayer
                // when that is null.
                OnCancel(playerIndex);
            }
        }


 #endregion


        #region Draw


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont labelfont = ScreenManager.FontSmall;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle safeArea = viewport.TitleSafeArea;
            spriteBatch.Begin();
            // With the level row focused, the background is drawn full size and centred. With
            // points focused, it is scaled to 40% and centred 32 pixels above the safe-area
            // bottom.
            if (m_bSelectingLevel)
                spriteBatch.Draw(m_SelectionBackground, new Vector2(safeArea.Center.X - m_SelectionBackground.Width / 2,
                safeArea.Center.Y - m_SelectionBackground.Height / 2), new Color(Color.White, TransitionAlpha));
            else
                spriteBatch.Draw(m_SelectionBackground, new Vector2(safeArea.Center.X - m_SelectionBackground.Width * 0.4f / 2, safeArea.Bottom - 32 - m_SelectionBackground.Height * 0.4f / 2),null,new Color(Color.White, TransitionAlpha),0f,Vector2.Zero,0.4f,SpriteEffects.None,0f);
            float Scale = 1;
            // The step is one level-texture width along X only, so the four pictures sit edge to
            // edge on one row starting 16 pixels inside the safe area.
            Vector2 HorizontalLocationOffset = (Vector2.UnitX * m_aLevelTextures[0].Width) * Scale;
            Vector2 PickerLocation = new Vector2(safeArea.Left + 16,
                safeArea.Center.Y - HorizontalLocationOffset.X / 2 - 39);

            Color LevelColor = Color.White;
            for (int i = 0; i < 4; i++)
            {
                if (m_iSelectedLevel == i)
                {
                    LevelColor = Color.White;
                }
                else
                {
                    LevelColor = Color.Gray;
                }
                // Assigning White or Gray resets alpha, so the transition alpha must be applied
                // again on every iteration.
                LevelColor.A = TransitionAlpha;
                spriteBatch.Draw(m_aLevelTextures[i],
                    new Vector2(PickerLocation.X + (HorizontalLocationOffset.X * i),
                    PickerLocation.Y + (HorizontalLocationOffset.Y * i)),null,LevelColor,0f,Vector2.Zero,Scale,SpriteEffects.None,0f);
            }

            Vector2 position = new Vector2(safeArea.Center.X, safeArea.Center.Y + m_SelectionBackground.Height / 2)-labelfont.MeasureString("MATCH POINTS")/2;

            spriteBatch.DrawString(labelfont, "MATCH POINTS", position + Vector2.One,
                new Color(Color.Black, TransitionAlpha));
            spriteBatch.DrawString(labelfont, "MATCH POINTS", position,
                new Color(Color.White, TransitionAlpha));


            for (int i = 0; i < 4; i++)
            {
                if (m_iSelectedPoints == i)
                {
                    LevelColor = Color.White;
                }
                else
                {
                    LevelColor = Color.Gray;
                }
                LevelColor.A = TransitionAlpha;
                // The four options are 64 pixels apart around the centre, at x offsets -96, -32,
                // 32 and 96, and 128 pixels above the safe-area bottom.
                position = new Vector2(safeArea.Center.X-96+(i*64),safeArea.Bottom-128);
                spriteBatch.DrawString(font, (3+(i*2)).ToString(), position + Vector2.One,
                    new Color(Color.Black, TransitionAlpha));
                spriteBatch.DrawString(font, (3+(i*2)).ToString(), position, LevelColor);
            }





            spriteBatch.End();
            // The base menu is drawn after this batch ends, so it lands on top of the picker.
            base.Draw(gameTime);
        }
        #endregion
    }
}
