/*
 * Gives an entity a model and one of two ways to move. It can follow a parent entity at a fixed
 * offset, or travel a looping waypoint path while turning toward each next point. Paths come from
 * AddWayPoint, or from numbered dummy bones in another scene object's model, found by name prefix.
 * The remaining methods look up meshes and bones of this object's own model by name, so they need
 * Init to have set a model first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    class SceneObject : Entity
    {
        Model m_Model;
        /// <summary>
        /// While this is set, Update places the object at the parent's position plus m_v3fOffset
        /// and copies its rotation, ignoring the path.
        /// </summary>
        Entity m_Parent;
        Vector3 m_v3fOffset;
        int m_iCurrentWaypoint;
        List<Vector3> m_aPath;
        bool m_bIsMoving;
        float m_fMovingSpeed;
        Vector3 m_v3fOrigin;

        public SceneObject()
        {
            m_Model = null;
            m_Parent = null;
            m_v3fOffset = Vector3.Zero;
            m_bIsMoving = false;
            m_iCurrentWaypoint = 0;
            m_aPath = new List<Vector3>();
            m_fMovingSpeed = 0.1f;
            m_v3fOrigin = m_v3fPosition;
        }

        public virtual bool Init(World world, string sName, Model model)
        {
            bool bResult = base.Init(world, sName);

            if(bResult)
            {
                m_Model = model;
            }

            return bResult;
        }

        public override void End()
        {
            base.End();
        }

        public Model GetModel()
        {
            return m_Model;
        }

        public Entity GetParent()
        {
            return m_Parent;
        }

        /// <summary>
        /// The first point given to an idle object snaps it there and starts movement, so its first
        /// segment has zero length and arrives at once. Later points are only appended.
        /// </summary>
        public void AddWayPoint(Vector3 v3fTarget)
        {
            m_aPath.Add(v3fTarget);
            if(!m_bIsMoving)
            {
                m_v3fPosition = v3fTarget;
                m_v3fOrigin = v3fTarget;
                m_bIsMoving = true;
            }
        }

        public bool LoadRouteFromScene(SceneObject scene)
        {
            bool bResult = true;

            List<ModelBone> dummies = scene.GetDummiesStartedWith("wp_" + m_sName + "_");
            int iDummyCount = dummies.Count;
            // Names carry a two-digit index, so only 1 to 99 points are accepted; on failure the
            // current path is kept.
            bResult = iDummyCount > 0 && iDummyCount < 100;

            if(bResult)
            {
                m_aPath.Clear();
                m_iCurrentWaypoint = 0;
                m_v3fOrigin = m_v3fPosition;
            }

            for(int i = 0; bResult && i < iDummyCount; ++i)
            {
                // The suffix is "_" plus a zero-padded index: 3 gives "_03" and 12 gives "_12".
                // The sorted list supplies only the count, and each point is looked up by this
                // built name. A missing name returns the identity transform, whose translation is
                // the origin.
                string sNum = "_";
                if(i < 10)
                {
                    sNum += "0";
                }
                sNum += i.ToString();
                Vector3 v3fTarget = scene.GetDummyTransform("wp_" + m_sName + sNum).Translation;
                // AddWayPoint only snaps to the first point if the object is not already moving,
                // so a reload on a moving object keeps its position and heads for the new first
                // point.
                AddWayPoint(v3fTarget);
            }

            return bResult;
        }

        public override void Update(float fElapsedSec)
        {
            if(m_Parent != null)
            {
                m_v3fPosition = m_Parent.m_v3fPosition + m_v3fOffset;
                m_v3fRotation = m_Parent.m_v3fRotation;
            }
            else if(m_bIsMoving)
            {
                Vector3 v3fTarget = m_aPath[m_iCurrentWaypoint];

                // Each step is a fraction of the whole segment, so each leg takes 1/speed seconds:
                // 10 seconds at the default 0.1.
                m_v3fPosition += (v3fTarget - m_v3fOrigin) * fElapsedSec * m_fMovingSpeed;

                float fDistanceToTarget = Vector3.Distance(m_v3fPosition, v3fTarget);
                
                // A long segment or a large frame time can step past the target without coming
                // within 0.1, so having gone the whole way from the origin counts as arriving too.
                if(fDistanceToTarget < 0.1f || Vector3.Distance(m_v3fPosition, m_v3fOrigin) >= Vector3.Distance(v3fTarget, m_v3fOrigin))
                {
                    // Every arrival snaps exactly onto the point, and a single-point path is a
                    // one-shot move that ends there.
                    m_v3fPosition = v3fTarget;
                    m_v3fOrigin = m_v3fPosition;

                    if(m_aPath.Count == 1)
                    {
                        m_bIsMoving = false;
                    }
                    else
                    {
                        m_iCurrentWaypoint = (m_aPath.Count + m_iCurrentWaypoint + 1) % m_aPath.Count;

                        Vector3 v3fForward = m_aPath[m_iCurrentWaypoint] - m_v3fOrigin;
                        v3fForward.Normalize();

                        float fRotation = (float)Math.Atan2(v3fForward.Z, v3fForward.X); 
                        // This faces the next point: forward (1,0,0) gives 0 degrees and so 180,
                        // and forward (0,0,1) gives 90 and so 90. Rotation changes only when
                        // moving on to another point, so a one-point path never turns.
                        fRotation = -MathHelper.ToDegrees(fRotation) + 180.0f;

                        m_v3fRotation = Vector3.UnitY * fRotation;
                    }
                }
            }

            base.Update(fElapsedSec);
        }

        /// <summary>
        /// Clearing velocity and acceleration stops inherited motion while the parent drives the
        /// position.
        /// </summary>
        public void AttachTo(Entity entity, Vector3 v3fOffset)
        {
            m_Parent = entity;
            m_v3fOffset = v3fOffset;
            m_v3fAcceleration = Vector3.Zero;
            m_v3fVelocity = Vector3.Zero;
        }

        /// <summary>
        /// The object stays where the parent last put it. If m_bIsMoving is still set, Update goes
        /// back to path movement.
        /// </summary>
        public void Detach()
        {
            m_Parent = null;
            m_v3fOffset = Vector3.Zero;
        }

        /// <summary>
        /// Returns the bounding-sphere centre of the first mesh whose name matches exactly, or the
        /// zero vector when none does.
        /// </summary>
        public Vector3 GetObjectPosition(string sObjectName)
        {
            Vector3 v3fObjectPos = Vector3.Zero;

            bool bFound = false;
            int iMeshCount = m_Model.Meshes.Count;
            ModelMesh mesh = null;
            for(int iMesh = 0; !bFound && iMesh < iMeshCount; ++iMesh)
            {
                mesh = m_Model.Meshes.ElementAt(iMesh);
                if(mesh.Name == sObjectName)
                {
                    v3fObjectPos = mesh.BoundingSphere.Center;
                    bFound = true;
                }
            }
            return v3fObjectPos;
        }

        /// <summary>
        /// Returns the first bone whose name equals the given one (case-sensitive), or null.
        /// </summary>
        public ModelBone GetDummy(string sDummyName)
        {
            bool bFound = false;
            int iBoneCount = m_Model.Bones.Count;
            ModelBone modelDummy = null;
            for(int iBone = 0; !bFound && iBone < iBoneCount; ++iBone)
            {
                if(m_Model.Bones.ElementAt(iBone).Name == sDummyName)
                {
                    modelDummy = m_Model.Bones.ElementAt(iBone);
                    bFound = true;
                }
            }
            return modelDummy;
        }

        /// <summary>
        /// ModelBone.Transform is relative to the bone's parent bone, so this is a parent-space
        /// translation; a missing dummy gives zero.
        /// </summary>
        public Vector3 GetDummyPosition(string sDummyName)
        {
            Vector3 v3fDummyPos = Vector3.Zero;
            ModelBone modelDummy = GetDummy(sDummyName);

            if(modelDummy != null)
            {
                v3fDummyPos = modelDummy.Transform.Translation;
            }

            return v3fDummyPos;
        }

        public Matrix GetDummyTransform(string sDummyName)
        {
            Matrix mx4fDummyTransform = Matrix.Identity;
            ModelBone modelDummy = GetDummy(sDummyName);

            if(modelDummy != null)
            {
                mx4fDummyTransform = modelDummy.Transform;
            }

            return mx4fDummyTransform;
        }

        /// <summary>
        /// Builds the list by insertion sort on case-insensitive names. Each match goes before the
        /// first entry it sorts strictly below, so wp_a_02, wp_a_00, wp_a_01 come out as 00, 01,
        /// 02, and equal names keep bone order. The prefix test itself is case-sensitive.
        /// </summary>
        public List<ModelBone> GetDummiesStartedWith(string sDummyNameStart)
        {
            List<ModelBone> dummies = new List<ModelBone>();

            foreach(ModelBone bone in m_Model.Bones)
            {
                if(bone.Name.StartsWith(sDummyNameStart))
                {
                    bool bAdded = false;
                    int i = 0;
                    while(!bAdded && i < dummies.Count)
                    {
                        if(string.Compare(bone.Name, dummies[i].Name, true) < 0)
                        {
                            bAdded = true;
                        }
                        else
                        {
                            ++i;
                        }
                    }

                    if(bAdded)
                    {
                        dummies.Insert(i, bone);
                    }
                    else
                    {
                        dummies.Add(bone);
                    }
                }
            }

            return dummies;
        }

        /// <summary>
        /// Returns the second underscore-separated part, so "wp_door_03" gives "door". A name with
        /// no underscore throws on ElementAt(1).
        /// </summary>
        public string GetDummyShortName(string sDummyName)
        {
            string[] sNames = sDummyName.Split('_');
            string sName = sNames.ElementAt(1);

            return sName;
        }
    }
}
