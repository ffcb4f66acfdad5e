#region Using Statements
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;            //	For AudioEngine and SoundBank structs
using Microsoft.Xna.Framework.Content;          //	For loading data
using Microsoft.Xna.Framework.GamerServices;    //	For Guide.IsVisible
using Microsoft.Xna.Framework.Graphics;         //	For SpriteBatch and Texture2D structs
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace TalbeNor
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        SpriteFont font;
        SpriteFont fontSmall;
        SpriteFont fontButtons;
        Texture2D blankTexture;
        bool isInitialized;
        bool traceEnabled;
        readonly List<GameScreen> screens = new List<GameScreen>();
        readonly List<GameScreen> screensToUpdate = new List<GameScreen>();
        readonly InputState input = new InputState();
        public AudioEngine m_AudioEngine;
        public SoundBank m_SoundBankInterface;
        public WaveBank m_WaveBankInterface;
        public SoundBank m_SoundBankGameplay;
        public WaveBank m_WaveBankGameplay;
        public Song m_MenuSong;
        public Song m_GameplaySong;
        public Song m_SelectedSong;
        public bool m_bSongStarted;     
        public GraphicsDeviceManager m_Graphics;
        bool m_bWaitingForStart;

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }


        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        public SpriteFont FontSmall
        {
            get { return fontSmall; }
        }

        public SpriteFont FontButtons
        {
            get { return fontButtons; }
        }


        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }


        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game, GraphicsDeviceManager graphics) 
            : base(game)
        {
            m_bWaitingForStart = true;
            m_Graphics = graphics;
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }



        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>(@"Fonts\FontGame");
            fontSmall = content.Load<SpriteFont>(@"Fonts\FontGameSmall");
            fontButtons = content.Load<SpriteFont>(@"Images\Buttons\xboxControllerSpriteFont");
            blankTexture = content.Load<Texture2D>(@"Images\blank");
            m_AudioEngine = new AudioEngine(@"Content\Audio\LanvaVikAudio.xgs");
            m_WaveBankInterface = new WaveBank(m_AudioEngine, @"Content\Audio\Interface.xwb");
            m_SoundBankInterface = new SoundBank(m_AudioEngine, @"Content\Audio\Interface.xsb");
            m_WaveBankGameplay = new WaveBank(m_AudioEngine, @"Content\Audio\Gameplay.xwb");
            m_SoundBankGameplay = new SoundBank(m_AudioEngine, @"Content\Audio\Gameplay.xsb");
            m_MenuSong = content.Load<Song>(@"Audio\Menu");
            m_GameplaySong = null;
            m_SelectedSong = null;
            m_bSongStarted = false;
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 0.6f;
            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }


        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            m_AudioEngine.Update();
            // Startup wait: cleared 4 seconds after start, and only once the Guide overlay is
            // closed.
            if(m_bWaitingForStart && !Guide.IsVisible)
            {
                if(gameTime.TotalGameTime.TotalSeconds > 4.0)
                {
                    m_bWaitingForStart = false;
                }
            }

            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // An inactive game window counts as focus elsewhere, so no screen receives input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens are processed from the top. Only the first active screen gets input, and
                // any active non-popup marks every screen below it as covered.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();

            // The selected song starts once. Changing m_SelectedSong later has no effect unless
            // m_bSongStarted is reset.
            if(!m_bSongStarted && m_SelectedSong != null)
            {
                MediaPlayer.Play(m_SelectedSong);
                m_bSongStarted = true;
            }
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Screens are drawn bottom to top in list order, so later-added screens draw over
            // earlier ones.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }


        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                // Before Initialize, content is loaded for all screens at once by LoadContent.
                screen.LoadContent();
            }

            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Removing from the pending update list stops a screen that was removed during this
            // frame's Update from being updated again.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture, 
                             new Rectangle(0, 0, viewport.Width, viewport.Height), 
                             new Color(0, 0, 0, (byte)alpha));

            spriteBatch.End();
        }

        /// <summary>
        /// Loads the level's song and queues it. An unlisted level type loads the bare "Audio\"
        /// asset name.
        /// </summary>
        public void SetGameplayMusic(ELevelType eLevel)
        {
            string sSongName = @"Audio\";

            switch(eLevel)
            {
                case ELevelType.LEVEL_CYPRUS:
                    sSongName += "Cyprus";
                    break;
                case ELevelType.LEVEL_DENALI:
                    sSongName += "Denali";
                    break;
                case ELevelType.LEVEL_FIJI:
                    sSongName += "Fiji";
                    break;
                case ELevelType.LEVEL_MATTERHORN:
                    sSongName += "Matterhorn";
                    break;
                default:
                    break;
            }

            m_GameplaySong = Game.Content.Load<Song>(sSongName);
            m_SelectedSong = m_GameplaySong;
        }
    }
}
