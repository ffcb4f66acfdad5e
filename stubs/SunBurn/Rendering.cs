// Stand-in for SunBurn (SynapseGaming.LightingSystem.Rendering, .Lights, .Shadows): render, light and shadow managers. Not part of the game.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Shadows;

namespace SynapseGaming.LightingSystem.Rendering.Forward
{
    public class RenderManager
    {
        class RenderableObject
        {
            public Model Model;
            public Matrix World;
            public ObjectVisibility Visibility;
        }

        readonly List<RenderableObject> m_SceneObjects = new List<RenderableObject>();
        readonly List<RenderableObject> m_FrameObjects = new List<RenderableObject>();

        public LightManager LightManager = new LightManager();
        public ShadowManager ShadowManager = new ShadowManager();
        public bool MultiPassEdgeCleanupEnabled;

        public RenderManager(GraphicsDeviceManager graphics)
        {
        }

        public void SubmitRenderableObject(Model model, Matrix world, ObjectVisibility visibility, ObjectLifeSpan lifeSpan)
        {
            RenderableObject renderable = new RenderableObject();
            renderable.Model = model;
            renderable.World = world;
            renderable.Visibility = visibility;
            if (lifeSpan == ObjectLifeSpan.Scene)
                m_SceneObjects.Add(renderable);
            else
                m_FrameObjects.Add(renderable);
        }

        public void BeginFrameRendering(SceneState sceneState)
        {
        }

        // Nothing is drawn.
        public void Render()
        {
        }

        public void EndFrameRendering()
        {
            m_FrameObjects.Clear();
            LightManager.EndFrame();
        }

        public void Clear()
        {
            m_SceneObjects.Clear();
            m_FrameObjects.Clear();
            LightManager.Clear();
        }

        public void Unload()
        {
            Clear();
        }
    }
}

namespace SynapseGaming.LightingSystem.Lights
{
    public interface ILight
    {
    }

    public class AmbientLight : ILight
    {
        public Vector3 DiffuseColor;
    }

    public class PointLight : ILight
    {
        public Vector3 DiffuseColor;
        public Vector3 Position;
        public float Intensity;
        public float Radius;
        public bool ShadowsEnabled;
        public float FalloffStrength;
        public ShadowType ShadowType;
        public float ShadowQuality;
        public float ShadowPrimaryBias;
        public float ShadowSecondaryBias;
        public object ShadowSource;
    }

    public class LightManager
    {
        readonly List<ILight> m_SceneLights = new List<ILight>();
        readonly List<ILight> m_FrameLights = new List<ILight>();

        public void SubmitLight(ILight light, ObjectLifeSpan lifeSpan)
        {
            if (lifeSpan == ObjectLifeSpan.Scene)
                m_SceneLights.Add(light);
            else
                m_FrameLights.Add(light);
        }

        public void SubmitPointLight(Vector3 diffuseColor, Vector3 position, float intensity, float radius, bool shadowsEnabled,
            float falloffStrength, ShadowType shadowType, float shadowQuality, float shadowPrimaryBias, float shadowSecondaryBias,
            object shadowSource, ObjectLifeSpan lifeSpan)
        {
            PointLight light = new PointLight();
            light.DiffuseColor = diffuseColor;
            light.Position = position;
            light.Intensity = intensity;
            light.Radius = radius;
            light.ShadowsEnabled = shadowsEnabled;
            light.FalloffStrength = falloffStrength;
            light.ShadowType = shadowType;
            light.ShadowQuality = shadowQuality;
            light.ShadowPrimaryBias = shadowPrimaryBias;
            light.ShadowSecondaryBias = shadowSecondaryBias;
            light.ShadowSource = shadowSource;
            SubmitLight(light, lifeSpan);
        }

        internal void EndFrame()
        {
            m_FrameLights.Clear();
        }

        internal void Clear()
        {
            m_SceneLights.Clear();
            m_FrameLights.Clear();
        }
    }
}

namespace SynapseGaming.LightingSystem.Shadows
{
    public enum ShadowType
    {
        None,
        Hard,
        Soft
    }

    public class ShadowManager
    {
        public int PageSize;
    }
}
