/*
 * Animates and draws a player avatar, picking each clip by its enum value. AvatarAnim hides
 * whether a clip is a built-in preset or a custom keyframe player, so that each query and update
 * goes to the right one. Avatar.Init builds one list of clips whose order must match
 * EAnimationType, and every lookup indexes that list with the enum cast to int. Per frame, Update
 * moves the blended animation forward and falls back to a random idle once it reports it has
 * finished. Draw builds the world, view, projection and light settings from the entity's
 * transform, the active camera and light 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using CustomAvatarAnimation;

namespace TalbeNor
{
    /// <summary>
    /// Clip indexes in Avatar's animation list, in the order Avatar.Init adds them.
    /// </summary>
    public enum EAnimationType
    {
        /// <summary>
        /// Idle1 to Idle7 are 0 to 6, the same values the Init loop casts to presets, so these must
        /// stay first and in order.
        /// </summary>
        Idle1,
        Idle2,
        Idle3,
        Idle4,
        Idle5,
        Idle6,
        Idle7,
        Stand_handsup,
        Walk,
        Walk_handsup,
        Run,
        Run_handsup,
        Launch,
        Fall,
        Celebration,
        Clap,
        Laugh
    }

    /// <summary>
    /// Each instance holds either a built-in preset or a custom player. IsStandard picks the
    /// branch, and the custom branch is taken whenever the preset is null.
    /// </summary>
    public class AvatarAnim
    {
        string                                                  m_sName;
        AvatarAnimation                                         m_StandardAnim;
        CustomAvatarAnimationPlayer                             m_CustomAnim;
        /// <summary>
        /// Custom clips have no expression of their own, so a new default expression is returned
        /// for them.
        /// </summary>
        AvatarExpression                                        m_CustomExpression;
        float                                                   m_fBlendTime;
        bool                                                    m_bLoop;

        public AvatarAnim()
        {
            // Clears name and both animations, so IsStandard is false until an Init call.
            End();
        }

        public bool Init(string sName, AvatarAnimation standardAnim, float fBlendTime, bool bLoop)
        {
            bool result = true;

            End();

            m_sName = sName;
            m_StandardAnim = standardAnim;
            m_fBlendTime = fBlendTime;
            m_bLoop = bLoop;

            return result;
        }

        public bool Init(string sName, CustomAvatarAnimationPlayer customAnim, float fBlendTime, bool bLoop)
        {
            bool result = true;

            End();

            m_sName = sName;
            m_CustomAnim = customAnim;
            // Gives the custom clip a default AvatarExpression for GetExpression to return.
            m_CustomExpression = new AvatarExpression();
            m_fBlendTime = fBlendTime;
            m_bLoop = bLoop;

            return result;
        }
        
        /// <summary>
        /// Resets the name and both animation slots; the blend time, loop flag and custom
        /// expression are left as they are.
        /// </summary>
        public void End()
        {
            m_sName = "";
            m_StandardAnim = null;
            m_CustomAnim = null;
        }

        public string GetName()
        {
            return m_sName;
        }

        public AvatarAnimation GetStandardAnim()
        {
            return m_StandardAnim;
        }

        public CustomAvatarAnimationPlayer GetCustomAnim()
        {
            return m_CustomAnim;
        }

        public bool IsStandard()
        {
            return (m_StandardAnim != null);
        }

        public float GetBlendTime()
        {
            return m_fBlendTime;
        }

        public bool HasLoop()
        {
            return m_bLoop;
        }

        /// <summary>
        /// A looping clip never counts as finished; a one-shot clip finishes once its position
        /// reaches its length.
        /// </summary>
        public bool HasFinished()
        {
            bool result = false;

            if (m_bLoop)
            {
                result = false;
            }
            else if (IsStandard())
            {
                result = m_StandardAnim.CurrentPosition >= m_StandardAnim.Length;
            }
            else
            {
                result = m_CustomAnim.CurrentPosition >= m_CustomAnim.Length;
            }

            return result;
        }

        public float GetCurrentPosition()
        {
            float result = 0.0f;

            if (IsStandard())
            {
                TimeSpan ts = m_StandardAnim.CurrentPosition;

                result = (float)ts.TotalSeconds;
            }
            else
            {
                result = (float)m_CustomAnim.CurrentPosition.TotalSeconds;
            }

            return result;
        }
        
        public float GetLength()
        {
            float result = 0.0f;

            if (IsStandard())
            {
                TimeSpan ts = m_StandardAnim.Length;
                
                result = (float)ts.TotalSeconds;
            }
            else
            {
                result = (float)m_CustomAnim.Length.TotalSeconds;
            }

            return result;
        }

        /// <summary>
        /// The clip's own loop flag decides the wrapping; the loop argument is not read.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            if (IsStandard())
            {
                m_StandardAnim.Update(elapsedAnimationTime, m_bLoop);
            }
            else
            {
                m_CustomAnim.Update(elapsedAnimationTime, m_bLoop);
            }
        }

        /// <summary>
        /// Returns the current pose's bone matrices from whichever backend this clip uses.
        /// </summary>
        public IList<Matrix> GetBoneTransforms()
        {
            IList<Matrix> result;

            if (IsStandard())
            {
                result = m_StandardAnim.BoneTransforms;
            }
            else
            {
                result = m_CustomAnim.BoneTransforms;
            }

            return result;
        }

        public AvatarExpression GetExpression()
        {
            AvatarExpression result;

            if (IsStandard())
            {
                result = m_StandardAnim.Expression;
            }
            else
            {
                result = m_CustomExpression;
            }

            return result;
        }

        public void SetCurrentPosition(TimeSpan ts)
        {
            if (IsStandard())
            {
                m_StandardAnim.CurrentPosition = ts;
            }
            else
            {
                m_CustomAnim.CurrentPosition = ts;
            }
        }
    }

    /// <summary>
    /// An Entity that owns the avatar's renderer, clip list and blended player, and uses the base
    /// class's position, rotation, scale and world.
    /// </summary>
    class Avatar : Entity
    {
        #region Fields

        AvatarDescription               m_AvatarDescription;

        AvatarRenderer                  m_AvatarRenderer;
        AvatarBlendedAnimation          m_BlendedAnimation;

        /// <summary>
        /// Indexed by (int)EAnimationType, so the add order in Init must match the enum.
        /// </summary>
        List<AvatarAnim>                m_aAnimations;
        /// <summary>
        /// Tracks the clip last passed to Play, so SetAnimation can skip a request for the clip
        /// already playing.
        /// </summary>
        EAnimationType                  m_eCurrentAnim;

        Random                          m_Random;
        #endregion

        #region Constructors

        public Avatar()
        {
            m_AvatarDescription = null;

            m_AvatarRenderer = null;
            m_BlendedAnimation = null;
            m_eCurrentAnim = EAnimationType.Idle1;
        }
        #endregion

        #region Initialization

        public virtual bool Init(World world, AvatarDescription avatarDescription)
        {
            // The list and blended player are only built if the base Init succeeds; otherwise the
            // method returns false and both stay null.
            bool bSuccess = base.Init(world, "Jugador");

            if (bSuccess)
            {
                SetAvatarDescription(avatarDescription);

                m_aAnimations = new List<AvatarAnim>();

                AvatarAnim anim;

                for (int i = 0; i < 7; i++)
                {
                    anim = new AvatarAnim();
   
                    // Names come out as Idle1 to Idle7, and each index i is cast straight to a
                    // preset value.
                    anim.Init("Idle" + (i + 1).ToString(), new AvatarAnimation((AvatarAnimationPreset)i), 0.1f, true);

                    m_aAnimations.Add(anim);
                }

                CustomAvatarAnimationData clipdata;

                clipdata = m_World.m_Content.Load<CustomAvatarAnimationData>("Models\\Avatars\\CustomAnims\\Stand_hands_up");
                anim = new AvatarAnim();
                anim.Init("Stand_handsup", new CustomAvatarAnimationPlayer(clipdata.Name, clipdata.Length, clipdata.Keyframes), 0.1f, true);
                m_aAnimations.Add(anim);

                clipdata = m_World.m_Content.Load<CustomAvatarAnimationData>("Models\\Avatars\\CustomAnims\\Walk");
                anim = new AvatarAnim();
                anim.Init("Walk", new CustomAvatarAnimationPlayer(clipdata.Name, clipdata.Length, clipdata.Keyframes), 0.1f, true);
                m_aAnimations.Add(anim);

                clipdata = m_World.m_Content.Load<CustomAvatarAnimationData>("Models\\Avatars\\CustomAnims\\Walk_hands_up");
                anim = new AvatarAnim();
                anim.Init("Walk_handsup", new CustomAvatarAnimationPlayer(clipdata.Name, clipdata.Length, clipdata.Keyframes), 0.1f, true);
                m_aAnimations.Add(anim);

                clipdata = m_World.m_Content.Load<CustomAvatarAnimationData>("Models\\Avatars\\CustomAnims\\Run");
                anim = new AvatarAnim();
                anim.Init("Run", new CustomAvatarAnimationPlayer(clipdata.Name, clipdata.Length, clipdata.Keyframes), 0.1f, true);
                m_aAnimations.Add(anim);

                clipdata = m_World.m_Content.Load<CustomAvatarAnimationData>("Models\\Avatars\\CustomAnims\\Run_hands_up");
                anim = new AvatarAnim();
                anim.Init("Run_handsup", new CustomAvatarAnimationPlayer(clipdata.Name, clipdata.Length, clipdata.Keyframes), 0.1f, true);
                m_aAnimations.Add(anim);

                clipdata = m_World.m_Content.Load<CustomAvatarAnimationData>("Models\\Avatars\\CustomAnims\\Launch");
                anim = new AvatarAnim();
                // Launch has no blend time and does not loop, so it cuts in at once and can
                // finish.
                anim.Init("Launch", new CustomAvatarAnimationPlayer(clipdata.Name, clipdata.Length, clipdata.Keyframes), 0, false);
                m_aAnimations.Add(anim);

                clipdata = m_World.m_Content.Load<CustomAvatarAnimationData>("Models\\Avatars\\CustomAnims\\Fall");
                anim = new AvatarAnim(); 
                anim.Init("Fall", new CustomAvatarAnimationPlayer(clipdata.Name, clipdata.Length, clipdata.Keyframes), 0.1f, false);
                m_aAnimations.Add(anim);

                anim = new AvatarAnim();
                // These three presets blend in over a full second, ten times longer than the other
                // clips.
                anim.Init("Celebration", new AvatarAnimation(AvatarAnimationPreset.Celebrate), 1.0f, true);
                m_aAnimations.Add(anim);
                anim = new AvatarAnim();
                anim.Init("Clap", new AvatarAnimation(AvatarAnimationPreset.Clap), 1.0f, true);
                m_aAnimations.Add(anim);
                anim = new AvatarAnim();
                anim.Init("Laugh", new AvatarAnimation(AvatarAnimationPreset.FemaleLaugh), 1.0f, true);
                m_aAnimations.Add(anim);

                // The blended player is built with the first clip, then told to play the current
                // one, which is the same Idle1 clip.
                m_BlendedAnimation = new AvatarBlendedAnimation(m_aAnimations[0]);
                m_eCurrentAnim = EAnimationType.Idle1;
                m_BlendedAnimation.Play(m_aAnimations[(int)m_eCurrentAnim]);
            
                m_v3fPosition = Vector3.Zero;
                // The random source is created here, so SetRandomIdle needs Init to have
                // succeeded.
                m_Random = new Random();
            }

            return bSuccess;
        }


        public void SetAvatarDescription(
            AvatarDescription avatarDescription)
        {
            if (avatarDescription != null && avatarDescription.IsValid)
            {
                // Save preferences as long as they are from a valid avatar
                // description.
                m_AvatarDescription = avatarDescription;
            }
            else
            {
                // Otherwise, just create a random avatar description as the
                // player's preference.
                m_AvatarDescription = AvatarDescription.CreateRandom();
            }

            // Create a new renderer to load a new model.
            m_AvatarRenderer = new AvatarRenderer(m_AvatarDescription);
        }

        public AvatarDescription GetAvatarDescription()
        {
            return m_AvatarDescription;
        }
        #endregion


        /// <summary>
        /// Only acts when a non-idle clip is current, so an idle already playing is never swapped
        /// for another.
        /// </summary>
        public void SetRandomIdle()
        {
            if(m_eCurrentAnim > EAnimationType.Idle7)
            {
                // The upper bound is exclusive, so this picks Idle1 to Idle7.
                m_eCurrentAnim = (EAnimationType)m_Random.Next((int)EAnimationType.Idle1, (int)EAnimationType.Idle7 + 1);
            
                m_BlendedAnimation.Play(m_aAnimations[(int)m_eCurrentAnim]);

                // TimeSpan(long) counts 100 ns ticks, so 100 to 499 ticks is a start offset of
                // about 10 to 50 microseconds.
                TimeSpan startTime = new TimeSpan(m_Random.Next(100, 500));

                // The offset is set after Play, on the shared AvatarAnim the blended player now
                // holds.
                m_aAnimations[(int)m_eCurrentAnim].SetCurrentPosition(startTime);
            }
        }



        public float GetAnimationLength(EAnimationType eAnim)
        {
            float fLength = m_aAnimations[(int)eAnim].GetLength();
        
            return fLength;
        }

        public float GetCurrentAnimationTime()
        {
            float fCurrentTime = m_aAnimations[(int)m_eCurrentAnim].GetCurrentPosition();

            return fCurrentTime;
        }

        public void SetAnimation(EAnimationType eAnim)
        {
            // Asking for the clip already playing does nothing, so its position is not reset.
            if(m_eCurrentAnim != eAnim)
            {
                m_eCurrentAnim = eAnim;

                m_BlendedAnimation.Play(m_aAnimations[(int)eAnim]);
            }
        }

        public void SetAnimation(EAnimationType eAnim, float fStartPosition)
        {
            if (m_eCurrentAnim != eAnim)
            {
                m_eCurrentAnim = eAnim;

                m_BlendedAnimation.Play(m_aAnimations[(int)eAnim]);
                
                // The start position is only applied when the clip changes; with the same clip,
                // fStartPosition is ignored.
                m_aAnimations[(int)eAnim].SetCurrentPosition(TimeSpan.FromSeconds(fStartPosition));
            }
        }

        public EAnimationType GetAnimationType()
        {
            return m_eCurrentAnim;
        }

        public override void Update(float fElapsedSec)
        {
            // Nothing advances until the renderer has loaded the model; base.Update still runs
            // every frame.
            if (m_AvatarRenderer.IsLoaded)
            {
                TimeSpan timeSpan = TimeSpan.FromSeconds(fElapsedSec);

                m_BlendedAnimation.Update(timeSpan);

                // With every clip but Launch and Fall set to loop, this mainly catches those two
                // ending and returns the avatar to an idle.
                if(m_BlendedAnimation.HasFinished())
                {
                    SetRandomIdle();
                }
            }

            base.Update(fElapsedSec);
        }


        #region Draw

        public void Draw()
        {
	        Camera cam = m_World.GetActiveCamera();

	        // Scale, then yaw/pitch/roll from degrees, then a fixed 180° turn around Y, then
	        // translation. In XNA's row-vector order, this scales and turns the model around its
	        // own origin before moving it.
	        m_AvatarRenderer.World = Matrix.CreateScale(m_fScale) *
							         Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(m_v3fRotation.Y), 
														           MathHelper.ToRadians(m_v3fRotation.X),
														           MathHelper.ToRadians(m_v3fRotation.Z)) *
		                             Matrix.CreateRotationY(MathHelper.ToRadians(180)) * 
                                     Matrix.CreateTranslation(m_v3fPosition);
	        m_AvatarRenderer.Projection = cam.m_ProjMatrix;
	        // The view is rebuilt each draw from the camera's position, target and up vector,
	        // instead of using a stored view matrix.
	        m_AvatarRenderer.View = Matrix.CreateLookAt(cam.GetPosition(), cam.m_v3fTarget, cam.GetUpVector());

	        // Lighting
	        m_AvatarRenderer.AmbientLightColor = Vector3.One * .5f;
	        m_AvatarRenderer.LightColor = Vector3.One;
	        // The light shines from light 0's position toward the avatar; if the two positions
	        // match, the vector to normalize is zero.
	        m_AvatarRenderer.LightDirection = Vector3.Normalize(m_v3fPosition - m_World.GetLight(0).m_v3fPosition);
	        m_AvatarRenderer.Draw(m_BlendedAnimation.BoneTransforms, m_BlendedAnimation.Expression);
        }

        

        #endregion
    }
}
