/*
 * Shows a popup message over the screens beneath it while an asynchronous network operation runs.
 * Each Update polls the IAsyncResult. On completion it raises OperationCompleted with that result,
 * so a handler can finish the operation, and then it starts closing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalbeNor;

namespace CaptureTheSpice
{
    /// <summary>
    /// Popup shown while an asynchronous network operation runs. It raises OperationCompleted
    /// once the operation has completed, then closes.
    /// </summary>
    class NetworkBusyScreen : GameScreen
    {
        /// <summary>
        /// Null once the completion has been reported. If null is passed in, completion is never
        /// reported and the screen does not close by itself.
        /// </summary>
        IAsyncResult m_AsyncResult;

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        public NetworkBusyScreen(IAsyncResult asyncResult)
        {
            m_AsyncResult = asyncResult;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The transition runs first, so it keeps going during the 0.2 s exit, when Update is
            // still called after ExitScreen.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The result is dropped once reported, so the event is raised only once.
            if ((m_AsyncResult != null) && m_AsyncResult.IsCompleted)
            {
                if (OperationCompleted != null)
                {
                    // Handlers run before ExitScreen, while this screen is still on the stack.
                    OperationCompleted(this, new OperationCompletedEventArgs(m_AsyncResult));
                }

                ExitScreen();

                m_AsyncResult = null;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Integer arithmetic gives 170 at full alpha (255 * 2 / 3), so the screens beneath
            // stay partly visible.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(Resources.NetworkBusy);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            spriteBatch.Begin();
            spriteBatch.DrawString(font, Resources.NetworkBusy, textPosition, new Color(255, 255, 255, TransitionAlpha));
            spriteBatch.End();
        }
    }

    /// <summary>
    /// Carries the completed operation, to be passed to its End method.
    /// </summary>
    class OperationCompletedEventArgs : EventArgs
    {
        IAsyncResult m_AsyncResult;

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            m_AsyncResult = asyncResult;
        }

        /// <summary>
        /// The completed result that NetworkBusyScreen.Update passed in when the operation
        /// finished.
        /// </summary>
        public IAsyncResult AsyncResult
        {
            get { return m_AsyncResult; }
        }
    }
}
