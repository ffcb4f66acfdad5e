using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TalbeNor
{
    /// <summary>
    /// Title image. It is black for the first second, fades in over 1-2 s, holds over 2-3 s, and
    /// fades out over 3-4 s. It then adds the background and main menu and exits.
    /// </summary>
    class SplashScreen : GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;
        float m_fTime;
        GraphicsDeviceManager m_Graphics;
        float m_fAlpha;
        public SplashScreen(GraphicsDeviceManager graphics)
        {
            //made this crossfade longer
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.5);

            m_fTime = 0.0f;
            m_fAlpha = 0.0f;
            m_Graphics = graphics;
        }

        //Runs once at the creation of the screen before anything else 
        public override void LoadContent()
        {
            // Create a new content manager to load content used just by this screen.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            backgroundTexture = content.Load<Texture2D>("Images\\CydeTec_big");
            
            m_fTime = 0.0f;
            m_fAlpha = 0.0f;
        }

        //Runs when the screen is unloaded
        public override void UnloadContent()
        {
            content.Unload();
        }

        //This function checks for the time and transitions the alpha of the screen
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Give the splashscreen as much screen focus as it needs
            base.Update(gameTime, otherScreenHasFocus, false);

            //This if statment checks for state
            if (IsActive)
            {
                m_fTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Fade up
                //These if functions check for time and alpha
                if (m_fAlpha < 255.0 && m_fTime > 1 && m_fTime <= 2)
                {
                    // This equals 255*(t-1). For example, t=1.5 gives 127.5. Between 2 and 3 s no
                    // branch matches, so alpha holds its last fade-up value.
                    m_fAlpha = 255.0f * (1.0f - (2.0f - m_fTime));
                    return;
                }

                //This if function supresses the visible black bar while the splashscreen fades away
                if (m_fAlpha > 0 && m_fTime > 3 && m_fTime <= 4)
                {
                    // At t=3.5 this gives 127.5, reaching 0 at t=4.
                    m_fAlpha = 255.0f * (4.0f - m_fTime);
                    return;
                }

                // Cycle to the next screen when finished displaying splash.
                if (m_fTime > 4)
                {
                    m_fAlpha = 0.0f;
                    //This is where the first menu screen is added so that it can be seen
                    ScreenManager.AddScreen(new BackgroundScreen(), null);
                    ScreenManager.AddScreen(new MainMenuScreen(this.ScreenManager.Game, m_Graphics), null);
                    ExitScreen();
                }

            }
        }

        //Opening screen that plays on load, draws on frame at a time
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            byte fade = TransitionAlpha;

            // With no blending the image is drawn opaque, and the fade comes from tinting toward
            // black.
            spriteBatch.Begin(SpriteBlendMode.None);

            // TransitionAlpha is used only once m_fAlpha reaches 255. The byte cast truncates, so
            // 127.5 becomes 127.
            if (m_fAlpha < 255.0f)
                fade = (byte)m_fAlpha;

            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));

            spriteBatch.End();
        }

    }
}
