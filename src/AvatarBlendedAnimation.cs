/*
 * Blends skeletal poses between two AvatarAnim clips. Play keeps the outgoing clip and rewinds the
 * incoming one. Update advances both clips and a blend clock, and drops the outgoing clip once the
 * clock reaches the blend time. BoneTransforms mixes the two poses by the share of the blend time
 * that has passed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    /// <summary>
    /// Plays one AvatarAnim at a time. Play starts a clip from its beginning and blends from the
    /// clip before it over the new clip's blend time: rotations by quaternion, translations
    /// linearly, bone by bone.
    /// </summary>
    class AvatarBlendedAnimation
    {
        AvatarAnim m_CurrentAnim;
        /// <summary>
        /// Null when no blend runs; BoneTransforms then returns the current clip's transforms
        /// unchanged.
        /// </summary>
        AvatarAnim m_PreviousAnim;
        float m_fBlendTime;
        float m_fBlendElapsed;

        public AvatarBlendedAnimation(AvatarAnim anim)
        {
            m_CurrentAnim = anim;
            m_PreviousAnim = null;
            m_fBlendTime = 0.0f;
            m_fBlendElapsed = 0.0f;
        }

        public void Play(AvatarAnim anim)
        {
            // A clip with no blend time cuts in at once.
            m_PreviousAnim = (anim.GetBlendTime() > 0.0f) ? m_CurrentAnim : null;
            m_CurrentAnim = anim;
            m_CurrentAnim.SetCurrentPosition(TimeSpan.Zero);
            m_fBlendTime = anim.GetBlendTime();
            m_fBlendElapsed = 0.0f;
        }

        public void Update(TimeSpan elapsedAnimationTime)
        {
            m_CurrentAnim.Update(elapsedAnimationTime, m_CurrentAnim.HasLoop());

            if (m_PreviousAnim != null)
            {
                // The clock counts in seconds, so the blend time is read as seconds too.
                m_fBlendElapsed += (float)elapsedAnimationTime.TotalSeconds;

                if (m_fBlendElapsed >= m_fBlendTime)
                {
                    m_PreviousAnim = null;
                }
                else if (m_PreviousAnim != m_CurrentAnim)
                {
                    // If Play was given the clip already playing, both fields hold the same
                    // object, and skipping it here keeps that clip from advancing twice a frame.
                    m_PreviousAnim.Update(elapsedAnimationTime, m_PreviousAnim.HasLoop());
                }
            }
        }

        public bool HasFinished()
        {
            return m_CurrentAnim.HasFinished();
        }

        public IList<Matrix> BoneTransforms
        {
            get
            {
                IList<Matrix> aCurrent = m_CurrentAnim.GetBoneTransforms();

                if (m_PreviousAnim == null)
                {
                    return aCurrent;
                }

                IList<Matrix> aPrevious = m_PreviousAnim.GetBoneTransforms();
                // The blend time is never zero here, because a previous clip is kept only when it
                // is above zero. With a 0.5 s blend and 0.2 s elapsed, fAmount is 0.4. It stays
                // below 1, because Update drops the previous clip once elapsed reaches the blend
                // time.
                float fAmount = m_fBlendElapsed / m_fBlendTime;
                Matrix[] aBlended = new Matrix[aCurrent.Count];

                for (int i = 0; i < aCurrent.Count; i++)
                {
                    Vector3 v3fScale;
                    Vector3 v3fFrom;
                    Vector3 v3fTo;
                    Quaternion qFrom;
                    Quaternion qTo;

                    // Scale is decomposed but not applied, so each blended matrix is rotation then
                    // translation only. aPrevious needs at least as many entries as aCurrent.
                    aPrevious[i].Decompose(out v3fScale, out qFrom, out v3fFrom);
                    aCurrent[i].Decompose(out v3fScale, out qTo, out v3fTo);

                    aBlended[i] = Matrix.CreateFromQuaternion(Quaternion.Slerp(qFrom, qTo, fAmount)) *
                                  Matrix.CreateTranslation(Vector3.Lerp(v3fFrom, v3fTo, fAmount));
                }

                return aBlended;
            }
        }

        public AvatarExpression Expression
        {
            get { return m_CurrentAnim.GetExpression(); }
        }
    }
}
