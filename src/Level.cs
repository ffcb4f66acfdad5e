/*
 * Runs one flag match. Init loads a level's scene, terrain maps, flag, flyers and weapon model
 * into the shared World by level type, and Update advances the match each frame. Height and walk
 * maps are square color arrays sampled by world X and Z; they keep the flag and projectiles on the
 * ground and stop projectiles on unwalkable terrain. The host handles launches, projectile
 * collisions, flag pickup and scoring, which happens when the carrier brings the flag home;
 * clients only detect that some player has reached the maximum score. The flag is loose when it
 * has no scene parent, and projectiles come from a fixed pool whose slots are reused by active
 * state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalbeNor
{
    /// <summary>
    /// The playable levels. The first four values are the indexes of CreateSessionScreen's level
    /// pictures, which session property 0 carries.
    /// </summary>
    public enum ELevelType
    {
        LEVEL_FIJI = 0,
        LEVEL_MATTERHORN = 1,
        LEVEL_CYPRUS = 2,
        LEVEL_DENALI = 3,
        LEVEL_UNKNOWN
    }

    /// <summary>
    /// STATUS_PLAYING is set only by a successful Init, and Update runs match logic only in that
    /// state. FINISHED is set when a player's match score equals the maximum.
    /// </summary>
    public enum ELevelStatus
    {
        STATUS_UNKNOWN,
        STATUS_PLAYING,
        STATUS_FINISHED
    }

    internal class Level
    {
        // World
        private World m_World;
        // Scene and terrain data
        private ELevelType m_eLevelType;
        private string m_szLevelName;
        private SoundBank m_SoundBank;

        /// <summary>
        /// Height map pixels in row-major order, with the row index from Z and the column from X;
        /// only the red channel is read.
        /// </summary>
        private Color[] m_aHeightMap;
        /// <summary>
        /// Walk map with the same layout and size as the height map.
        /// </summary>
        private Color[] m_aWalkMap;
        /// <summary>
        /// Multiplier applied after shifting coordinates into map space; Init sets it to 1.
        /// </summary>
        private float m_fScale;
        /// <summary>
        /// Width of the height map texture, also used as its height and for the walk map.
        /// </summary>
        private int m_iSize;

        // Flag objects
        private SceneObject m_Flag;
        private Model m_ModelWeapon;
        /// <summary>
        /// Where the flag is created and where RespawnFlag puts it back; read from the scene dummy
        /// "dummy_Flag".
        /// </summary>
        private Vector3 m_v3fFlagSpawnPoint;

        // Player objects
        private List<Player> m_aPlayers;

        // Projectiles
        private Projectile[] m_aProjectiles;
        /// <summary>
        /// Fixed pool capacity; slots are reused rather than allocated per shot.
        /// </summary>
        private int m_iMaxProjectiles;

        // Game vars
        private ELevelStatus m_eStatus;
        private int m_iMaxScore;
        /// <summary>
        /// The host sets this only on a frame when a point is scored without ending the match, and
        /// clears it at the start of each host score update.
        /// </summary>
        public bool m_bNewScoreFromServer;

        public Level()
        {
            m_World = null;
            m_aHeightMap = null;
            m_aWalkMap = null;
            m_fScale = 0.0f;
            m_iSize = 0;
            m_eLevelType = ELevelType.LEVEL_UNKNOWN;
            m_Flag = null;
            m_v3fFlagSpawnPoint = Vector3.Zero;
            m_szLevelName = "";
            // Initial capacity only; the list grows with AddPlayer.
            m_aPlayers = new List<Player>(4); 
            m_aProjectiles = null;
            m_eStatus = ELevelStatus.STATUS_UNKNOWN;
            m_iMaxScore = 0;
            m_bNewScoreFromServer = false;
            m_SoundBank = null;
            m_ModelWeapon = null;
            m_iMaxProjectiles = 64;
        }

        /// <summary>
        /// Returns false when the level type has no name, the flag or a flyer can't be created, a
        /// flyer's route fails to load, or the weapon model isn't cached; each step runs only if
        /// the earlier ones succeeded. The projectile pool is allocated either way, but the playing
        /// status and maximum score are set only on success.
        /// </summary>
        public virtual bool Init(World world, ELevelType eLevelType, int iMaxScore, SoundBank soundBank)
        {
            bool bRes = true;
            m_World = world;
            m_eLevelType = eLevelType;
            m_SoundBank = soundBank;

            m_fScale = 1.0f;

            m_szLevelName = "";
            switch(m_eLevelType)
            {
                case ELevelType.LEVEL_MATTERHORN:
                    m_szLevelName = "Matterhorn";
                    break;
                case ELevelType.LEVEL_FIJI:
                    m_szLevelName = "Fiji";
                    break;
                case ELevelType.LEVEL_CYPRUS:
                    m_szLevelName = "Cyprus";
                    break;
                case ELevelType.LEVEL_DENALI:
                    m_szLevelName = "Denali";
                    break;
            }
            if (bRes)
            {
                // Load world scene
                string szFolderPath = "Models\\" + m_szLevelName + "\\";
                // LEVEL_UNKNOWN leaves the name empty, which makes Init fail here.
                bRes = (m_szLevelName != "");
                if(bRes)
                {
                    m_World.SetScene(m_szLevelName, szFolderPath + m_szLevelName);
                    Texture2D heightMap = m_World.m_Content.Load<Texture2D>(szFolderPath + m_szLevelName + "_heightmap");
                    // Both maps are read as size-by-size arrays using the height map's width, so
                    // the two textures are expected to be square and the same size.
                    m_iSize = heightMap.Width;
                    m_aHeightMap =  new Color[m_iSize * m_iSize];
                    heightMap.GetData<Color>(m_aHeightMap, 0, m_iSize * m_iSize);
                    Texture2D walkMap = m_World.m_Content.Load<Texture2D>(szFolderPath + m_szLevelName + "_walkmap");
                    m_aWalkMap = new Color[m_iSize * m_iSize];
                    walkMap.GetData<Color>(m_aWalkMap, 0, m_iSize * m_iSize);
                }

                // Load level flag
                if(bRes)
                {
                    m_v3fFlagSpawnPoint = m_World.GetScene().GetDummyPosition("dummy_Flag");
                    m_Flag = m_World.AddDynamicSceneObject("Flag", szFolderPath + m_szLevelName + "_flag", m_v3fFlagSpawnPoint);
                    bRes = (m_Flag != null);
                }

                // Load level flyers
                if(bRes)
                {
                    // Matterhorn and Cyprus get two flyers and the others get one, named "flyer0"
                    // and "flyer1". ClearFlyers repeats this rule to find them, so the two must
                    // stay in step.
                    int iNumFlyers = (m_eLevelType == ELevelType.LEVEL_MATTERHORN || m_eLevelType == ELevelType.LEVEL_CYPRUS) ? 2 : 1;
                    for (Int32 t = 0; bRes && t < iNumFlyers; t++)
                    {
                        SceneObject flyer = m_World.AddDynamicSceneObject("flyer" + t.ToString(), szFolderPath + m_szLevelName + "_flyer", Vector3.Zero);
                        bRes = (flyer != null);
                        if(bRes)
                        {
                            bRes = flyer.LoadRouteFromScene(m_World.GetScene());
                        }
                     }
                 }

                 // Cache weapon model
                 if(bRes)
                 {
                    m_ModelWeapon = m_World.CacheFile( szFolderPath + m_szLevelName + "_weapon");
                    bRes = (m_ModelWeapon != null);
                 }
                
                // Prepare the projectiles array and fill it with 0
                m_aProjectiles = new Projectile[m_iMaxProjectiles];
                // Every slot gets an object, so later scans can call IsActive without null checks.
                for (int t = 0; t < m_iMaxProjectiles; t++)
                {
                    m_aProjectiles[t] = new Projectile();
                }

                // Set game status
                if (bRes)
                {
                    m_eStatus = ELevelStatus.STATUS_PLAYING;
                    m_iMaxScore = iMaxScore;
                }
            }
            return bRes;
        }

        /// <summary>
        /// Deletes the world objects of active projectiles and drops the status to unknown, which
        /// stops the match logic in Update while player updates continue. It needs the pool that
        /// Init allocates.
        /// </summary>
        public virtual void End()
        {
            // Clear projectiles
            for (int t = 0; t < m_iMaxProjectiles; t++)
            {
                if (m_aProjectiles[t].IsActive())
                {
                    m_World.DeleteDynamicSceneObject(m_aProjectiles[t]);
                }
            }

            // Set game status
            m_eStatus = ELevelStatus.STATUS_UNKNOWN;
        }

        // Level type
        public ELevelType GetLevelType()
        {
            return m_eLevelType;
        }

        public ELevelStatus GetStatus()
        {
            return m_eStatus;
        }

        public int GetMaxScore()
        {
            return m_iMaxScore;
        }

        // Level name
        public string GetLevelName()
        {
            return m_szLevelName;
        }

        // Level height
        public float GetHeight(float fX, float fZ)
        {
            // Shifts world coordinates by half the map size so the map is centered on the origin:
            // with a 256 map and scale 1, X = -10 gives column 118. Coordinates must stay within
            // [-size/2, size/2) for the index to land inside the map; they are not clamped.
            int iX = (int)((fX + m_iSize / 2) * m_fScale);
            int iZ = (int)((fZ + m_iSize / 2) * m_fScale);
            // Red values 0 to 255 map to heights from 0 up to just under 96; red 128 gives 48.
            float fHeight = m_aHeightMap[iZ * m_iSize + iX].R * 96.0f / 256.0f;
            return fHeight;
        }

        public bool CanWalk(float fX, float fZ)
        {
            int iX = (int)((fX + m_iSize / 2) * m_fScale);
            int iZ = (int)((fZ + m_iSize / 2) * m_fScale);
            // Cells with red above 16 count as walkable.
            bool bRes = m_aWalkMap[iZ * m_iSize + iX].R > 16;
            return bRes;
        }

        // Game logic
        public void ClearFlyers()
        {
            // Uses the same count and names that Init used when creating the flyers.
            int iNumFlyers = (m_eLevelType == ELevelType.LEVEL_MATTERHORN || m_eLevelType == ELevelType.LEVEL_CYPRUS) ? 2 : 1;
            for (Int32 t = 0; t < iNumFlyers; t++)
            {
                SceneObject flyer = m_World.GetDynamicSceneObject("flyer" + t.ToString());
                if(flyer != null)
                    m_World.DeleteDynamicSceneObject(flyer);
            }
        }

        /// <summary>
        /// Returns the pool itself, inactive slots included.
        /// </summary>
        public Projectile[] GetProjectileList()
        {
         return m_aProjectiles;
        }

        /// <summary>
        /// Deletes every slot's world object whether or not it was active, then marks each slot
        /// inactive.
        /// </summary>
        public void ClearProjectileList()
        {
            int iNumProjectiles = m_iMaxProjectiles;
            for (Int32 t = 0; t < iNumProjectiles; t++)
            {
                m_World.DeleteDynamicSceneObject(m_aProjectiles[t]);
                m_aProjectiles[t].SetInactive();
            }
        }

        public void AddPlayer(Player player)
        {
            m_aPlayers.Add(player);
        }

        public int GetNumPlayers()
        {
            return m_aPlayers.Count;
        }

        public List<Player> GetPlayerList()
        {
            return m_aPlayers;
        }

        /// <summary>
        /// True when there are no players or every player's avatar has loaded; it stops at the
        /// first one that hasn't.
        /// </summary>
        public bool ArePlayersReady()
        {
            bool bRes = true;
            for(int t = 0; bRes && t < m_aPlayers.Count; t++)
            {
                bRes = m_aPlayers[t].m_bGamerAvatarLoaded;
            }
            return bRes;
        }

        /// <summary>
        /// Returns the first player whose gamer id matches, or null.
        /// </summary>
        public Player GetPlayer(byte gamerId)
        {
            Player player = null;
            int iCount = m_aPlayers.Count;
            
            for (int t = 0; player == null && t < iCount; t++)
            {
                if (m_aPlayers[t].GetGamerId() == gamerId)
                {
                    player = m_aPlayers[t];
                }
            }
            return player;
        }

        public Player GetPlayerByName(string sName)
        {
            Player player = null;
            bool bFound = false;
            
            for (int t = 0; !bFound && t < m_aPlayers.Count ; t++)
            {
                if (m_aPlayers[t].GetName() == sName )
                {
                    bFound = true;
                    player = m_aPlayers[t];
                }
            }
            return player;
        }

        /// <summary>
        /// Returns the first inactive slot in index order, or null when all 64 are in use.
        /// </summary>
        private Projectile GetNewProjectile()
        {
            Projectile projectile = null;
            bool bFound = false;
            for (int t = 0; !bFound && t < m_iMaxProjectiles; t++)
            {
                if (!m_aProjectiles[t].IsActive())
                {
                    projectile = m_aProjectiles[t];
                    bFound = true;
                }
            }
            return projectile;
        }

        public int GetNumActiveProjectiles()
        {
            int iCount = 0;
            for (int t = 0; t < m_iMaxProjectiles; t++)
            {
                if (m_aProjectiles[t].IsActive())
                {
                    iCount++;
                }
            }
            return iCount;
        }

        public int GetMaxProjectiles()
        {
            return m_iMaxProjectiles;
        }

        /// <summary>
        /// Launches only when a slot is free and either bForce is set or the player may launch.
        /// Otherwise the returned slot was not initialized or added to the world here, and it is
        /// null when the pool is full.
        /// </summary>
        public Projectile AddProjectile(Player player, bool bForce)
        {
            Projectile projectile = GetNewProjectile();
            if(projectile != null && (bForce || player.CanLaunch()))
            {
                projectile.Init(player.GetGamerId(), m_World, "Projectile", m_ModelWeapon );    
                projectile.SetActive(player.GetGamerId());

                // Animate & mark as launched an event from this player
                if (!bForce)
                {
                    player.GetAvatar().SetAnimation(EAnimationType.Launch);
                    m_SoundBank.PlayCue("Launch");
                    player.m_bProjectileLaunchedFromServer = true;
                    projectile.m_v3fRotation = player.GetRotation();
                }
                projectile.m_v3fPosition = player.GetPosition();
                m_World.AddDynamicSceneObject(projectile); 
                // Direction comes from the player's Y rotation in degrees: 90 gives (cos, 0, -sin)
                // = (0, 0, -1), so the projectile heads toward negative Z. After normalizing, the
                // velocity is scaled to length 2.
                double fAngle = MathHelper.ToRadians(player.GetRotation().Y);
                projectile.m_v3fVelocity = new Vector3((float)Math.Cos(fAngle), 0.0f, (float)-Math.Sin(fAngle));
                projectile.m_v3fVelocity.Normalize();
                projectile.m_v3fVelocity *= 2.0f;   
            }
            return projectile;
        }

        public void UpdatePlayers(float fElapsedSec, bool bIsHost)
        {
            float fVibration;
            foreach (Player player in m_aPlayers)
            {
                // Cleared before each player update so it is true only on the frame AddProjectile
                // sets it.
                player.m_bProjectileLaunchedFromServer = false;
                    
                // Update
                player.Update(fElapsedSec, bIsHost);

                // Vibration
                if(bIsHost && m_eStatus == ELevelStatus.STATUS_PLAYING)
                { 
                    // Vibration is recomputed every frame for local players. It is 0.2 on both
                    // motors while the player can't act and the current animation time is under
                    // half the fall animation's length, and 0 otherwise, which also stops earlier
                    // vibration.
                    if (player.m_bIsLocal)
                    {
                        fVibration = 0.0f;
                        if (!player.CanDoActions()  &&  player.GetAvatar().GetCurrentAnimationTime() < player.GetAvatar().GetAnimationLength(EAnimationType.Fall) / 2.0f)
                        {
                            fVibration = 0.2f;
                        }
                        GamePad.SetVibration(player.m_PlayerIndex, fVibration, fVibration);
                    }

                    // Launch projectile
                    if (player.m_bLaunchProjectile)
                    {
                        // Launch requests are acted on only by the host while playing.
                        AddProjectile(player, false);
                    }
                }

                // Flag drop
                if(player.m_bDropFlag && player.HasFlag())
                {
                    // Flag drops run on host and clients alike.
                    DropFlag(player);
                }
            }
        }


        public void PickFlag(Player player)
        {
            // Only a loose flag can be picked up; it is attached 25 units above the avatar.
            if (m_Flag.GetParent() == null)
            {
                m_SoundBank.PlayCue("Whip");
                m_Flag.AttachTo(player.GetAvatar(), Vector3.UnitY * 25.0f);
                player.PickFlag();
            }
        }

        public void CheckForFlag()
        {
            bool bFlagCatched = false;
            int iCount = m_aPlayers.Count;
            Avatar avatar = null;
            
            // Pickup requires a loose flag no more than 3 units above the terrain, so a flag still
            // falling after a drop can't be grabbed until it nears the ground.
            if(m_Flag.GetParent() == null)
            {
                float fFlagHeight = GetHeight(m_Flag.m_v3fPosition.X, m_Flag.m_v3fPosition.Z);
                if (m_Flag.m_v3fPosition.Y <= fFlagHeight + 3.0f)
                {
                    // Players are tested in list order, and the first one that can act and is
                    // within 12 units on the XZ plane takes the flag; height differences are
                    // ignored.
                    for (int t = 0; !bFlagCatched && t < iCount; t++)
                    {
                         Player player = m_aPlayers[t];
                         if (player.CanDoActions())
                         {
                              avatar = player.GetAvatar();
                              Vector2 v2fFlagPos = new Vector2(m_Flag.m_v3fPosition.X, m_Flag.m_v3fPosition.Z);
                              Vector2 v2fPlayerPos = new Vector2(avatar.m_v3fPosition.X, avatar.m_v3fPosition.Z);
                              float fDistance = Vector2.Distance(v2fPlayerPos, v2fFlagPos);
                              if (fDistance < 12.0f)
                              {
                                  PickFlag(player);
                                  bFlagCatched = true;
                              }
                         }
                    }
                }
            }
        }

        public void DropFlag(Player player)
        {
            Entity entity = m_Flag.GetParent();
            if (entity  != null)
            {
                Player playerWithFlag = GetPlayerWithFlag();
                // Only the current carrier can drop the flag. It then falls with an acceleration
                // of -10 on Y until Update rests it 3 units above the terrain.
                if(player != null && player == playerWithFlag)
                {
                    player.DropFlag();
                    m_Flag.Detach();
                    m_Flag.m_v3fAcceleration = -10.0f * Vector3.UnitY;
                }
            }
        }

        private void RespawnFlag()
        {
            // Returns the flag to its spawn point and clears the carrier's flag state; NewScore
            // calls this after each point.
            m_Flag.Detach();
            m_Flag.m_v3fPosition = m_v3fFlagSpawnPoint;
            Player player = GetPlayerWithFlag();
            if(player != null)
            {
                player.DropFlag();
            }
        }

        /// <summary>
        /// Asks each player's own HasFlag rather than the flag's parent, and returns the first
        /// holder or null.
        /// </summary>
        private Player GetPlayerWithFlag()
        {
            Player player = null;
            int iCount = m_aPlayers.Count;
            bool bFound = false;

            for (int t = 0; !bFound && t < iCount; t++)
            {
                if (m_aPlayers[t].HasFlag())
                {
                    bFound = true;
                    player = m_aPlayers[t];
                }
            }

            return player;
        }

        private void RespawnPlayers()
        {
            foreach (Player player in m_aPlayers)
            {
                player.Spawn();
                player.GetAvatar().SetRandomIdle();
            }
        }

        /// <summary>
        /// The order is players back to spawn, every projectile removed, then the flag back to its
        /// spawn point.
        /// </summary>
        public void NewScore()
        {
            // Respawn players
            RespawnPlayers();

            // Clear projectiles
            ClearProjectileList();

            // Respawn flag
            RespawnFlag();
        }

        private void UpdateScores(bool bIsHost)
        {
            int iCount = m_aPlayers.Count;

            // If we are host, we have control on score updates, and then, level end
            if (bIsHost)
            {
                Vector3 v3fSpawnPos = Vector3.Zero;
                Player playerWithFlag = GetPlayerWithFlag();

                // This will be marked by the host, in case the client must let know players of score change in order to play the proper sound
                m_bNewScoreFromServer = false;
                
                if (playerWithFlag != null)
                {
                     if(playerWithFlag.HasFlag() && m_eStatus != ELevelStatus.STATUS_FINISHED)
                    {
                        v3fSpawnPos = playerWithFlag.GetSpawnPos();
                        // A point is scored when the carrier comes within 10 units of their own
                        // spawn position. If the match score then equals m_iMaxScore, the match
                        // finishes and the flag is removed from the world; otherwise the whistle
                        // plays, the client notice is raised and the level resets through
                        // NewScore.
                        if (Vector3.Distance(v3fSpawnPos, playerWithFlag.GetPosition()) < 10.0f)
                        {
                            playerWithFlag.AddScore();
                            if (playerWithFlag.GetMatchScore() == m_iMaxScore)
                            {
                                m_eStatus = ELevelStatus.STATUS_FINISHED;
                                m_World.DeleteDynamicSceneObject(m_Flag);
                            }
                            else
                            {
                                m_SoundBank.PlayCue("Whistle_short");
                                m_bNewScoreFromServer = true;
                                NewScore();
                            }
                        }
                     }
                }
            }
            else
            {
                // Clients never score; they finish the match as soon as any player's match score
                // equals the maximum, and remove the flag the same way.
                if(m_eStatus != ELevelStatus.STATUS_FINISHED)
                {
                    bool bFound = false;
                    for (int t = 0; !bFound && t < iCount; t++)
                    {
                        if (m_aPlayers[t].GetMatchScore() == m_iMaxScore)
                        {
                             bFound = true;
                             m_eStatus = ELevelStatus.STATUS_FINISHED;
                             m_World.DeleteDynamicSceneObject(m_Flag);
                        }
                    }
                }
            }
        }

        private void UpdateProjectiles()
        {
            // Manage projectiles
            Projectile projectile = null;
            // Each active projectile is tested in turn. It stops on unwalkable ground, on meeting
            // another player's projectile, or on hitting a player who can act.
            for (int t = 0; t < m_iMaxProjectiles; t++)
            {
                bool bStop = false;
                projectile = m_aProjectiles[t];
                if (projectile.IsActive())
                {
                    // Check walk collision
                    if (!CanWalk(projectile.m_v3fPosition.X, projectile.m_v3fPosition.Z))
                    {
                        bStop = true;
                    }
                    else
                    {
                        Projectile targetProjectile = null;
                        // Check projectile collision
                        for (int i = t; !bStop && i < m_iMaxProjectiles; i++)
                        {
                            targetProjectile = m_aProjectiles[i];
                            if (targetProjectile.IsActive() && projectile.GetGamerId() != targetProjectile.GetGamerId())
                            {
                                float fDistance = Vector3.Distance(projectile.m_v3fPosition, targetProjectile.m_v3fPosition);
                                if (fDistance < 5.0f)
                                {
                                    bStop = true;
                                    m_World.DeleteDynamicSceneObject(targetProjectile);
                                    m_aProjectiles[i].SetInactive();
                                }
                            }
                        }
                        // If we didn't found any match, let's check player collisions
                        if (!bStop)
                        {
                            int iCount = m_aPlayers.Count;
                            for (int i = 0; !bStop && i < iCount; i++)
                            {
                                Player player = m_aPlayers[i];
                                // A projectile never hits the player who launched it.
                                if (projectile.GetGamerId() != player.GetGamerId())
                                {
                                    float fDistance = Vector3.Distance(projectile.m_v3fPosition, player.GetPosition());
                                    // Within 7 units, a player who can act is hit and stops the
                                    // projectile. A player who can't act lets it pass, but still
                                    // drops the flag if carrying it.
                                    if (fDistance < 7.0f)
                                    {
                                        if (player.CanDoActions())
                                        {
                                            bStop = true;
                                            m_SoundBank.PlayCue("Fall");
                                            player.Hit();
                                        }
                                        // Hit flag
                                        if (player.HasFlag())
                                        {
                                            DropFlag(player);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Stopped projectiles leave the world and free their slot; the rest are
                    // snapped to the terrain height at their X and Z.
                    if (bStop)
                    {
                        // Remove active projectile
                        m_World.DeleteDynamicSceneObject(projectile);
                        m_aProjectiles[t].SetInactive();
                     }
                     else
                     {
                         // Move it through terrain
                         projectile.m_v3fPosition.Y = GetHeight(projectile.m_v3fPosition.X, projectile.m_v3fPosition.Z);
                     }
                }
            }
        }

        /// <summary>
        /// Returns 0 while the match isn't finished or when no player's score equals the maximum;
        /// otherwise returns the first such player's id.
        /// </summary>
        public byte GetWinnerGamerId()
        {
            byte gamerId = 0;
            // Return the player that got enough scores
            if (m_eStatus == ELevelStatus.STATUS_FINISHED)
            {
                int iCount = m_aPlayers.Count;
                bool bFound = false;
                for (int t = 0; !bFound && t < iCount ; t++)
                {
                    if (m_aPlayers[t].GetMatchScore() == m_iMaxScore )
                    {
                        gamerId = m_aPlayers[t].GetGamerId();
                        bFound = true;
                    }
                }
            }
            return gamerId;
        }

        /// <summary>
        /// Order matters: players update first, so launches and drop requests take effect before
        /// scores, projectile collisions and flag pickup are checked in the same frame.
        /// </summary>
        public void Update(float fElapsedSec, bool bIsHost)
        {
            // Player update 
            UpdatePlayers(fElapsedSec, bIsHost);

            if(m_eStatus == ELevelStatus.STATUS_PLAYING)
            {
                // Manage server and client logic
                UpdateScores(bIsHost);

                // Only manage around server
                if (bIsHost)
                {
                    // Manage level objects
                    UpdateProjectiles();
                    CheckForFlag();
                }

                // On host and clients alike, a loose flag that is less than 3 units above the
                // terrain is lifted to that level and stopped. This ends a dropped flag's fall and
                // leaves it where CheckForFlag can pick it up.
                if (m_Flag.GetParent() == null)
                {
                    float fFlagHeight = GetHeight(m_Flag.m_v3fPosition.X, m_Flag.m_v3fPosition.Z) + 3.0f;
                    if (m_Flag.m_v3fPosition.Y < fFlagHeight)
                    {
                        m_Flag.m_v3fPosition.Y = fFlagHeight;
                        m_Flag.m_v3fVelocity = Vector3.Zero;
                        m_Flag.m_v3fAcceleration = Vector3.Zero;
                    }
                }
            }
        }
    }
}
