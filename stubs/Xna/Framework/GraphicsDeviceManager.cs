// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): GraphicsDeviceManager. Not part of the game.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager : IGraphicsDeviceService
    {
        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 1280;
            PreferredBackBufferHeight = 720;
            // The device exists as soon as the manager is built, whereas XNA creates it when the
            // game starts running and GraphicsDevice is null until then.
            GraphicsDevice = new GraphicsDevice();
            ApplyChanges();
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }

        public DepthFormat PreferredDepthStencilFormat { get; set; }

        public bool PreferMultiSampling { get; set; }

        public ShaderProfile MinimumPixelShaderProfile { get; set; }

        public ShaderProfile MinimumVertexShaderProfile { get; set; }

        public void ApplyChanges()
        {
            GraphicsDevice.SetBackBuffer(PreferredBackBufferWidth, PreferredBackBufferHeight,
                PreferMultiSampling ? MultiSampleType.FourSamples : MultiSampleType.None);
        }
    }
}
