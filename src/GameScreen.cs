using System;
using Microsoft.Xna.Framework;

namespace TalbeNor
{
    /// <summary>
    /// Describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// A screen is a single layer with update and draw logic, which the ScreenManager stacks with
    /// others to build the menus. A screen transitions on and off in its own times, and is removed
    /// from the manager once it has transitioned off after ExitScreen.
    /// </summary>
    public abstract class GameScreen
    {
        bool m_bIsPopup;
        TimeSpan m_TransitionOnTime = TimeSpan.Zero;
        TimeSpan m_TransitionOffTime = TimeSpan.Zero;
        // Starts fully off (1), so every screen transitions on when it is added.
        float m_fTransitionPosition = 1;
        ScreenState m_ScreenState = ScreenState.TransitionOn;
        bool m_bIsExiting;
        bool m_bOtherScreenHasFocus;
        ScreenManager m_ScreenManager;
        PlayerIndex? m_ControllingPlayer;

        /// <summary>
        /// A popup does not cover the screens below it, so they keep drawing.
        /// </summary>
        public bool IsPopup
        {
            get { return m_bIsPopup; }
            protected set { m_bIsPopup = value; }
        }

        public TimeSpan TransitionOnTime
        {
            get { return m_TransitionOnTime; }
            protected set { m_TransitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return m_TransitionOffTime; }
            protected set { m_TransitionOffTime = value; }
        }

        /// <summary>
        /// 0 when the screen is fully active, 1 when it is fully off.
        /// </summary>
        public float TransitionPosition
        {
            get { return m_fTransitionPosition; }
            protected set { m_fTransitionPosition = value; }
        }

        /// <summary>
        /// 255 when fully active, 0 when fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        public ScreenState ScreenState
        {
            get { return m_ScreenState; }
            protected set { m_ScreenState = value; }
        }

        /// <summary>
        /// Set by ExitScreen: the screen transitions off and then removes itself.
        /// </summary>
        public bool IsExiting
        {
            get { return m_bIsExiting; }
            protected internal set { m_bIsExiting = value; }
        }

        /// <summary>
        /// True while the screen transitions on or is active and no other screen has the focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !m_bOtherScreenHasFocus &&
                       (m_ScreenState == ScreenState.TransitionOn ||
                        m_ScreenState == ScreenState.Active);
            }
        }

        public ScreenManager ScreenManager
        {
            get { return m_ScreenManager; }
            internal set { m_ScreenManager = value; }
        }

        /// <summary>
        /// The player whose input this screen takes, or null to take input from any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer
        {
            get { return m_ControllingPlayer; }
            internal set { m_ControllingPlayer = value; }
        }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Runs the transition. Unlike HandleInput, this is called for every screen, active, covered
        /// or exiting.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            m_bOtherScreenHasFocus = otherScreenHasFocus;

            if (m_bIsExiting)
            {
                // The screen goes away for good once the transition off is over.
                m_ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, m_TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // A covered screen transitions off and then stays hidden.
                if (UpdateTransition(gameTime, m_TransitionOffTime, 1))
                {
                    m_ScreenState = ScreenState.TransitionOff;
                }
                else
                {
                    m_ScreenState = ScreenState.Hidden;
                }
            }
            else
            {
                if (UpdateTransition(gameTime, m_TransitionOnTime, -1))
                {
                    m_ScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    m_ScreenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Moves the transition position one frame towards 0 (direction -1) or 1 (direction 1).
        /// Returns false once the end is reached.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float fTransitionDelta;

            if (time == TimeSpan.Zero)
                fTransitionDelta = 1;
            else
                fTransitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            m_fTransitionPosition += fTransitionDelta * direction;

            if (((direction < 0) && (m_fTransitionPosition <= 0)) ||
                ((direction > 0) && (m_fTransitionPosition >= 1)))
            {
                m_fTransitionPosition = MathHelper.Clamp(m_fTransitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called only for the screen that has the input focus.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Asks the screen to go away. It transitions off first, unless it has no off time.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                m_bIsExiting = true;
            }
        }
    }
}
