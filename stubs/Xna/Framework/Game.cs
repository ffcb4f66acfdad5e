// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): Game, with the frame loop of the text screen. Not part of the game.
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        readonly GameServiceContainer services = new GameServiceContainer();
        readonly GameComponentCollection components;
        TimeSpan totalGameTime;
        int frameNumber;
        volatile bool exitRequested;
        bool started;
        bool disposed;

        public Game()
        {
            components = new GameComponentCollection(this);
            Content = new ContentManager(services);
            TargetElapsedTime = TimeSpan.FromTicks(166667);
        }

        public event EventHandler<EventArgs> Exiting;

        public GameComponentCollection Components
        {
            get { return components; }
        }

        public GameServiceContainer Services
        {
            get { return services; }
        }

        public ContentManager Content { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                // With no IGraphicsDeviceService registered this gives null, unlike XNA's Game,
                // which throws InvalidOperationException; RunOneFrame then skips presenting.
                IGraphicsDeviceService service = (IGraphicsDeviceService)services.GetService(typeof(IGraphicsDeviceService));
                return service == null ? null : service.GraphicsDevice;
            }
        }

        // The text screen always has the focus.
        public bool IsActive
        {
            get { return true; }
        }

        public TimeSpan TargetElapsedTime { get; set; }

        internal bool IsInitialized { get; private set; }

        public void Exit()
        {
            if (exitRequested)
            {
                return;
            }
            exitRequested = true;
            if (Exiting != null)
            {
                Exiting(this, EventArgs.Empty);
            }
        }

        // Starts the console key reader, then runs frames paced to real time until Exit().
        public void Run()
        {
            Keyboard.StartConsoleReader();
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan next = TimeSpan.Zero;
            while (!exitRequested)
            {
                RunOneFrame();
                next += TargetElapsedTime;
                TimeSpan wait = next - clock.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                else if (wait < TimeSpan.FromSeconds(-0.5))
                {
                    next = clock.Elapsed;
                }
            }
        }

        // Initializes on the first call, then runs one frame: take the frame's key, Update, Draw, present.
        public void RunOneFrame()
        {
            if (!started)
            {
                started = true;
                Initialize();
            }
            Keyboard.NextFrame();
            frameNumber++;
            totalGameTime += TargetElapsedTime;
            GameTime gameTime = new GameTime(totalGameTime, TargetElapsedTime);
            Update(gameTime);
            Draw(gameTime);
            GraphicsDevice device = GraphicsDevice;
            if (device != null)
            {
                device.PresentFrame(frameNumber);
            }
        }

        protected virtual void Initialize()
        {
            IsInitialized = true;
            foreach (GameComponent component in components.ToArray())
            {
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in components.ToArray())
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in components.ToArray())
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible)
                {
                    drawable.Draw(gameTime);
                }
            }
        }

        // Unloads the content of the components and the game (as the device goes away in XNA), then
        // disposes the components.
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            GameComponent[] all = components.ToArray();
            if (IsInitialized)
            {
                foreach (GameComponent component in all)
                {
                    DrawableGameComponent drawable = component as DrawableGameComponent;
                    if (drawable != null)
                    {
                        drawable.CallUnloadContent();
                    }
                }
                UnloadContent();
            }
            foreach (GameComponent component in all)
            {
                component.Dispose();
            }
            Content.Dispose();
        }
    }
}
