/*
 * Holds one participant's match state (flag, scores, spawn point and network flags) and drives the
 * avatar the world creates for it. Init builds that avatar and must run before any method that
 * touches it, because Clear leaves it null. Each frame, Update turns either the stored movement
 * input (host) or the last server position (client) into a step. It keeps that step on walkable
 * ground and out of other players' 10-unit range, then picks a heading and an animation. Once the
 * level finishes, the avatar turns toward the finish camera and celebrates.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace TalbeNor
{
    class Player
    {
        Avatar m_Avatar;
        bool m_bHasFlag;
        int m_iMatchScore;
        int m_iTotalScore;
        Vector3 m_v3fSpawnPos;
        byte m_GamerId;
        public Vector2 m_v2fMovementInput;
        public Vector3 m_v3fNewPosFromServer;
        public bool m_bLaunchProjectile;
        public bool m_bDropFlag;
        public bool m_bGamerAvatarLoaded;
        public bool m_bGamerAvatarSent;
        public bool m_bProjectileLaunchedFromServer;
        public bool m_bIsMovingFromServer;

        World m_World;
        Level m_Level;
        
        public PlayerIndex m_PlayerIndex;
        public bool m_bIsLocal;
        string m_sName;

        /// <summary>
        /// Construction only resets the flag and scores through End; the player has no avatar until
        /// Init.
        /// </summary>
        public Player()
        {
            End();
        }

        public virtual bool Init(byte gamerId, string sName, AvatarDescription avatarDescription, World world, Level level, Vector3 v3fSpawnPos)
        {
            bool bResult = true;

            // Clear resets the flag and both scores, so calling Init again starts a fresh match
            // record.
            Clear();

            m_GamerId = gamerId;
            m_v3fSpawnPos = v3fSpawnPos;
            m_Level = level;
            m_World = world;

            // The world creates the avatar from the given description, and it starts at the spawn
            // point with a fixed scale of 15.
            m_Avatar = m_World.AddPlayerAvatar(avatarDescription);
            m_Avatar.m_v3fPosition = m_v3fSpawnPos;
            m_Avatar.m_fScale = 15.0f;

            m_v2fMovementInput = Vector2.Zero;
            m_v3fNewPosFromServer = Vector3.Zero;
            m_bLaunchProjectile = false;
            m_bDropFlag = false;
            m_bGamerAvatarLoaded = false;
            m_bGamerAvatarSent = false;
            m_bProjectileLaunchedFromServer = false;
            m_PlayerIndex = PlayerIndex.One;
            m_bIsLocal = false;
            m_sName = sName;
            m_bIsMovingFromServer = false;

            return bResult;
        }

        public virtual void End()
        {
            Clear();
        }

        private void Clear()
        {
            m_bHasFlag = false;
            m_Avatar = null;
            m_iMatchScore = 0;
            m_iTotalScore = 0;
        }

        /// <summary>
        /// Only the first description after Init is applied. Later calls are ignored until Init
        /// clears m_bGamerAvatarLoaded again.
        /// </summary>
        public void SetGamerAvatar(AvatarDescription avatarDescription)
        {
            if(!m_bGamerAvatarLoaded)
            {
                m_Avatar.SetAvatarDescription(avatarDescription);
                m_bGamerAvatarLoaded = true;
            }
        }

        public byte GetGamerId()
        {
            return m_GamerId;
        }

        public string GetName()
        {
            return m_sName;
        }

        public Avatar GetAvatar()
        {
            return m_Avatar;
        }

        public Vector3 GetSpawnPos()
        {
            return m_v3fSpawnPos;
        }

        public Vector3 GetPosition()
        {
            return m_Avatar.m_v3fPosition;
        }

        public void SetPosition(Vector3 v3fNewPos)
        {
            m_Avatar.m_v3fPosition = v3fNewPos;
        }

        /// <summary>
        /// Player rotations are the avatar's rotation minus 90 degrees about Y, and SetRotation
        /// adds the 90 back, so the two convert in opposite directions.
        /// </summary>
        public Vector3 GetRotation()
        {
            return m_Avatar.m_v3fRotation - Vector3.UnitY * 90.0f;
        }

        public void SetRotation(Vector3 v3fRotation)
        {
            m_Avatar.SetRotation(v3fRotation + Vector3.UnitY * 90.0f);
        }

        public bool HasFlag()
        {
            return m_bHasFlag;
        }

        public void PickFlag()
        {
            m_bHasFlag = true;
        }

        public void DropFlag()
        {
            m_bHasFlag = false;
        }

        public int GetMatchScore()
        {
            return m_iMatchScore;
        }

        public void SetMatchScore(int iMatchScore)
        {
            m_iMatchScore = iMatchScore;
        }

        public void AddScore()
        {
            ++m_iMatchScore;
        }

        public int GetTotalScore()
        {
            return m_iTotalScore;
        }

        public void Spawn()
        {
            m_Avatar.m_v3fPosition = m_v3fSpawnPos;
        }

        /// <summary>
        /// A falling avatar, as set by Hit, blocks movement and actions until its animation
        /// changes.
        /// </summary>
        public bool CanDoActions()
        {
            bool bResult = true;

            bResult = m_Avatar.GetAnimationType() != EAnimationType.Fall;

            return bResult;
        }

        /// <summary>
        /// Launching also requires that a launch animation is not already playing, so one throw
        /// cannot start another.
        /// </summary>
        public bool CanLaunch()
        {
            bool bResult = true;

            bResult = CanDoActions() && m_Avatar.GetAnimationType() != EAnimationType.Launch;

            return bResult;
        }

        public void ForceIdle()
        {
            if(HasFlag())
            {
                m_Avatar.SetAnimation(EAnimationType.Stand_handsup);
            }
            else
            {
                m_Avatar.SetRandomIdle();
            }
        }

        /// <summary>
        /// The check keeps a second hit during a fall from calling SetAnimation again.
        /// </summary>
        public void Hit()
        {
            if(m_Avatar.GetAnimationType() != EAnimationType.Fall)
            {
                m_Avatar.SetAnimation(EAnimationType.Fall);
            }
        }

        /// <summary>
        /// bIsHost picks where the step comes from. Host and client then go through the same walk
        /// and spacing checks.
        /// </summary>
        public void Update(float fElapsedSec, bool bIsHost)
        {
            Vector3 v3fPos = m_Avatar.m_v3fPosition;
            Vector2 v2fDelta = Vector2.Zero;

            if(bIsHost)
            {
                // An input of length 100 or more becomes a zero step, so the avatar does not move
                // from input that frame.
                if(m_v2fMovementInput.Length() < 100.0f)
                {
                    v2fDelta = m_v2fMovementInput;
                }
            }
            else
            {
                // A client steps the whole X/Z difference to the last server position in one
                // frame. Y is taken from the level height further down.
                v2fDelta = new Vector2(m_v3fNewPosFromServer.X - v3fPos.X, m_v3fNewPosFromServer.Z - v3fPos.Z);
            }

            v3fPos.X = v3fPos.X + v2fDelta.X;
            v3fPos.Z = v3fPos.Z + v2fDelta.Y;

            float fMargin = 2.0f;

            if(m_Level.GetStatus() == ELevelStatus.STATUS_PLAYING && CanDoActions())
            {
                bool bCanWalk = false;
                    
                // The fallbacks run in this order: the full step, X only (old Z), Z only, then
                // small nudges toward whichever point 2 units away, diagonally or along one axis,
                // is walkable. A nudge adds only fMargin * fElapsedSec on top of the rejected
                // step, for example 0.032 per axis at 16 ms.
                if(m_Level.CanWalk(v3fPos.X, v3fPos.Z))
                {
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(v3fPos.X, m_Avatar.m_v3fPosition.Z))
                {
                    v3fPos.Z = m_Avatar.m_v3fPosition.Z;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(m_Avatar.m_v3fPosition.X, v3fPos.Z))
                {
                    v3fPos.X = m_Avatar.m_v3fPosition.X;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(v3fPos.X + fMargin, v3fPos.Z + fMargin))
                {
                    // Vector3.One also shifts Y, but Y is replaced by the level height before the
                    // position is stored.
                    v3fPos += Vector3.One * fMargin * fElapsedSec;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(v3fPos.X - fMargin, v3fPos.Z - fMargin))
                {
                    v3fPos -= Vector3.One * fMargin * fElapsedSec;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(v3fPos.X + fMargin, v3fPos.Z - fMargin))
                {
                    v3fPos.X += fMargin * fElapsedSec;
                    v3fPos.Z -= fMargin * fElapsedSec;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(v3fPos.X - fMargin, v3fPos.Z + fMargin))
                {
                    v3fPos.X -= fMargin * fElapsedSec;
                    v3fPos.Z += fMargin * fElapsedSec;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(v3fPos.X + fMargin, m_Avatar.m_v3fPosition.Z))
                {
                    v3fPos.X += fMargin * fElapsedSec;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(v3fPos.X - fMargin, m_Avatar.m_v3fPosition.Z))
                {
                    v3fPos.X -= fMargin * fElapsedSec;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(m_Avatar.m_v3fPosition.X, v3fPos.Z + fMargin))
                {
                    v3fPos.Z += fMargin * fElapsedSec;
                    bCanWalk = true;
                }
                else if(m_Level.CanWalk(m_Avatar.m_v3fPosition.X, v3fPos.Z - fMargin))
                {
                    v3fPos.Z -= fMargin * fElapsedSec;
                    bCanWalk = true;
                }

                // A step is refused if it would bring the avatar within 10 units of another player
                // it is now 10 or more away from. Players already that close may still move, so
                // they can separate. The loop stops at the first such player.
                if(bCanWalk)
                {
                    List<Player> aPlayers = m_Level.GetPlayerList();
                    int iPlayerCount = aPlayers.Count;
                    bool bFoundIsolatedPlayers = false;

                    for(int iPlayer = 0; !bFoundIsolatedPlayers && iPlayer < iPlayerCount; ++iPlayer)
                    {
                        Player currentPlayer = aPlayers[iPlayer];

                        if(currentPlayer != this)
                        {
                            float fCurrentPlayerDist = Vector3.Distance(v3fPos, currentPlayer.GetAvatar().m_v3fPosition);
                            float fThisPlayerDist = Vector3.Distance(m_Avatar.m_v3fPosition, currentPlayer.GetAvatar().m_v3fPosition);

                            if(fCurrentPlayerDist < 10.0f && fThisPlayerDist >= 10.0f)
                            {
                                bFoundIsolatedPlayers = true;
                            }
                        }
                    }

                    if(bFoundIsolatedPlayers)
                    {
                        bCanWalk = false;
                    }
                }

                if(bCanWalk)
                {
                    m_Avatar.m_v3fPosition = v3fPos;
                    // Height comes from the level at the new X and Z. The committed position is
                    // also written to m_v3fNewPosFromServer, so a client's next delta toward it is
                    // zero until a newer position is stored there.
                    m_Avatar.m_v3fPosition.Y = m_Level.GetHeight(m_Avatar.m_v3fPosition.X, m_Avatar.m_v3fPosition.Z);
                    m_v3fNewPosFromServer = v3fPos;
                }

                // The host sets m_bIsMovingFromServer from its own step, and a client uses that
                // flag instead of its delta.
                if(((bIsHost && v2fDelta.Length() > 0.01f) || (!bIsHost && m_bIsMovingFromServer)))
                {
                    if(bIsHost)
                    {
                        m_bIsMovingFromServer = true;
                    }

                    float fRotation = (float)Math.Atan2(v2fDelta.Y, v2fDelta.X); 
                    // The heading is minus the step's angle plus 90 degrees. A step of (0, 1) in
                    // X/Z has atan2 of 90 and gives 0; a step of (1, 0) gives 90.
                    fRotation = -MathHelper.ToDegrees(fRotation) + 90.0f;

                    // A client already at the server position has no delta, and keeps its heading.
                    if(v2fDelta != Vector2.Zero)
                    {
                        m_Avatar.SetRotation(Vector3.UnitY * fRotation);
                    }

                    if(m_Avatar.GetAnimationType() != EAnimationType.Launch)
                    {
                        EAnimationType eNewAnimationType = EAnimationType.Idle1;

                        // Only the host can pick a walk: steps under 0.5 on both axes walk and
                        // larger ones run. Clients always get a run animation while moving. When
                        // the player holds the flag, the hands-up variants are used.
                        if(Math.Abs(v2fDelta.X) < 0.5f && Math.Abs(v2fDelta.Y) < 0.5f && bIsHost)
                        {
                            if(HasFlag())
                            {
                                eNewAnimationType = EAnimationType.Walk_handsup;
                            }
                            else
                            {
                                eNewAnimationType = EAnimationType.Walk;
                            }
                        }
                        else
                        {
                            if(HasFlag())
                            {
                                eNewAnimationType = EAnimationType.Run_handsup;
                            }
                            else
                            {
                                eNewAnimationType = EAnimationType.Run;
                            }
                        }

                        m_Avatar.SetAnimation(eNewAnimationType);
                    }
                }
                else
                {
                    // With no movement the host clears the flag. The idle pose is set only when
                    // the avatar is neither falling nor launching, so those animations are left to
                    // play out.
                    if(bIsHost)
                    {
                        m_bIsMovingFromServer = false;
                    }

                    if(CanLaunch())
                    {
                        if(HasFlag())
                        {
                            m_Avatar.SetAnimation(EAnimationType.Stand_handsup);
                        }
                        else
                        {
                            m_Avatar.SetRandomIdle();
                        }
                    }
                }
            }
            else if(m_Level.GetStatus() == ELevelStatus.STATUS_FINISHED)
            {
                // At level end the avatar faces the camera named "finish". The angle uses the same
                // X/Z convention as movement headings.
                Vector3 v3fFront = m_World.GetCameraByName("finish").GetPosition() - m_Avatar.m_v3fPosition;
                v3fFront.Normalize();

                float fRotation = (float)Math.Atan2(v3fFront.Z, v3fFront.X);
                fRotation = -MathHelper.ToDegrees(fRotation) + 90.0f;

                m_Avatar.SetRotation(Vector3.UnitY * fRotation);
                m_Avatar.SetAnimation(EAnimationType.Celebration);
            }
        }
    }
}
