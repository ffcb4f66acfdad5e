// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): GameComponent and DrawableGameComponent. Not part of the game.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GameComponent : IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
            Enabled = true;
        }

        public Game Game { get; private set; }

        public bool Enabled { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing here; XNA's version removes the component from Game.Components and raises
        /// the Disposed event.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game)
            : base(game)
        {
            Visible = true;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public bool Visible { get; set; }

        // XNA 3.1: a drawable component loads its content when it is initialized.
        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        internal void CallUnloadContent()
        {
            UnloadContent();
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
