// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): Texture, Texture2D and RenderTarget2D.
// Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture
    {
        // The asset name as passed to ContentManager.Load; null for a texture made in code.
        public string Name { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        internal Texture2D(int width, int height, Color[] pixels)
        {
            Width = width;
            Height = height;
            this.pixels = pixels ?? new Color[width * height];
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void GetData<T>(T[] data) where T : struct
        {
            GetData(data, 0, data.Length);
        }

        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            Color[] target = (object)data as Color[];
            if (target == null)
            {
                throw new InvalidOperationException("The stand-in Texture2D hands out its pixels as Color only.");
            }
            if (elementCount > pixels.Length)
            {
                throw new ArgumentException("elementCount is larger than the texture.");
            }
            Array.Copy(pixels, 0, target, startIndex, elementCount);
        }
    }

    public class RenderTarget2D : IDisposable
    {
        readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
        {
            // Nothing ever draws into this texture, so its pixels stay default Color values, while
            // in XNA GetTexture gives what was rendered to the target.
            texture = new Texture2D(width, height, null);
        }

        public Texture2D GetTexture()
        {
            return texture;
        }

        public void Dispose()
        {
        }
    }
}
