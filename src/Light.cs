/*
 * Moves a light along a list of waypoints, or holds it still once it reaches the end of a
 * one-point path. Init makes the start position the first waypoint. AddWayPoint appends points and
 * starts movement, and GoTo replaces the whole path with one target. Update steps toward the
 * current waypoint and snaps onto it on arrival. It then stops if the path has one point, or moves
 * on to the next, so a path of two or more points loops for as long as the light is updated.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    class Light : Entity
    {
        public float m_fRange;
        int m_iCurrentWaypoint;
        List<Vector3> m_aPath;
        bool m_bIsMoving;
        float m_fMovingSpeed;
        Vector3 m_v3fOrigin;
        Color m_Color;

        public Light()
        {
            m_v3fPosition = Vector3.Zero;
            m_fRange = 0.0f;
            m_bIsMoving = false;
            m_iCurrentWaypoint = 0;
            m_aPath = new List<Vector3>();
            m_fMovingSpeed = 0.05f;
            m_v3fOrigin = m_v3fPosition;
            m_Color = Color.White;
        }

        public virtual bool Init(World world, string sName, Vector3 v3fPos, float fRange)
        {
            bool bResult = base.Init(world, sName);

            if(bResult)
            {
                m_v3fPosition = v3fPos;
                m_v3fOrigin = v3fPos;
                // The start point becomes path[0], so added waypoints loop back to it. On this
                // one-point path the first Update arrives at once and stops.
                AddWayPoint(v3fPos);
                m_fRange = fRange;
            }

            return bResult;
        }

        public override void End()
        {
            base.End();
        }

        public void SetSpeed(float fSpeed)
        {
            m_fMovingSpeed = fSpeed;
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        public void AddWayPoint(Vector3 v3fTarget)
        {
            m_aPath.Add(v3fTarget);
            m_bIsMoving = true;
        }

        /// <summary>
        /// Resetting the origin to the current position makes the new segment, and so the step
        /// size, run from where the light is now.
        /// </summary>
        public void GoTo(Vector3 v3fTarget)
        {
            m_aPath.Clear();
            m_aPath.Add(v3fTarget);
            m_iCurrentWaypoint = 0;
            m_v3fOrigin = m_v3fPosition;
            m_bIsMoving = true;
        }

        public override void Update(float fElapsedSec)
        {
            if(m_bIsMoving)
            {
                Vector3 v3fTarget = m_aPath[m_iCurrentWaypoint];

                // Each step is a fixed fraction of the whole segment, not of the distance left, so
                // every segment takes 1/speed seconds whatever its length. At the default 0.05,
                // going from (0,0,0) to (10,0,0) covers 0.5 units a second and arrives after 20
                // seconds.
                m_v3fPosition += (v3fTarget - m_v3fOrigin) * fElapsedSec * m_fMovingSpeed;

                float fDistanceToTarget = Vector3.Distance(m_v3fPosition, v3fTarget);

                // A long step can pass the target without coming within 0.1, so having gone the
                // whole way from the origin counts as arriving too.
                if(fDistanceToTarget < 0.1f || Vector3.Distance(m_v3fPosition, m_v3fOrigin) >= Vector3.Distance(v3fTarget, m_v3fOrigin))
                {
                    m_v3fPosition = v3fTarget;
                    m_v3fOrigin = m_v3fPosition;

                    if(m_aPath.Count == 1)
                    {
                        m_bIsMoving = false;
                    }
                    else
                    {
                        // (Count + i + 1) % Count is i + 1 wrapped to 0. With three points, index
                        // 2 goes back to 0.
                        m_iCurrentWaypoint = (m_aPath.Count + m_iCurrentWaypoint + 1) % m_aPath.Count;
                    }
                }
            }
            
            base.Update(fElapsedSec);
        }
    }
}
