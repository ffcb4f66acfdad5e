/*
 * Holds the name, transform and motion state of a game object tied to a World. Init stores the
 * world and name before use, and Update folds acceleration into velocity and then velocity into
 * position on each call. Rotation setters pass through a private wrap step that pulls each angle
 * component back toward the 0 to 360 range.
 */
using Microsoft.Xna.Framework;

namespace TalbeNor
{
    internal class Entity
    {
        public string m_sName;
        public Vector3 m_v3fPosition;
        public Vector3 m_v3fRotation;
        public float m_fScale;
        public Vector3 m_v3fVelocity;
        public Vector3 m_v3fAcceleration;

        protected World m_World;
        protected bool m_bRender;

        public Entity()
        {
            m_sName = "";
            m_World = null;

            m_v3fPosition = Vector3.Zero;
            m_v3fRotation = Vector3.Zero;
            m_fScale = 1.0f;
            m_v3fVelocity = Vector3.Zero;
            m_v3fAcceleration = Vector3.Zero;

            m_bRender = true;
        }

        /// <summary>
        /// Both values are stored even when the result is false, which happens when the world is
        /// null or the name is empty.
        /// </summary>
        public virtual bool Init(World world, string sName)
        {
            bool bSuccess = true;

            m_World = world;
            m_sName = sName;

            bSuccess = (m_World != null) && (m_sName != "");

            return bSuccess;

        }

        public virtual void End()
        {

        }

        public void SetVisible(bool bVisible)
        {
            m_bRender = bVisible;
        }

        public bool IsVisible()
        {
            return m_bRender;
        }

        public virtual void Update(float fElapsedSec)
        {
            // Acceleration is scaled by elapsed seconds, but the velocity is added to the position
            // once per call as it stands.
            m_v3fVelocity += m_v3fAcceleration * fElapsedSec;
            m_v3fPosition += m_v3fVelocity;
        }

        public Vector3 GetRotation()
        {
            return m_v3fRotation;
        }

        public virtual void SetRotation(Vector3 v3fRotation)
        {
            m_v3fRotation = v3fRotation;
            ModulateRotation();
        }

        public virtual void AddRotation(Vector3 v3fRotation)
        {
            m_v3fRotation += v3fRotation;
            ModulateRotation();
        }

        private void ModulateRotation()
        {
            m_v3fRotation.X = ModulateFloat(m_v3fRotation.X, 0.0f, 360.0f);
            m_v3fRotation.Y = ModulateFloat(m_v3fRotation.Y, 0.0f, 360.0f);
            m_v3fRotation.Z = ModulateFloat(m_v3fRotation.Z, 0.0f, 360.0f);
        }

        /// <summary>
        /// Adds or removes a single fMax, so -30 becomes 330 and 370 becomes 10. A value of exactly
        /// 360 stays 360 because the comparisons are strict.
        /// </summary>
        private float ModulateFloat(float fNumber, float fMin, float fMax)
        {
            float fModNumber = fNumber;

            if (fNumber < fMin)
            {
                fModNumber += fMax;
            }
            else if (fNumber > fMax)
            {
                fModNumber -= fMax;
            }

            return fModNumber;
        }

        /// <summary>
        /// The base version returns false for every point, so only derived entities can report a
        /// hit.
        /// </summary>
        public virtual bool CollidesWithMe(Vector3 v3fOtherEntity)
        {
            bool bDidCollide = false;

            return bDidCollide;
        }
    }
}
