using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;

namespace TalbeNor
{
    /// <summary>
    /// Game root. Every component is registered in the constructor, but until the splash component
    /// reports DisplayComplete, Update and Draw skip base, so the screen manager, gamer services
    /// and high scores neither update nor draw.
    /// </summary>
    public class LanvaVik : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager m_Graphics;
        SpriteBatch m_SpriteBatch;
        ScreenManager m_ScreenManager;
        SplashScreenGameComponent m_SplashComponent;
        private readonly LightingSystemManager lightingSystemManager;

        public LanvaVik()
        {
            m_Graphics = new GraphicsDeviceManager(this)
            {
                MinimumPixelShaderProfile = ShaderProfile.PS_3_0,
                MinimumVertexShaderProfile = ShaderProfile.VS_3_0,
                PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8,
            };

            // The back buffer is fixed at 1280x720 with multisampling and applied at once, before
            // any component or screen reads the viewport.
            m_Graphics.PreferredBackBufferWidth = 1280;
            m_Graphics.PreferredBackBufferHeight = 720;
            m_Graphics.PreferMultiSampling = true; 
            m_Graphics.ApplyChanges();

            Content.RootDirectory = "Content";

            //spoofing services here. Lighting will try and fetch this service from the base game instance later when the splash screen loads
            lightingSystemManager = new LightingSystemManager(Services);
            
            //create splash component.
            m_SplashComponent = new SplashScreenGameComponent(this, m_Graphics);
            m_SplashComponent.ShowDuringDevelopment = true;
            Components.Add(m_SplashComponent);
           
            m_ScreenManager = new ScreenManager(this, m_Graphics);
            Components.Add(m_ScreenManager);

            // The first screen queued is SplashScreen. It starts running only once base.Update is
            // reached, which happens after the logo splash is complete.
            m_ScreenManager.AddScreen(new SplashScreen(m_Graphics), null);

            GamerServicesComponent gamerServices = new GamerServicesComponent(this);
            Components.Add(gamerServices);


            // These four values and the name string are handed to HighscoreComponent as they
            // stand.
            NetworkSessionProperties NetProperties = new NetworkSessionProperties();
            NetProperties[0] = 272727;
            NetProperties[1] = 424242;
            NetProperties[2] = 545454;
            NetProperties[3] = 868686;

            HighscoreComponent highScore = new HighscoreComponent(this, NetProperties, "CaptureTheSpice");
            Components.Add(highScore);
        }

        protected override void Initialize()
        {   
            base.Initialize();
        }

        protected override void LoadContent()
        {
            m_SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
            lightingSystemManager.Unload();
        }

        protected override void Update(GameTime gameTime) //This is where game logic belongs
        {
            //first step: cycle logos on splash screen until complete.
            if (!SplashScreenGameComponent.DisplayComplete)
            {
                if (!Guide.IsVisible)
                {
                    //only updated splash screens continuously if guide isn't visible
                    //makes certain when the play returns from the marketplace that,
                    //the splash screens have truly died.
                    m_SplashComponent.Update(gameTime);
                }  
                //wait for return.
                return; 
            }
            // Reached only after the splash display is complete, so all other components start
            // their updates from this point.
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)  //This is where draw commands should go
        {
            //draw after splash screen is complete.
            if (!SplashScreenGameComponent.DisplayComplete)
            {
               
                // While the splash is showing, only it is drawn, and base.Draw is skipped for
                // every other component.
                m_SplashComponent.Draw(gameTime);
                return;
            }
            base.Draw(gameTime);
        }
    }
}
