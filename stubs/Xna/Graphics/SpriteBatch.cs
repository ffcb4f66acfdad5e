// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): SpriteBatch. It records what is drawn into its
// GraphicsDevice for the frame line. Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch
    {
        readonly GraphicsDevice device;
        bool begun;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            device = graphicsDevice;
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        /// <summary>
        /// Blend, sort and state modes are ignored, so items are recorded in call order even for
        /// BackToFront or Texture, which XNA reorders at End.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (begun)
            {
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            }
            begun = true;
        }

        public void End()
        {
            if (!begun)
            {
                throw new InvalidOperationException("Begin must be called before End can be called.");
            }
            begun = false;
        }

        /// <summary>
        /// Position, rectangle, rotation, origin, scale, effects and depth are dropped in every
        /// Draw overload; only the texture's name and the tint reach the frame line.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            RecordTexture(texture, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            RecordTexture(texture, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            RecordTexture(texture, color);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            RecordText(spriteFont, text, color);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            RecordText(spriteFont, text, color);
        }

        public void Dispose()
        {
        }

        void RecordTexture(Texture2D texture, Color color)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            CheckBegun();
            device.Record(false, texture.Name, color);
        }

        void RecordText(SpriteFont spriteFont, string text, Color color)
        {
            if (spriteFont == null)
            {
                throw new ArgumentNullException("spriteFont");
            }
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            CheckBegun();
            device.Record(true, text, color);
        }

        void CheckBegun()
        {
            if (!begun)
            {
                throw new InvalidOperationException("Begin must be called successfully before a Draw can be called.");
            }
        }
    }
}
