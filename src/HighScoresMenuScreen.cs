/*
 * Shows a paged table of online high scores, ten rows per page, over a background texture that
 * LoadContent loads. Each frame, Draw asks the shared HighscoreComponent for up to 50 entries,
 * recomputes the page count from the returned count and draws the current page. HandleInput moves
 * between pages with the left stick and clamps against the page count from the latest Draw. When
 * no scores come back, a centered invitation to play online is drawn instead of the table.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace TalbeNor
{
    /// <summary>
    /// The high scores menu screen.
    /// </summary>
    internal class HighScoresMenuScreen : MenuScreen
    {
        /// <summary>
        /// Number of entries the last Draw received; it drives the page count and which rows are
        /// shown.
        /// </summary>
        private int m_iNumScores;
        /// <summary>
        /// Zero-based page index; page p shows entries 10*p through 10*p+9.
        /// </summary>
        private int m_iCurrentPage;
        /// <summary>
        /// Starts at 1 so that input arriving before the first Draw stays on page 0.
        /// </summary>
        private int m_iNumPages;
        private Texture2D m_Table;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HighScoresMenuScreen()
            : base("Online Hall of Freshness")
        {
            m_bShowPurchase = true;
            m_iNumScores = 0;
            m_iCurrentPage = 0;
            m_iNumPages = 1;
            m_Table = null;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Draw uses this texture as the table background, so it must be loaded before the
            // screen draws.
            m_Table = ScreenManager.Game.Content.Load<Texture2D>("Images\\ScoresBackground");
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
            PlayerIndex playerIndex;
            // Page changes play the option-change cue even at either end, where clamping leaves
            // the page unchanged.
            if (input.IsNewButtonPress(Buttons.LeftThumbstickRight, ControllingPlayer, out playerIndex))
            {
                ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                m_iCurrentPage++;
                // Clamp to the last page; m_iNumPages comes from the last Draw, so the limit
                // follows the latest score count.
                if (m_iCurrentPage > (m_iNumPages - 1))
                    m_iCurrentPage = m_iNumPages - 1;
            }
            if (input.IsNewButtonPress(Buttons.LeftThumbstickLeft, ControllingPlayer, out playerIndex))
            {
                ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                m_iCurrentPage--;
                if (m_iCurrentPage < 0)
                    m_iCurrentPage = 0;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont spriteFont = ScreenManager.FontSmall;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle visibleArea = viewport.TitleSafeArea;

            spriteBatch.Begin();
           
            Color displayColor = new Color(Color.Black, TransitionAlpha);

            string sText;
            // Table anchor is 280 left of the safe area's center and 220 below its top; the
            // background covers 600 by 320 starting 20 above and 20 left of it.
            Vector2 pagePos = new Vector2(visibleArea.Center.X - 280, visibleArea.Top + 220);
            Rectangle tableBounds = new Rectangle((int)pagePos.X - 20, (int)pagePos.Y - 20, 600, 320);
            spriteBatch.Draw(m_Table, tableBounds, new Color(Color.White, TransitionAlpha));

            // The returned count is taken as the number of filled entries; 50 slots give at most
            // five pages of ten.
            Highscore[] aScores = new Highscore[50];
            m_iNumScores = HighscoreComponent.Global.GetHighscores(aScores);
            // This is the ceiling of count over 10, with a floor of one page. Integer division
            // truncates toward zero, so 0 scores gives 1 + (-1)/10 = 1, 10 gives 1, 11 gives 2 and
            // 25 gives 3.
            m_iNumPages = 1 + (m_iNumScores - 1) / 10;

            displayColor = new Color(Color.Black, TransitionAlpha);

            Color shadowColor = new Color(Color.White, TransitionAlpha);
            if (m_iNumScores > 0)
            {
                Vector2 titlePos = pagePos + Vector2.UnitX * 40.0f;
                // Every string is drawn twice, first one pixel down and right in the shadow color
                // and then in place, which gives a drop shadow; headings use black text over a
                // white shadow.
                spriteBatch.DrawString(spriteFont, "Player", titlePos + Vector2.One , shadowColor);
                spriteBatch.DrawString(spriteFont, "Player", titlePos, displayColor);

                // The heading offsets of 340 and 450 sit left of the right edges (430 and 520)
                // that the score and wins columns align to below.
                spriteBatch.DrawString(spriteFont, "Score", titlePos + Vector2.UnitX * 340 + Vector2.One, shadowColor);
                spriteBatch.DrawString(spriteFont, "Score", titlePos + Vector2.UnitX * 340, displayColor);

                spriteBatch.DrawString(spriteFont, "Wins", titlePos + Vector2.UnitX * 450 + Vector2.One, shadowColor);
                spriteBatch.DrawString(spriteFont, "Wins", titlePos + Vector2.UnitX * 450, displayColor);
            }

            // Rows switch to a black shadow under white, gold or gray text.
            shadowColor = new Color(Color.Black, TransitionAlpha);
            pagePos += Vector2.UnitY * 40.0f;
            int iBase = m_iCurrentPage * 10;
            int iTop = iBase + 10;
            // iTop is clamped to the score count. On page 2 with 25 scores, iBase = 20 and iTop =
            // 30, then 30 - (30 - 25) = 25, so rows 20 to 24 are drawn. If the count has shrunk
            // below iBase, iTop ends below iBase and no rows are drawn.
            if (iTop > m_iNumScores)
            {
                iTop = (iBase + 10) - (iTop - m_iNumScores);
            }
            for (int t = iBase; t < iTop; t++)
            {
                // Color and position
                sText = aScores[t].Gamer;
                // Default row color; it is replaced only when the row's name matches a signed-in
                // gamer's gamertag.
                displayColor = new Color(Color.White, TransitionAlpha);
                // Colorize Gold
                bool bFound = false;
                for (int i = 0; !bFound && i < Gamer.SignedInGamers.Count; i++)
                {
                    if (Gamer.SignedInGamers[i].Gamertag == sText)
                    {
                        bFound = true;
                        // A matching local gamer is shown in gold when their privileges allow
                        // online sessions and in gray otherwise.
                        if (Gamer.SignedInGamers[i].Privileges.AllowOnlineSessions)
                        {
                            displayColor = new Color(Color.Gold, TransitionAlpha);
                        }
                        else
                        {
                            displayColor = new Color(Color.Gray, TransitionAlpha);
                        }
                    }
                }
                // Draw
                sText = (t + 1).ToString();
                // The rank is one-based and right-aligned so that its last character ends 20
                // pixels right of the row start.
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (20 - spriteFont.MeasureString(sText).X) + Vector2.One, shadowColor);
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (20 - spriteFont.MeasureString(sText).X), displayColor);
                                
                sText = aScores[t].Gamer;
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * 40 + Vector2.One, shadowColor);
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * 40, displayColor);

                sText = aScores[t].Score.ToString();
                // Score is right-aligned to 430 and wins (below) to 520 by subtracting the
                // measured string width.
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (430.0f - spriteFont.MeasureString(sText).X)+ Vector2.One, shadowColor);
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (430.0f - spriteFont.MeasureString(sText).X), displayColor);

                sText = aScores[t].Wins.ToString();
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (520f - spriteFont.MeasureString(sText).X) + Vector2.One, shadowColor);
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (520f - spriteFont.MeasureString(sText).X), displayColor);

                // Rows are 20 pixels apart, so ten rows fill 200 pixels below the 40-pixel header
                // gap.
                pagePos += Vector2.UnitY * 20.0f;
            }
            if (m_iNumScores > 0)
            {
                pagePos = new Vector2(visibleArea.Center.X - 280, visibleArea.Top + 480);
                sText = "";
                // Arrows show only the directions that can move: page 1 of 3 reads "> 1/3", page 2
                // reads "< > 2/3" and page 3 reads "< 3/3".
                if (m_iCurrentPage > 0)
                    sText += "< ";
                if (m_iCurrentPage < m_iNumPages - 1)
                    sText += "> ";
                sText += (m_iCurrentPage + 1).ToString() + "/" + m_iNumPages.ToString();
                displayColor = new Color(Color.Black, TransitionAlpha);
                shadowColor = new Color(Color.White, TransitionAlpha);
                // The indicator is right-aligned 540 pixels from the table's left anchor and sits
                // 480 below the safe area's top.
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (540 - spriteFont.MeasureString(sText).X)+ Vector2.One, shadowColor);
                spriteBatch.DrawString(spriteFont, sText, pagePos + Vector2.UnitX * (540 - spriteFont.MeasureString(sText).X), displayColor);
            }
            else
            {
                // No scores sent yet

                sText = "Play Online to compete for the best High Score!";
                // Each line is centered horizontally by subtracting half its measured width, and
                // the lines are stacked 40 pixels apart from the safe area's vertical center.
                spriteBatch.DrawString(spriteFont, sText, new Vector2(visibleArea.Center.X - spriteFont.MeasureString(sText).X / 2, visibleArea.Center.Y) + Vector2.One, new Color(Color.Black, TransitionAlpha));
                spriteBatch.DrawString(spriteFont, sText, new Vector2(visibleArea.Center.X - spriteFont.MeasureString(sText).X / 2, visibleArea.Center.Y), new Color(Color.Gold, TransitionAlpha));
                sText = "Join the fresh and smart player community and...";
                spriteBatch.DrawString(spriteFont, sText, new Vector2(visibleArea.Center.X - spriteFont.MeasureString(sText).X / 2, visibleArea.Center.Y + 40) + Vector2.One, new Color(Color.Black, TransitionAlpha));
                spriteBatch.DrawString(spriteFont, sText, new Vector2(visibleArea.Center.X - spriteFont.MeasureString(sText).X / 2, visibleArea.Center.Y + 40), new Color(Color.Gold, TransitionAlpha));
                sText = "Capture the Spice!";
                spriteBatch.DrawString(spriteFont, sText, new Vector2(visibleArea.Center.X - spriteFont.MeasureString(sText).X / 2, visibleArea.Center.Y + 80) + Vector2.One, new Color(Color.Black, TransitionAlpha));
                spriteBatch.DrawString(spriteFont, sText, new Vector2(visibleArea.Center.X - spriteFont.MeasureString(sText).X / 2, visibleArea.Center.Y + 80), new Color(Color.Gold, TransitionAlpha));
            }

            spriteBatch.End();

            // Base drawing runs after this screen's batch is ended, not inside it.
            base.Draw(gameTime);
        }
    }
}
