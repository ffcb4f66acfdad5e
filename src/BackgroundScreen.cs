using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    /// <summary>
    /// Full-screen background that stays under the menus, whatever is on top of it.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        ContentManager m_Content;
        Texture2D m_BackgroundTexture;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // Its own content manager, so the background is unloaded with the screen.
            if (m_Content == null)
                m_Content = new ContentManager(ScreenManager.Game.Services, "Content");

            m_BackgroundTexture = m_Content.Load<Texture2D>("Images\\background");
        }

        public override void UnloadContent()
        {
            m_Content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Never covered: the background stays on behind every other screen.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin();
            spriteBatch.Draw(m_BackgroundTexture, fullscreen, new Color(255, 255, 255, TransitionAlpha));
            spriteBatch.End();
        }
    }
}
