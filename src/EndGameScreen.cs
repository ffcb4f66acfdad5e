/*
 * Shows the victory screen after the game ends and returns to the main menu when the controlling
 * player confirms. LoadContent loads the full-screen background, fills in the victory text, and
 * points the ScreenManager's song selection back to the menu song. HandleInput waits for a menu
 * select and then loads a background screen and a new main menu through LoadingScreen. Draw lays
 * the background and outlined text over a faded backbuffer, then draws a pulsing button prompt
 * near the bottom right of the title-safe area in a second sprite batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalbeNor
{
    class EndGameScreen : GameScreen
    {

        #region Fields

        Texture2D backTexture;

 
        string m_sText;

        /// <summary>
        /// Kept only so the new MainMenuScreen can be given the same game and graphics objects.
        /// </summary>
        Game m_Game;
        GraphicsDeviceManager m_Graphics;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructs the end game screen.
        /// </summary>
        public EndGameScreen( Game game, GraphicsDeviceManager graphics)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            m_Game = game;
            m_Graphics = graphics;

            m_sText = "";
        
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            
            // Loaded from the game's shared ContentManager, so it is not unloaded when this screen
            // exits.
            backTexture = content.Load<Texture2D>("Images\\Game_Completed");

            SetText();


            // Picks the menu song and clears the started flag; starting it is left to the
            // ScreenManager.
            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;

        }

        public void SetText()
        {
            m_sText = "The Human Kind celebrates your victory!\n";
            m_sText += "            Earth is again a safe place to live.\n";
            m_sText += "         Your courage will be remembered...\n";
            m_sText += "                                     FOREVER.\n";
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, returning to the main menu when the
        /// selection is confirmed.
        /// </summary>
        public override void HandleInput(InputState input)
        {

            // Only the controlling player's select counts; the index it reports is not used.
            if (input.IsMenuSelect(ControllingPlayer, out var playerIndex))
            {
                // Passing null as the controlling player means the main menu that is loaded is not
                // tied to one pad.
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(m_Game, m_Graphics));             
            }


  
        }


        #endregion




        #region Draw
        /// <summary>
        /// Draws the end game screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont smallFont = ScreenManager.FontSmall;

            // With integer math on the byte alpha, full alpha 255 fades the backbuffer by 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle safeArea = viewport.TitleSafeArea;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Color color = new Color(Color.White, TransitionAlpha);
            Color backColor = new Color(Color.Black, TransitionAlpha);

            spriteBatch.Begin();
            Rectangle sourceRectangle = new Rectangle(0, 0, viewport.Width, viewport.Height);
            // The rectangle is used as the destination, so the background is stretched to fill the
            // whole viewport.
            spriteBatch.Draw(backTexture, sourceRectangle, color);


            Vector2 textSize = font.MeasureString(m_sText);
            // Centers the multi-line text block and then moves it 110 px down.
            Vector2 textPosition = viewportSize / 2 - textSize / 2 + new Vector2(0, 110);


            // Four black copies, offset diagonally and vertically by one pixel, form an outline
            // before the khaki text is drawn on top.
            spriteBatch.DrawString(font, m_sText, textPosition + Vector2.One, backColor);
            spriteBatch.DrawString(font, m_sText, textPosition - Vector2.One, backColor);
            spriteBatch.DrawString(font, m_sText, textPosition + Vector2.UnitY, backColor);
            spriteBatch.DrawString(font, m_sText, textPosition - Vector2.UnitY, backColor);
            spriteBatch.DrawString(font, m_sText, textPosition, new Color(Color.Khaki, TransitionAlpha));


            string sInfo = "All your ships are belong to us...";

            textSize = smallFont.MeasureString(sInfo);
            // Centered horizontally, 50 px above the bottom of the title-safe area, with a
            // one-pixel shadow.
            textPosition = new Vector2(viewportSize.X / 2 - textSize.X / 2,viewport.TitleSafeArea.Bottom-50);
            spriteBatch.DrawString(smallFont, sInfo, textPosition + Vector2.One, backColor);
            spriteBatch.DrawString(smallFont, sInfo, textPosition, new Color(Color.Khaki, TransitionAlpha));

            spriteBatch.End();



            // Draw Button instructions

    

            double sT = gameTime.TotalGameTime.TotalSeconds;

            float yP = viewportSize.Y / 2 + backTexture.Height / 2;
            float at = (float)Math.Sin(sT * 6) + 1;
            // The glyph's scale pulses between 0.5 and 0.6 with a period of about 1.05 s, as
            // sin(6t)+1 ranges from 0 to 2.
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

                s = "Continue";
                // Both the glyph and the label are centered 100 px in from the right edge of the
                // title-safe area.
                xP.X = viewport.TitleSafeArea.Right - 100;
                origin = Font.MeasureString("'") / 2;
                // The glyph is lifted 40 px plus a quarter of its height above the safe bottom.
                // For a glyph 32 px high, that is 48 px above it.
                xP.Y = safeArea.Bottom - yOffset - origin.Y / 2;


                ScreenManager.SpriteBatch.DrawString(Font, "'", xP, b, 0, origin, sc, SpriteEffects.None, 0);
                origin = font.MeasureString(s) / 2;
                // The Continue label goes 40 px lower than the glyph, which puts it close to the
                // safe bottom, and is drawn at 0.75 scale over a black shadow.
                xP.Y += yOffset;

            
                ScreenManager.SpriteBatch.DrawString(font, s, xP + Vector2.One, new Color(0, 0, 0, TransitionAlpha), 
                                                     0, origin, sc2, SpriteEffects.None, 0);

                ScreenManager.SpriteBatch.DrawString(font, s, xP, b, 0, origin, sc2, SpriteEffects.None, 0);


                ScreenManager.SpriteBatch.End();
        }

        #endregion
    }
}
