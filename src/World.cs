using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Rendering.Forward;
using SynapseGaming.LightingSystem.Shadows;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    /// <summary>
    /// Owns the SunBurn render manager, the scene model and every camera, light, avatar and scene
    /// object in the level. SetScene must succeed before Update or Draw, which use m_Scene and
    /// m_CurrentCamera without null checks.
    /// </summary>
    class World
    {
        readonly RenderManager renderManager;
	    readonly SceneState sceneState;
        readonly SceneEnvironment environment;

        public Game m_Game; // game engine back reference
        public ContentManager m_Content;
        public GraphicsDeviceManager m_Graphics;

        SceneObject m_Scene;           // scene object
        List<Camera> m_aCameras;       // list of cameras
        List<SceneObject> m_aDynamicSceneObjects; // list of other dynamic (moveable) scene objects
        List<SceneObject> m_aSceneObjects; // list of other static scene objects
        List<Light> m_aLights;         // list of lights
        List<Avatar> m_aAvatars;       // list of avatars
        List<Avatar> m_aPlayerAvatars;

        Camera m_CurrentCamera;        // current active camera in the scene

        bool m_bStereoEnabled;         // flag for stereo rendering
        bool m_bStereoActive;          // render in stereo flag

	    RenderTarget2D m_RenderTarget1; // eye 1
	    RenderTarget2D m_RenderTarget2; // eye 2
	    Effect m_EffectCombine; // textured quad effect
	    SpriteBatch m_SpriteBatch;

        public World(Game game, ContentManager content, GraphicsDeviceManager graphics, bool bEnableStereo)
        {
            m_Game = game;
            m_Content = content;
            m_Graphics = graphics;

	        renderManager = new RenderManager(m_Graphics);
	        sceneState = new SceneState();
	        environment = new SceneEnvironment();
	        environment.VisibleDistance = 1000.0f;
	        AmbientLight ambientLight = new AmbientLight();
	        ambientLight.DiffuseColor = new Vector3(0.4f, 0.4f, 0.4f);
	        renderManager.LightManager.SubmitLight(ambientLight, ObjectLifeSpan.Scene);
	        environment.FogEnabled = false;
	        // Shadows fade out between 300 and 500 units, well inside the 1000-unit visible
	        // distance.
	        environment.ShadowFadeStartDistance = 300.0f;
	        environment.ShadowFadeEndDistance = 500.0f;
	        renderManager.ShadowManager.PageSize = 2048;
	        renderManager.MultiPassEdgeCleanupEnabled = true;

            m_aCameras = new List<Camera>();
            m_aDynamicSceneObjects = new List<SceneObject>();
            m_aSceneObjects = new List<SceneObject>();
            m_aLights = new List<Light>();
            m_aAvatars = new List<Avatar>();
            m_aPlayerAvatars = new List<Avatar>();
            m_CurrentCamera = null;
            m_bStereoEnabled = bEnableStereo;

            m_RenderTarget1 = null;
            m_RenderTarget2 = null;
            m_EffectCombine = null;
	        // The SpriteBatch, like the render targets, needs the graphics device to exist
	        // already, so World must be built after the device is created.
	        m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

            if(m_bStereoEnabled)
            {
                GraphicsDevice device = graphics.GraphicsDevice;

                PresentationParameters presentationParams = device.PresentationParameters;
                int iVpWidth = presentationParams.BackBufferWidth;
	            int iVpHeight = presentationParams.BackBufferHeight;

                // Both eye targets match the back buffer's size and multisampling at construction.
                // They are not recreated if the back buffer changes later.
                m_RenderTarget1 = new RenderTarget2D(device, iVpWidth, iVpHeight, 1, SurfaceFormat.Color,presentationParams.MultiSampleType,presentationParams.MultiSampleQuality);
                m_RenderTarget2 = new RenderTarget2D(device, iVpWidth, iVpHeight, 1, SurfaceFormat.Color,presentationParams.MultiSampleType,presentationParams.MultiSampleQuality);
                // The combine effect exists only when stereo is enabled, and DrawQuad uses it
                // without a null check.
                m_EffectCombine = content.Load<Effect>("Stereo/Combine");
            }

            // Stereo starts off even when enabled. SetStereo(true) turns it on, and it takes
            // effect only if stereo was enabled at construction.
            m_bStereoActive = false;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		End
	    // Description:	Cleanup.
	    // Arguments:	None.
	    // Return:		None.
	    ////////////////////////////////////////////////////////////////
        public void End()
        {
            // Stereo resources exist only when stereo was enabled, hence the null checks. The
            // lists are emptied but the objects in them are not disposed.
            if (m_RenderTarget1 != null)
                m_RenderTarget1.Dispose();
            if (m_RenderTarget2 != null)
                m_RenderTarget2.Dispose();
            if (m_EffectCombine != null)
                m_EffectCombine.Dispose();
            m_SpriteBatch.Dispose();
            m_aCameras.Clear();
            m_aLights.Clear();
            m_aDynamicSceneObjects.Clear();
            m_aSceneObjects.Clear();
            m_aAvatars.Clear();
            m_aPlayerAvatars.Clear();
            renderManager.Unload();
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		Clear
	    // Description:	Clear rendermanager.
	    // Arguments:	None.
	    // Return:		None.
	    ////////////////////////////////////////////////////////////////
        public void Clear()
        {
            renderManager.Clear();
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		CacheFile
	    // Description:	File caching for streaming and async loading.
	    // Arguments:	sFile	file name.
	    // Return:		Model   pointer to model.
	    ////////////////////////////////////////////////////////////////
	    public Model CacheFile(string sFile)
	    {
		    Model loadModel;
		    // ContentManager caches by asset name, so repeated calls return the same Model
		    // instance.
		    loadModel = m_Content.Load<Model>(sFile);
		    return loadModel;
	    }

	    ////////////////////////////////////////////////////////////////
	    // Name:		SetScene
	    // Description:	Sets the current game scene object.
	    // Arguments:	sName	scene name.
        //              sFile   scene file name
	    // Return:		SceneObject		pointer to scene object
	    ////////////////////////////////////////////////////////////////
        public SceneObject SetScene(string sName, string sFile)
        {
	        bool bRes = true;

	        Model sceneModel = m_Content.Load<Model>(sFile);
	        bRes = (sceneModel != null);
	        SceneObject pScene = new SceneObject();
	        Matrix xMatrix = Matrix.Identity;

	        if(bRes == true)
	        {
		        bRes = pScene.Init(this, sName, sceneModel);
	        }

	        // The scene becomes current before the camera and light passes because both read
	        // m_Scene. A null return does not undo m_Scene or any cameras and lights already
	        // added.
	        if(bRes == true)
	        {
		        // set to the current scene
		        m_Scene = pScene;

		        // bind cameras
		        bRes = ProcessSceneCameras();

		        // bind lights
		        if(bRes == true)
		        {
			        bRes = ProcessSceneLights();
		        }
		        if(bRes == true)
		        {
			        // The scene is submitted once with Scene lifespan at the identity transform.
			        // The render manager keeps it across frames, so Draw never resubmits it.
			        renderManager.SubmitRenderableObject(sceneModel, xMatrix, ObjectVisibility.RenderedAndCastShadows, ObjectLifeSpan.Scene);
		        }
	        }

	        // clean up
	        if(bRes == false)
	        {
                pScene = null;
	        }

            return pScene;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		GetScene
	    // Description:	Gets the current scene object.
	    // Arguments:	None
	    // Return:		SceneObject
	    ////////////////////////////////////////////////////////////////
        public SceneObject GetScene()
        {
	        return m_Scene;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		ProcessSceneLights
	    // Description: Load scene lights.
	    // Arguments:	None.
	    // Return:		bool	return true if successfully.
	    ////////////////////////////////////////////////////////////////
        private bool ProcessSceneLights()
        {
	        bool bRes = (m_Scene != null);

	        if(bRes == true)
	        {
                List<ModelBone> listLights = m_Scene.GetDummiesStartedWith("l_");

		        foreach (ModelBone bone in listLights)
		        {
                    // find light tags and convert to usable lights
                    string sLightName = m_Scene.GetDummyShortName(bone.Name);

                    // ModelBone.Transform is relative to the parent bone, so this translation is a
                    // world position only when the dummy's parent carries no transform. Every
                    // light gets range 1000.
                    Light newLight = AddLight(sLightName, bone.Transform.Translation, 1000.0f);
                    if (newLight == null)
                    {
                        bRes = false;
                    }
		        }
	        }

	        return bRes;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		ProcessSceneCameras
	    // Description:	Load scene cameras.
	    // Arguments:	None.
	    // Return:		bool	return true if successfully.
	    ////////////////////////////////////////////////////////////////
        private bool ProcessSceneCameras()
        {
	        bool bRes = (m_Scene != null);

	        if(bRes == true)
	        {
                List<ModelBone> listCams = m_Scene.GetDummiesStartedWith("c_");

                // Cameras must be in pairs for target and position
                bRes = (listCams.Count % 2 == 0 && listCams.Count > 0);

		        if(bRes == true)
		        {
			        // i is never incremented and stays 0. The loop advances only because each
			        // bound camera's _pos and _tar bones are removed from listCams, and it stops
			        // at the first failure.
			        for(int i = 0; (bRes && i < listCams.Count); )
			        {
                        string sShortName;

                        // find camera tags and convert to usable cameras
                        string sLongName = m_Scene.GetDummyShortName(listCams[i].Name);
                        // The prefix is rebuilt from the short name so that every _pos and _tar
                        // dummy sharing this name is gathered in one pass.
                        sShortName = "c_" + sLongName;

                        List<ModelBone> listCamPos = m_Scene.GetDummiesStartedWith(sShortName + "_pos");
                        List<ModelBone> listCamTarget = m_Scene.GetDummiesStartedWith(sShortName + "_tar");

                        bRes = (listCamPos.Count == listCamTarget.Count);

                        if (bRes)
                        {
                            Camera newCamera = AddCamera(sLongName);

                            bRes = newCamera.Init(listCamPos[0], listCamTarget[0]);

                            listCams.Remove(listCamPos[0]);
                            listCams.Remove(listCamTarget[0]);
                            
                            if (bRes)
                            {
                                // Index j pairs the j-th position with the j-th target, so both
                                // lists must come back in matching order. Index 0 already went to
                                // Init; the rest become waypoints.
                                for (int j = 1; j < listCamPos.Count; j++)
                                {
                                    newCamera.AddWayPoint(listCamPos[j], listCamTarget[j]);

                                    listCams.Remove(listCamPos[j]);
                                    listCams.Remove(listCamTarget[j]);
                                }
                                // the camera named default becomes the current camera
                                if (sLongName == "default")
                                {
                                    m_CurrentCamera = newCamera;
                                }
                            }
                            else
                            {
                                //remove non-bound camera
                                m_aCameras.Remove(newCamera);
                            }
                        }
			        }
		        }
	        }
	        // if no default camera specified in scene then use the first one in the list
	        if(m_CurrentCamera == null && m_aCameras.Count > 0)
	        {
		        // This runs even after a failed bind. With no bound camera bRes is false, and
		        // SetScene returns null.
		        m_CurrentCamera = m_aCameras[0];
	        }

	        return bRes;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		AddSceneObject
	    // Description:	Adds a non moveable scene object.
	    // Arguments:	sName	scene object name
        //              sFile   file name.
	    // Return:		SceneObject		pointer to created scene object
	    ////////////////////////////////////////////////////////////////
	    public SceneObject AddSceneObject(string sName, string sFile, Vector3 vPos)
        {
		    bool bRes = true;

		    Model sceneModel = m_Content.Load<Model>(sFile);
		    bRes = (sceneModel != null);
		    SceneObject pScene = new SceneObject();
		    Matrix xMat=Matrix.Identity;

		    if(bRes == true)
		    {
			    bRes = pScene.Init(this, sName, sceneModel);
		    }

		    if(bRes == true)
		    {
			    // set to the current scene
			    pScene.m_v3fPosition = vPos;
			    m_aSceneObjects.Add(pScene);

			    xMat.Translation = vPos;
			    // Static objects are submitted once with Scene lifespan and a translation only.
			    // Changing m_v3fPosition afterwards does not move the rendered model.
			    renderManager.SubmitRenderableObject(sceneModel, xMat, ObjectVisibility.RenderedAndCastShadows, ObjectLifeSpan.Scene);			    
		    }

		    // clean up
		    if(bRes == false)
		    {
                pScene = null;
		    }

		    return pScene;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		AddDynamicSceneObject
	    // Description:	Adds a moveable dynamic scene object.
	    // Arguments:	sName	scene object name
        //              sFile   file name.
	    // Return:		SceneObject		pointer to created scene object
	    ////////////////////////////////////////////////////////////////
	    public SceneObject AddDynamicSceneObject(string sName, string sFile, Vector3 vPos)
        {
		    bool bRes = true;

		    Model sceneModel = m_Content.Load<Model>(sFile);
		    bRes = (sceneModel != null);
		    SceneObject pScene = new SceneObject();

		    if(bRes == true)
		    {
			    bRes = pScene.Init(this, sName, sceneModel);

                if (bRes == true)
                {
			        // set to the current scene
			        pScene.m_v3fPosition = vPos;
			        // Nothing is submitted to the renderer here. Draw resubmits every dynamic
			        // object each frame from its current position and rotation.
			        m_aDynamicSceneObjects.Add(pScene);
                }
		    }

		    // clean up
		    if(bRes == false)
		    {
                pScene = null;
		    }

		    return pScene;
	    }

	    ////////////////////////////////////////////////////////////////
	    // Name:		AddDynamicSceneObject
	    // Description:	Adds a moveable dynamic scene object.
	    // Arguments:	so	scene object.
	    // Return:		bool	return true if successfully.
	    ////////////////////////////////////////////////////////////////
        public bool AddDynamicSceneObject(SceneObject so)
        {
		    // Any object is accepted, including duplicates, and the result is always true. A
		    // duplicate is updated and drawn once per entry.
		    bool bRes = true;

		    // set to the current scene
		    m_aDynamicSceneObjects.Add(so);

		    return bRes;
	    }

	    ////////////////////////////////////////////////////////////////
	    // Name:		DeleteDynamicSceneObject
	    // Description:	Deletes a moveable dynamic scene object.
	    // Arguments:	so	scene object.
	    // Return:		bool	return true if successfully.
	    ////////////////////////////////////////////////////////////////
        public bool DeleteDynamicSceneObject(SceneObject so)
        {
		    // Removes the first matching entry and returns false when the object is not in the
		    // list.
		    bool bRes = m_aDynamicSceneObjects.Remove(so);

		    return bRes;
	    }

	    public Light AddLight(string sName, Vector3 v3fPos, float fRange)
	    {	
		    Light light = new Light();

		    light.Init(this, sName, v3fPos, fRange);		
		    m_aLights.Add(light);

		    return light;
	    }

	    public int GetNumLights()
	    {
		    return m_aLights.Count;
	    }

	    public Light GetLight(int iLight)
	    {
		    Light light = null;

		    // An index at or past the count yields null.
		    if(iLight < m_aLights.Count)
		    {
			    light = m_aLights[iLight];
		    }

		    return light;
	    }

	    public Avatar AddPlayerAvatar(AvatarDescription avatarDescription)
	    {	
		    Avatar avatar = new Avatar();

		    avatar.Init(this, avatarDescription);		
		    m_aPlayerAvatars.Add(avatar);
		    return avatar;
	    }

	    public Avatar AddAvatar(AvatarDescription avatarDescription)
	    {	
		    Avatar avatar = new Avatar();

		    avatar.Init(this, avatarDescription);		
		    m_aAvatars.Add(avatar);
		    return avatar;
	    }

	    public List<Avatar> GetAvatarList()
	    {
		    // This returns the live list, not a copy, and it excludes player avatars.
		    return m_aAvatars;
	    }

	    public Camera AddCamera(string sName)
	    {
		    Camera camera = new Camera(this,sName);

		    m_aCameras.Add(camera);

		    return camera;
	    }

	    public void SetActiveCamera(Camera camera)
	    {
		    // Null is accepted here, but Update and DrawScene will then fail when they use the
		    // camera.
		    m_CurrentCamera = camera;
	    }

	    ////////////////////////////////////////////////////////////////
	    // Name:		GetActiveCamera
	    // Description:	Gets the active camera in level
	    // Arguments:	None
	    // Return:		Camera		pointer to camera
	    ////////////////////////////////////////////////////////////////
	    public Camera GetActiveCamera()
        {
		    return m_CurrentCamera;
	    }

	    ////////////////////////////////////////////////////////////////
	    // Name:		GetCameraByName
	    // Description:	Gets a camera by name.
	    // Arguments:	name	igo name.
	    // Return:		Camera	pointer to the camera.
	    ////////////////////////////////////////////////////////////////
        public Camera GetCameraByName(string sName)
        {
		    Camera pCamera = null;

		    // The first camera with a matching name wins, and null is returned when none matches.
		    for(int i = 0; ((pCamera == null) && i < m_aCameras.Count); i++)
		    {
			    if(m_aCameras[i].m_sName == sName)
			    {
				    pCamera = m_aCameras[i];
			    }
		    }

		    return pCamera;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		GetSceneObject
	    // Description:	Gets a scene object by name.
	    // Arguments:	sName	igo name.
	    // Return:		SceneObject	pointer to the scene object.
	    ////////////////////////////////////////////////////////////////
        public SceneObject GetSceneObject(string sName)
        {
		    SceneObject pSceneObject = null;
            bool bFound = false;

            // Only static objects are searched; dynamic ones are found with GetDynamicSceneObject.
            // The first match wins.
            for (int i = 0, size = m_aSceneObjects.Count; ((bFound == false) && i < size); ++i)
            {
                if (m_aSceneObjects[i].m_sName == sName)
                {
                    pSceneObject = m_aSceneObjects[i];
                    bFound = true;
                }
            }

		    return pSceneObject;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		GetDynamicSceneObject
	    // Description:	Gets a dynamic scene object by name.
	    // Arguments:	sName	igo name.
	    // Return:		SceneObject	pointer to the dynamic scene object.
	    ////////////////////////////////////////////////////////////////
	    public SceneObject GetDynamicSceneObject(string sName)
        {
		    SceneObject pSceneObject = null;
            bool bFound = false;

            for (int i = 0, size = m_aDynamicSceneObjects.Count; ((bFound == false) && i < size); ++i)
            {
                if (m_aDynamicSceneObjects[i].m_sName == sName)
                {
                    pSceneObject = m_aDynamicSceneObjects[i];
                    bFound = true;
                }
            }

		    return pSceneObject;
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		Update
	    // Description:	Update world. (AI stuff and other logic)
	    // Arguments:	elapsedSec	elapsed time in seconds.
	    // Return:		None.
	    ////////////////////////////////////////////////////////////////
        public void Update(float fElapsedSec)
        {
            // Only the active camera is updated; other cameras stay where they are until selected.
            // Player avatars update before other avatars.
            m_Scene.Update(fElapsedSec);

            foreach (Light light in m_aLights)
            {
                light.Update(fElapsedSec);
            }
            m_CurrentCamera.Update(fElapsedSec);

            foreach (Avatar avatar in m_aPlayerAvatars)
            {
                avatar.Update(fElapsedSec);
            }
            foreach (Avatar avatar in m_aAvatars)
            {
                avatar.Update(fElapsedSec);
            }

		    foreach(SceneObject so in m_aDynamicSceneObjects)
		    {
			    so.Update(fElapsedSec);
		    }
	    }

        public void SetStereo(bool bStereo)
        {
            m_bStereoActive = bStereo;
        }
	    public bool IsStereoActive()
	    {
		    // Stereo renders only when it was enabled at construction and is currently switched
		    // on.
		    return m_bStereoEnabled && m_bStereoActive;
	    }
	    public bool IsStereoEnabled()
	    {
		    return m_bStereoEnabled;
	    }
        ////////////////////////////////////////////////////////////////
        // Name:		Draw
        // Description: Draw the game world
        // Arguments:   gameTime.
        // Return:		None
        ////////////////////////////////////////////////////////////////
        public void Draw(GameTime gameTime)
        {
            foreach (Light light in m_aLights)
            {
                // Lights are submitted every frame with CurrentFrame lifespan, so position or
                // colour changes made in Light.Update show up on the next frame.
                renderManager.LightManager.SubmitPointLight(light.GetColor().ToVector3(), light.m_v3fPosition, 1.0f, light.m_fRange, true, 1.0f, ShadowType.Hard, 1.0f, 1.0f, 0.5f,null,ObjectLifeSpan.CurrentFrame);
            }

            Matrix mat = Matrix.Identity;
            // move the scene into position
            foreach (SceneObject dso in m_aDynamicSceneObjects)
            {
                ObjectVisibility visibility;
                // Hidden objects are still submitted, with visibility None, rather than skipped.
                if (dso.IsVisible())
                    visibility = ObjectVisibility.RenderedAndCastShadows;
                else
                    visibility = ObjectVisibility.None;

                // Angles are in degrees. XNA uses row vectors, so the model is turned about Z,
                // then X, then Y, then moved. A Y of 90 becomes a quarter turn of about 1.571
                // radians.
                mat = Matrix.CreateRotationZ(MathHelper.ToRadians(dso.m_v3fRotation.Z)) *
                      Matrix.CreateRotationX(MathHelper.ToRadians(dso.m_v3fRotation.X)) *
                      Matrix.CreateRotationY(MathHelper.ToRadians(dso.m_v3fRotation.Y)) *
                      Matrix.CreateTranslation(dso.m_v3fPosition);
                renderManager.SubmitRenderableObject(dso.GetModel(), mat, visibility, ObjectLifeSpan.CurrentFrame);
            }

            // if stereo is on then draw the scene twice
            if (m_bStereoEnabled && m_bStereoActive)
            {
	            GraphicsDevice device = m_Graphics.GraphicsDevice;

		        // Render the left eye view to off-screen render target
                device.SetRenderTarget(0, m_RenderTarget1);
                device.Clear(Color.Black);

		        m_CurrentCamera.SetStereoPass(ECameraStereoPass.STEREO_PASS_LEFT);
                DrawScene(gameTime);

                // Render the right eye view to off-screen render target
                device.SetRenderTarget(0, m_RenderTarget2);
		        device.Clear(Color.Black);

                m_CurrentCamera.SetStereoPass(ECameraStereoPass.STEREO_PASS_RIGHT);
                DrawScene(gameTime);

                // reset camera data
                m_CurrentCamera.SetStereoPass(ECameraStereoPass.STEREO_PASS_NONE);
                // The back buffer is restored before the combined quad is drawn, because the eye
                // targets are now read as textures.
                device.SetRenderTarget(0, null);

	            // assign left eye texture for texture combining
	            device.Textures[1] = m_RenderTarget1.GetTexture();

	            // draw textured quad to screen using custom combining shader (write right eye as primary texture)
	            DrawQuad(m_RenderTarget2.GetTexture(), m_EffectCombine);
            }
            else
            {
		        DrawScene(gameTime);
            }
        }

	    ////////////////////////////////////////////////////////////////
	    // Name:		DrawQuad
	    // Description:	Display quad on scene.
	    // Arguments:	Texture2D pointer
	    //              Effect pointer, effect to call before rendering.
	    // Return:		None
	    ////////////////////////////////////////////////////////////////
	    private void DrawQuad(Texture2D texture, Effect effect)
	    {
		    effect.Begin();
			m_SpriteBatch.Begin(SpriteBlendMode.None,SpriteSortMode.Immediate,SaveStateMode.SaveState);

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
		    {
				pass.Begin();
                // The quad is drawn at the origin at full texture size. The eye targets match the
                // back buffer, so it covers the screen, and blend mode None replaces what is
                // already there.
                m_SpriteBatch.Draw(texture,new Vector2(0, 0), Color.White);
                pass.End();
		    }

			m_SpriteBatch.End();
		    effect.End();
	    }

	    ////////////////////////////////////////////////////////////////
	    // Name:		DrawScene
	    // Description:	Draws the game scene.
	    // Arguments:	gameTime	elapsed game time.
	    // Return:		None.
	    ////////////////////////////////////////////////////////////////
        public void DrawScene(GameTime gameTime)
        {         
            // The active camera must be non-null. In stereo, the pass set on it just before this
            // call decides which eye is drawn.
            sceneState.BeginFrameRendering(m_CurrentCamera.GetViewMatrix(),
                                    m_CurrentCamera.m_ProjMatrix,
                                    gameTime, environment);

	        renderManager.BeginFrameRendering(sceneState);
		    renderManager.Render();	    

		    // render non sunburst objects
            foreach (Avatar avatar in m_aPlayerAvatars)
            {
                // Avatars are drawn directly rather than submitted, so the render manager neither
                // lights nor shadows them.
                if (avatar.IsVisible())
                {
                    avatar.Draw();
                }
            }
            foreach (Avatar avatar in m_aAvatars)
            {
                if (avatar.IsVisible())
                {
                    avatar.Draw();
                }
            }

		    renderManager.EndFrameRendering();
		    sceneState.EndFrameRendering();
        }
    }
}
