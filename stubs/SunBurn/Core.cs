// Stand-in for SunBurn (SynapseGaming.LightingSystem.Core): manager, scene state, environment, splash. Not part of the game.
using System;
using Microsoft.Xna.Framework;

namespace SynapseGaming.LightingSystem.Core
{
    public enum ObjectVisibility
    {
        None,
        Rendered,
        CastShadows,
        RenderedAndCastShadows
    }

    public enum ObjectLifeSpan
    {
        CurrentFrame,
        Scene
    }

    public class LightingSystemManager
    {
        public LightingSystemManager(IServiceProvider services)
        {
        }

        public void Unload()
        {
        }
    }

    public class SceneEnvironment
    {
        public float VisibleDistance;
        public bool FogEnabled;
        public float ShadowFadeStartDistance;
        public float ShadowFadeEndDistance;
    }

    public class SceneState
    {
        public void BeginFrameRendering(Matrix view, Matrix projection, GameTime gameTime, SceneEnvironment environment)
        {
        }

        public void EndFrameRendering()
        {
        }
    }

    public class SplashScreenGameComponent : DrawableGameComponent
    {
        static readonly TimeSpan DisplayTime = TimeSpan.FromSeconds(2);

        TimeSpan m_TimeShown;

        public static bool DisplayComplete;

        public bool ShowDuringDevelopment;

        public SplashScreenGameComponent(Game game, GraphicsDeviceManager graphics)
            : base(game)
        {
            // A new splash (a new game) shows its logo again.
            DisplayComplete = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (!ShowDuringDevelopment)
            {
                DisplayComplete = true;
                return;
            }
            m_TimeShown += gameTime.ElapsedGameTime;
            if (m_TimeShown >= DisplayTime)
            {
                DisplayComplete = true;
            }
        }

        /// <summary>
        /// Draws nothing, unlike SunBurn's splash screen component, which shows its logo; only the
        /// time counted in Update decides when DisplayComplete is set.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }
    }
}
