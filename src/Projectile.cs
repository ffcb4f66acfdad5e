/*
 * Marks a model-backed scene object as a projectile that is in or out of play, and records the
 * byte id of the gamer it belongs to; SetActive and SetInactive toggle it, with SetActive also
 * reassigning the owner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    class Projectile : SceneObject
    {
        byte m_iGamerId;
        bool m_bIsActive;

        public Projectile()
        {
            m_iGamerId = 0;
            m_bIsActive = false;
        }

        /// <summary>
        /// The id is kept even when the model is null; in that case the base Init is skipped and
        /// false is returned.
        /// </summary>
        public virtual bool Init(byte gamerId, World world, string sName, Model model)
        {
            bool bResult = true;

            m_iGamerId = gamerId;

            bResult = model != null;
            if(bResult)
            {
                bResult = base.Init(world, sName, model);
            }

            return bResult;
        }

        public override void End()
        {
            base.End();
        }

        public byte GetGamerId()
        {
            return m_iGamerId;
        }

        public bool IsActive()
        {
            return m_bIsActive;
        }

        public void SetActive(byte gamerId)
        {
            m_bIsActive = true;
            m_iGamerId = gamerId;
        }

        public void SetInactive()
        {
            m_bIsActive = false;
        }
    }
}
