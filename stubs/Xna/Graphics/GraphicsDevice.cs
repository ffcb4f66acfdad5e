// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): GraphicsDevice, Viewport, PresentationParameters,
// the device's texture slots and IGraphicsDeviceService. The device keeps the frame's sprite items and prints the
// frame line when the game presents. Not part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public struct Viewport
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public float AspectRatio
        {
            get { return Height == 0 ? 0 : (float)Width / Height; }
        }

        // The text screen has no overscan: the title-safe area is the whole viewport.
        public Rectangle TitleSafeArea
        {
            get { return new Rectangle(0, 0, Width, Height); }
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }

        public int BackBufferHeight { get; set; }

        public MultiSampleType MultiSampleType { get; set; }

        public int MultiSampleQuality { get; set; }
    }

    public class TextureCollection
    {
        readonly Texture[] slots = new Texture[16];

        public Texture this[int index]
        {
            get { return slots[index]; }
            set { slots[index] = value; }
        }
    }

    public class GraphicsDevice
    {
        class Item
        {
            public bool IsText;
            public string Label;
            public Color Tint;
        }

        readonly List<Item> items = new List<Item>();
        List<string> lastPrinted = new List<string>();
        readonly TextureCollection textures = new TextureCollection();

        internal GraphicsDevice()
        {
            PresentationParameters = new PresentationParameters();
        }

        public Viewport Viewport { get; set; }

        public PresentationParameters PresentationParameters { get; private set; }

        public TextureCollection Textures
        {
            get { return textures; }
        }

        internal void SetBackBuffer(int width, int height, MultiSampleType multiSampleType)
        {
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
            PresentationParameters.MultiSampleType = multiSampleType;
            PresentationParameters.MultiSampleQuality = 0;
            Viewport viewport = new Viewport();
            viewport.Width = width;
            viewport.Height = height;
            Viewport = viewport;
        }

        /// <summary>
        /// Clear does nothing here, while XNA fills the render target with the colour; the frame
        /// line shows only sprite draws.
        /// </summary>
        public void Clear(Color color)
        {
        }

        /// <summary>
        /// The target is ignored here, so sprite draws made while a render target is set still go
        /// into the frame line, and the target's texture keeps its blank pixels.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
        }

        // A run of draws of the same string or texture is one item; the last draw's tint counts.
        internal void Record(bool isText, string label, Color tint)
        {
            Item last = items.Count > 0 ? items[items.Count - 1] : null;
            if (last != null && last.IsText == isText && last.Label == label)
            {
                last.Tint = tint;
                return;
            }
            Item item = new Item();
            item.IsText = isText;
            item.Label = label;
            item.Tint = tint;
            items.Add(item);
        }

        // Prints `frame N: item | item` when this frame's items differ from the last printed ones.
        internal void PresentFrame(int frameNumber)
        {
            List<string> current = new List<string>();
            foreach (Item item in items)
            {
                string text = item.IsText
                    ? item.Label.Replace("\r", "").Replace("\n", "\\n")
                    : "[" + (item.Label ?? "texture") + "]";
                if (item.Tint.R != 255 || item.Tint.G != 255 || item.Tint.B != 255)
                {
                    text += string.Format(" #{0:X2}{1:X2}{2:X2}", item.Tint.R, item.Tint.G, item.Tint.B);
                }
                current.Add(text);
            }
            items.Clear();
            if (current.SequenceEqual(lastPrinted))
            {
                return;
            }
            lastPrinted = current;
            StringBuilder line = new StringBuilder("frame " + frameNumber + ":");
            for (int i = 0; i < current.Count; i++)
            {
                line.Append(i == 0 ? " " : " | ");
                line.Append(current[i]);
            }
            Console.WriteLine(line.ToString());
        }
    }
}
