using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    internal class MenuEntry
    {
        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // With no subscribers, selecting the entry raises nothing.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        private float selectionFade;

        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        private string text;

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected,
                                                      GameTime gameTime)
        {
            // Multiplying by 4 makes a full fade take 0.25 s. At 60 fps each frame moves
            // selectionFade by about 0.067, clamped to 0..1.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, GameTime gameTime)
        {
            // Draw text, centered on the middle of each line.
            Color color = isSelected ? Color.Yellow : Color.White;
            
            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 1;
            // The pulse is scaled by selectionFade, so an unselected entry draws at scale 1 and a
            // fully selected one between 1.0 and 1.1.
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, with a scale and shadow
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screen.m_bUseSmallFont ? screenManager.FontSmall : screenManager.Font;
            // An origin at half the line spacing centres the text vertically on position, while
            // keeping it left-aligned in X.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            Color ShadowColor = Color.Black;
            ShadowColor.A = screen.TransitionAlpha;

            // The shadow is drawn first with its origin offset by one pixel, so it lands
            // down-right of the text.
            spriteBatch.DrawString(font, text, position, ShadowColor, 0,
                origin-Vector2.One, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0,
                origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Must pick the same font as Draw, or entries overlap or leave gaps.
            if (screen.m_bUseSmallFont)
                return screen.ScreenManager.FontSmall.LineSpacing;
            
            return screen.ScreenManager.Font.LineSpacing;
        }
    }
}
