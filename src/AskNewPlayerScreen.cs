/*
 * Shows a popup asking a second player to join, then hands that player's index to whoever handles
 * Accepted. LoadContent seeds the candidate index with the controlling player, and HandleInput
 * runs in two phases. First it polls all four gamepads until a different pad presses Start. Then
 * it makes sure that pad has a signed-in gamer, opening the sign-in guide once if needed, before
 * raising Accepted and exiting. Cancel from the controlling player is checked every frame in
 * either phase and raises Cancelled instead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    /// <summary>
    /// Subscribers get at most one event per screen, because each event is raised right before
    /// ExitScreen.
    /// </summary>
    internal class AskNewPlayerScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D backTexture;

        /// <summary>
        /// Equal to the controlling player while no new pad has been found; any other value means a
        /// joining pad has been chosen and the sign-in phase is active.
        /// </summary>
        PlayerIndex m_NewPlayerIndex;
        /// <summary>
        /// Stops the sign-in guide from opening more than once for the same joining pad.
        /// </summary>
        bool m_bSignInShowed;

        #endregion

        #region Events
        /// <summary>
        /// Carries the joining pad's index, not the controlling player's.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        /// <summary>
        /// Carries the index reported by the cancel check, which is limited to the controlling
        /// player.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        #endregion

        public AskNewPlayerScreen( string message)
            : this(message, true) {}
        public AskNewPlayerScreen(string message, bool includeUsageText)
        {
            this.message = message;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // Needs a controlling player: reading Value on a null PlayerIndex? throws, so the
            // screen must be added with one.
            m_NewPlayerIndex = ControllingPlayer.Value;
            m_bSignInShowed = false;
            backTexture = content.Load<Texture2D>("Images\\popup_small");
        }

        public override void HandleInput(InputState input)
        {
            // While the index still equals the controlling player, no joining pad has been picked
            // yet.
            if (m_NewPlayerIndex == ControllingPlayer.Value)
            {
                // Checks pads in order One to Four and takes the first other pad holding Start;
                // the controlling player's own Start is ignored.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i)
                {
                    GamePadState gamePadState = GamePad.GetState(i);
                    if (gamePadState.Buttons.Start == ButtonState.Pressed)
                    {
                        if (i != ControllingPlayer.Value)
                        {
                            m_NewPlayerIndex = i;
                        
                            break;
                        }
                    }
                }
            }
            else
            {
                // Looks up the gamer signed in on the chosen pad; the null check below covers a
                // pad with nobody signed in.
                SignedInGamer signedInGamer = Gamer.SignedInGamers[m_NewPlayerIndex];


                // Nothing happens while the guide is open, so the result is only checked after the
                // sign-in UI has closed.
                if (!Guide.IsVisible)
                {
                    // Once the guide has been shown and closed, the else branch runs even if the
                    // pad is still not signed in, so Accepted can fire for a pad with no signed-in
                    // gamer.
                    if (null == signedInGamer && !m_bSignInShowed)
                    {
                        m_bSignInShowed = true;

                        // Asks for one sign-in pane, and offline profiles are allowed.
                        Guide.ShowSignIn(1, false);


                    }
                    else
                    {
                        // Raised once; ExitScreen follows straight after.
                        if (Accepted != null)
                            Accepted(this, new PlayerIndexEventArgs(m_NewPlayerIndex));

                        ExitScreen();
                    }
                }

            }

            // Runs after the join logic, so if both happen in one frame, Accepted and Cancelled
            // can both be raised.
            if (input.IsMenuCancel(ControllingPlayer, out PlayerIndex playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            // TransitionAlpha is a byte, so this uses integer math: at 255 the backdrop fades by
            // 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = font.MeasureString(message);
            // Centers the text. For example, a 1280x720 viewport and a 400x40 message give a
            // position of (440, 340).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            Color color = new Color(Color.White, TransitionAlpha);
            Color backColor = new Color(Color.Black, TransitionAlpha);

            spriteBatch.Begin();
            // The popup texture is centered on its own size, not the text's, so a long message can
            // spill past it.
            spriteBatch.Draw(backTexture, viewportSize / 2 - new Vector2(backTexture.Width, backTexture.Height) / 2,
                             color);
            // A black copy one pixel down and right acts as a drop shadow under the white text.
            spriteBatch.DrawString(font, message, textPosition + Vector2.One, backColor);
            spriteBatch.DrawString(font, message, textPosition, color);


            Vector2 textCancel1 = ScreenManager.FontButtons.MeasureString("%");
            // Puts the button glyph 15 px right of the message's right edge and lifts it half its
            // height plus 5 px above the center line.
            Vector2 positionCancel1 = viewportSize / 2 + new Vector2(textSize.X / 2 + 15, -textCancel1.Y / 2 - 5);

            spriteBatch.DrawString(ScreenManager.FontButtons, "%", positionCancel1, color);

            spriteBatch.End();
            // Draw Button instructions



            double sT = gameTime.TotalGameTime.TotalSeconds;

            float yP = viewportSize.Y / 2 + backTexture.Height / 2;
            // Sine plus one keeps the value between 0 and 2, and the 6 rad/s rate gives a pulse of
            // about 1.05 s.
            float at = (float)Math.Sin(sT * 6) + 1;
            // The glyph's scale pulses between 0.5 and 0.6.
            float sc = (.5f + at * .05f);
            float sc2 = (.75f);

            Vector2 origin;
            Color b = new Color(255, 255, 255, TransitionAlpha);
            Vector2 xP;
            SpriteFont Font = ScreenManager.FontButtons;
            ScreenManager.SpriteBatch.Begin();


            float yOffset = 40;

            xP = new Vector2(viewport.TitleSafeArea.Left + 100, yP);


            string s = "";

            s = "Cancel";
            // Lines the prompt up with the left edge of the popup texture, at its bottom edge.
            xP.X = viewportSize.X / 2 - backTexture.Width / 2;

            origin = Font.MeasureString(")") / 2;
            ScreenManager.SpriteBatch.DrawString(Font, ")", xP, b, 0, origin, sc, SpriteEffects.None, 0);
            origin = font.MeasureString(s) / 2;
            // The Cancel label sits 40 px below the glyph at a fixed 0.75 scale, with a one-pixel
            // black shadow drawn first.
            xP.Y += yOffset;


            ScreenManager.SpriteBatch.DrawString(font, s, xP + Vector2.One, new Color(0, 0, 0, TransitionAlpha),
                                                 0, origin, sc2, SpriteEffects.None, 0);

            ScreenManager.SpriteBatch.DrawString(font, s, xP, b, 0, origin, sc2, SpriteEffects.None, 0);

            ScreenManager.SpriteBatch.End();
        }
    }
} 
