using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace TalbeNor
{
	/// <summary>
	/// This class inplements the base framework for Network ninja
	/// </summary>
	class GameMode
	{
		// Network
		NetworkSession m_NetworkSession;
		
		PacketWriter m_PacketWriter;	// Use to send out network packets
		PacketReader m_PacketReader;	

		// Game
        Game m_Game;
		ContentManager m_Content;
        GraphicsDeviceManager m_Graphics;
		Random m_Random;
        Viewport m_Viewport;

		SoundBank m_SoundBank;

		// Game
		SpriteFont m_GameFont;
		SpriteFont m_GameFontSmall;
		Texture2D m_SafeRect;
		Texture2D m_EndLogo;
		Texture2D m_Table;
		
		World m_World;
		Level m_Level;

		public bool m_bShowGUI;
		ScreenManager m_ScreenManager;

		float m_fFinishAnimationChange;
		bool m_bShowSafeRect;

		public GameMode()
		{
			m_ScreenManager = null;

			m_Game = null;
			m_Graphics = null;
			m_Random = null;
			m_Content = null;
			m_GameFont = null;
			m_GameFontSmall = null;
			m_SoundBank = null;

			m_World = null;
			m_Level = null;
			
			m_Viewport = new Viewport();
			
			m_bShowGUI = true;

			// Network
			m_NetworkSession = null;
			m_PacketWriter = null;
			m_PacketReader = null;

			m_fFinishAnimationChange = 0.0f;
			m_bShowSafeRect = false;

			m_EndLogo = null;
			m_Table = null;
		}

        /// <summary>
        /// Initialize class
        /// </summary>
		public virtual bool Init(ScreenManager screenManager, Game game, NetworkSession networkSession, GraphicsDeviceManager graphics, SoundBank soundBank)
		{
			bool bRes = true;

			m_ScreenManager = screenManager;

			m_Game = game;
			m_Graphics = graphics;
			m_Random = new Random();
			m_Content = new ContentManager(m_Game.Content.ServiceProvider);
			m_Content.RootDirectory = m_Game.Content.RootDirectory;

			// Network
			m_NetworkSession = networkSession;
			m_PacketReader = new PacketReader(2048);
			m_PacketWriter = new PacketWriter(2048);

			m_SoundBank = soundBank;
						
			// Load graphic resources
			m_Viewport = m_Graphics.GraphicsDevice.Viewport;

			m_GameFont = m_Content.Load<SpriteFont>("Fonts\\FontGame");
			m_GameFontSmall = m_Content.Load<SpriteFont>("Fonts\\FontGameSmall");
			m_SafeRect = m_Content.Load<Texture2D>("Images\\gradient");
			m_EndLogo = m_Content.Load<Texture2D>("Images\\EndScreen_Logo");
			m_Table   = m_Content.Load<Texture2D>("Images\\ScoresBackground");

			m_World = new World(m_Game, m_Content, m_Graphics, true);
			
			m_Level = new Level();
			// Session property 0 is the level type and property 1 is passed on to Level.Init; both
			// must be set by whoever created the session.
			m_Level.Init(m_World, (ELevelType)networkSession.SessionProperties[0].Value, networkSession.SessionProperties[1].Value, m_SoundBank);

			// Populate our local player list with all network gamers, wich will get updated shortly afterwards
			List<NetworkGamer> playerList = new List<NetworkGamer>();

			// Add all networkGamers coming from network, sorting by the network ID
			foreach(NetworkGamer networkGamer in m_NetworkSession.AllGamers)
			{
				// Insertion sort by NetworkGamer.Id so every machine builds the same player order,
				// and so the same "dummy_Home" index and HUD corner for each gamer. Example: ids
				// 5, 2, 9 give the order 2, 5, 9.
				int nPlayerCount = playerList.Count;
				bool bHasAdded = false;
				int nPos = 0;

				if(nPlayerCount > 0)
				{
					while(!bHasAdded && nPos < nPlayerCount)
					{
						if(networkGamer.Id < playerList[nPos].Id)
						{
							playerList.Insert(nPos,networkGamer);
							bHasAdded = true;
						}
						nPos++;
					}
				}

				// Default, add player at the end
				if(!bHasAdded)
				{
					playerList.Add(networkGamer);
				}
			}

			// Create player objects
			for(int i=0; i < playerList.Count;i++)
			{
				NetworkGamer networkGamer = playerList[i];

				Player player = new Player();
				// Start positions come from scene dummies "dummy_Home0" and up by sorted index, so
				// the scene needs one dummy per possible player.
				Vector3 v3fStartPosition = m_World.GetScene().GetDummyPosition("dummy_Home"+i);
				player.Init(networkGamer.Id, networkGamer.Gamertag, null, m_World, m_Level, v3fStartPosition);
				m_Level.AddPlayer(player);

				// Set this player as local if wanted
				foreach(LocalNetworkGamer localGamer in m_NetworkSession.LocalGamers)
				{
					if(networkGamer.Id == localGamer.Id)
					{
						player.m_PlayerIndex = localGamer.SignedInGamer.PlayerIndex;
						player.m_bIsLocal = true;
					}
				}
			}


			m_World.GetActiveCamera().SetUpVector(-Vector3.UnitZ);
			m_World.GetActiveCamera().SetSpeed(1.0f);

			CreateRandomAvatars();
							
			return bRes;
		}

        /// <summary>
        /// Called when gamemode is being destroyed
        /// </summary>
		public virtual void End()
		{
			StopVibrations();

			m_Level.End();
			
			m_World.End();

			// Unload/Destroy resources
            m_Content.Unload();
            m_Content.Dispose();
		}

		/// <summary>
		/// Restart the current level
		/// </summary>
		public virtual bool RestartLevel()
		{
			return true;
		}

		public ELevelType GetLevelType()
		{
			return m_Level.GetLevelType();
		}

		/// <summary>
		/// Return true when game is finished
		/// </summary>
		public bool IsGameFinished()
		{
			return m_Level.GetStatus() == ELevelStatus.STATUS_FINISHED;
		}

		/// <summary>
		/// Return true when this gamemode is disconnected from network
		/// </summary>
		public virtual bool IsDisconnected()
		{
			return m_NetworkSession == null;
		}

		public virtual void StopVibrations()
		{
			if(m_NetworkSession != null && !m_NetworkSession.IsDisposed)
			{
				foreach(LocalNetworkGamer localGamer in m_NetworkSession.LocalGamers)
				{
					GamePad.SetVibration(localGamer.SignedInGamer.PlayerIndex, 0.0f, 0.0f);
				}
			}
		}

		public virtual void UpdateVibrations(float fElapsedSec)
		{
		}

		/// <summary>
		/// Create the same set of random avatars for all the clients
		/// </summary>
		private void CreateRandomAvatars()
		{
			AvatarBodyType bodyType = AvatarBodyType.Female;

			// Create the crowd avatars
			for (int i = 0; i <  5; i++)
			{
				AvatarDescription avatarDescription =  AvatarDescription.CreateRandom(bodyType);
				
				Avatar avatar = m_World.AddAvatar( avatarDescription );
				avatar.SetVisible(false);
				avatar.m_fScale = 5.0f;
				avatar.m_v3fPosition = m_World.GetScene().GetDummyPosition("dummy_fan"+i);

				Vector3 v3fEndPoint = m_World.GetScene().GetDummyPosition("dummy_playerfinish");

				Vector3 velocity = v3fEndPoint - avatar.m_v3fPosition;
				velocity.Normalize();
				
				// Turns the direction toward the finish dummy into a yaw in degrees. Example: a
				// direction along +X gives atan2 0, so -0 + 90 = 90 degrees.
				float angle = (float)Math.Atan2(velocity.Z, velocity.X);
				angle = -MathHelper.ToDegrees(angle) + 90;
				avatar.SetRotation(Vector3.UnitY * angle);

				// A random start time in the clap cycle keeps the crowd from clapping in unison.
				avatar.SetAnimation(EAnimationType.Clap, (float)m_Random.NextDouble() * avatar.GetAnimationLength(EAnimationType.Clap));
			}
		}

		/// <summary>
		/// Sets the Avatar displayed alongside the Gamertag of each active gamer
		/// </summary>
		private bool SetGamerAvatar(byte gamerId, AvatarDescription avatarDescription)
		{
			Player player = m_Level.GetPlayer(gamerId);

			bool bFoundGamer = player != null;

			if(bFoundGamer)
			{
				player.SetGamerAvatar(avatarDescription);
			}

			return bFoundGamer;
		}

		/// <summary>
		/// Update hiscores for all not-guest users
		/// </summary>
		private void UpdateHiscores()
		{
			// Get winner player
			Player winnerPlayer = m_Level.GetPlayer(m_Level.GetWinnerGamerId());

			// Hiscores are only recorded in player-match sessions and never for guests.
			if(m_NetworkSession.SessionType == NetworkSessionType.PlayerMatch)
			{
				// Update highscore tables for all not-guest players
				foreach(NetworkGamer gamer in m_NetworkSession.AllGamers)
				{
					if(gamer != null && !gamer.IsGuest)
					{
						string strGamerTag = gamer.Gamertag;
						Player player = m_Level.GetPlayer(gamer.Id);

						if(player != null)
						{
							// Assumes the winner id resolves to a player; that player gets the win
							// marked in the hiscore table.
							bool bIsWinner = gamer.Id == winnerPlayer.GetGamerId();
							HighscoreComponent.Global.SetNewScore(gamer.Gamertag, player.GetMatchScore(), bIsWinner);
						}
					}
				}
			}
		}

		/// <summary>
		/// Prepares the ending scene
		/// </summary>		
		public void SetupFinalScene()
		{
			StopVibrations();
			
			UpdateHiscores();

			m_Level.ClearProjectileList();
			m_Level.ClearFlyers();

			Player winnerPlayer = m_Level.GetPlayer( m_Level.GetWinnerGamerId() );

			// Show all crowd avatars (they might have been hidden)
			List<Avatar> avatarList = m_World.GetAvatarList();
			int nAvatarCount = avatarList.Count;
			for(int i=0;i<nAvatarCount;i++)
			{
				avatarList[i].SetVisible(true);
			}

			// Hide all players except the winner
			List<Player> playerList =  m_Level.GetPlayerList();
			foreach(Player player in playerList)
			{
				// Players are compared by reference, so only the exact winner object stays
				// visible.
				if(player != winnerPlayer)
				{
					player.GetAvatar().SetVisible(false);
				}
			}

			winnerPlayer.SetPosition(m_World.GetScene().GetDummyPosition("dummy_playerfinish"));
			winnerPlayer.GetAvatar().SetAnimation(EAnimationType.Celebration);
			winnerPlayer.GetAvatar().m_fScale = 5.0f;

			m_World.SetActiveCamera(m_World.GetCameraByName("finish"));
			
			MediaPlayer.Stop();

			m_SoundBank.PlayCue("Whistle_long");
		}

        /// <summary>
        /// The gameMode update code here
        /// </summary>
		public virtual void Update(float fElapsedSec)
		{								
			m_World.Update(fElapsedSec);

			// Update network session state
			bool bIsHost = m_NetworkSession.IsHost;

			m_Level.Update(fElapsedSec,bIsHost);

			// At the end of the game, set flag to camera and animate characters
			if(m_Level.GetStatus() == ELevelStatus.STATUS_FINISHED)
			{
				StopVibrations();

				// The finish camera's name marks that the final scene is already set up, so
				// SetupFinalScene runs only once.
				if(m_World.GetActiveCamera().m_sName != "finish")
				{
					SetupFinalScene();
				}
				else
				{
					// If already at the final camera, animate avatars
					List<Avatar> avatarlist = m_World.GetAvatarList();

					m_fFinishAnimationChange += fElapsedSec;
					// Once the end scene is up, every second one random crowd avatar picks a new
					// animation, Celebration or Clap, since the upper bound of Next is exclusive.
					if(m_fFinishAnimationChange > 1.0f)
					{
						m_fFinishAnimationChange = 0.0f;
						
						int nAvatar = m_Random.Next(avatarlist.Count);
						avatarlist[nAvatar].SetAnimation((EAnimationType)m_Random.Next((int)EAnimationType.Celebration,(int)EAnimationType.Laugh));
					}
				}
			}


			// Guarded because the session may already be disposed when the game ends or players
			// leave.
			if(m_NetworkSession != null && !m_NetworkSession.IsDisposed)
			{
				// Update network session (will handle game state updates)
				UpdateNetworkSession(fElapsedSec);
			}
		}

		/// <summary>
		/// Updates the Avatar displayed alongside the Gamertag of each active gamer
		/// </summary>
		public void  UpdateAvatarDescriptions()
		{
			foreach (NetworkGamer networkGamer in m_NetworkSession.AllGamers)
			{
				AvatarDescription avatarDescription = networkGamer.Tag as AvatarDescription;

				if (avatarDescription != null)
				{
					SetGamerAvatar(networkGamer.Id, avatarDescription);
				}
			}
		}

		/// <summary>
		/// Update network session, and all related network operations (Send states, receive input...)
		/// </summary>
		public void UpdateNetworkSession(float fElapsedSec)
		{
			// Update our local avatar descriptions, until everyone on the network has the full details
			if(!m_Level.ArePlayersReady())
			{
				UpdateAvatarDescriptions();
			}

			foreach (LocalNetworkGamer localGamer in m_NetworkSession.LocalGamers)
			{
				UpdateLocalGamer(localGamer);
			}

			if (m_NetworkSession.IsHost)
			{
				UpdateServer(fElapsedSec);
			}


			// Session.Update runs after all writes this frame so queued packets go out, and before
			// the reads so newly arrived data is available.
			m_NetworkSession.Update();

			// return if we are disconnected from the network
			if(m_NetworkSession == null)
				return;
			
			// Read networkd session data packets for this frame
			foreach (LocalNetworkGamer localGamer in m_NetworkSession.LocalGamers)
			{
				if(m_NetworkSession.IsHost)
				{
					ServerReadInputFromClients(localGamer);
				}
				else
				{
					// Update game state from server (We do not need to send inputs from server)
					if(m_Level.GetStatus() == ELevelStatus.STATUS_PLAYING)
					{
						ClientReadGameStateFromServer(localGamer);
					}
				}	                
			}
		}

		/// <summary>
		/// Update local gamers on the gamelogic, prepare packet datas for sending
		/// </summary>
        void UpdateLocalGamer(LocalNetworkGamer gamer)
        {	
			Player player = m_Level.GetPlayer(gamer.Id);
				
			if(!player.m_bGamerAvatarLoaded)
			{
				player.SetGamerAvatar(gamer.SignedInGamer.Avatar);
			}
			
			// Send packets to server
            if(!m_NetworkSession.IsHost)
			{
				// Send player id
				m_PacketWriter.Write(player.GetGamerId());

				// Send avatar description if wanted
				m_PacketWriter.Write(!player.m_bGamerAvatarSent);

				if(!player.m_bGamerAvatarSent)
				{
					// The length goes before the bytes so the host can bound-check it before
					// calling ReadBytes.
					m_PacketWriter.Write(gamer.SignedInGamer.Avatar.Description.Length);
					m_PacketWriter.Write(gamer.SignedInGamer.Avatar.Description);
					// Marked as sent after one write, so later packets carry only the false flag.
					player.m_bGamerAvatarSent = true;
				}

				// Send vector position
				m_PacketWriter.Write(player.m_v2fMovementInput);

				// Send boolean letting server know if we launched a projectile
				m_PacketWriter.Write(player.m_bLaunchProjectile);

				// Let the server know if we want to drop flag (Dash !!!)
				m_PacketWriter.Write(player.m_bDropFlag);

				// Send packet to server
				gamer.SendData(m_PacketWriter, SendDataOptions.InOrder, m_NetworkSession.Host);
			}

		}

		/// <summary>
		/// Update game state and write packets to be sent over the network
		/// </summary>
        void UpdateServer(float fElapsedSec)
        {
			// Send number of gamers
			m_PacketWriter.Write(m_NetworkSession.AllGamers.Count);

			// Write new score flag
			m_PacketWriter.Write(m_Level.m_bNewScoreFromServer);

            // Write player states
			foreach (NetworkGamer gamer in m_NetworkSession.AllGamers)
            {
				Player player = m_Level.GetPlayer(gamer.Id);

				// Write player id
				m_PacketWriter.Write(player.GetGamerId());

				// Send avatar description to all clients
				// Send if server has not sent it yet, and has it
				bool bMustSend = !player.m_bGamerAvatarSent && player.m_bGamerAvatarLoaded;
				m_PacketWriter.Write(bMustSend);

				if(bMustSend)
				{
					m_PacketWriter.Write(player.GetAvatar().GetAvatarDescription().Description.Length);
					m_PacketWriter.Write(player.GetAvatar().GetAvatarDescription().Description);
					player.m_bGamerAvatarSent = true;
				}

				// Write player position
                m_PacketWriter.Write(player.GetPosition());

				// Write player rotation
				m_PacketWriter.Write(player.GetRotation());
				
				// Write Flag state
				m_PacketWriter.Write(player.HasFlag());

				// Write player can do actions state
				m_PacketWriter.Write(player.CanDoActions());

				m_PacketWriter.Write(player.GetMatchScore());
				m_PacketWriter.Write(player.m_bProjectileLaunchedFromServer);
				m_PacketWriter.Write(player.m_bIsMovingFromServer);
            }

			// Write projectile states
			Projectile[] projectileList = m_Level.GetProjectileList();

			// The count must equal the number of records written below, which only cover
			// projectiles where IsActive is true; the client reads exactly this many records.
			m_PacketWriter.Write(m_Level.GetNumActiveProjectiles());
			foreach(Projectile projectile in projectileList)
			{
				if(projectile.IsActive())
				{
					m_PacketWriter.Write(projectile.GetGamerId());
					m_PacketWriter.Write(projectile.m_v3fPosition);
					m_PacketWriter.Write(projectile.m_v3fRotation);
					m_PacketWriter.Write(projectile.m_v3fVelocity);
					m_PacketWriter.Write(projectile.m_v3fAcceleration);
				}
			}

			// Send game state packets to all clients
			LocalNetworkGamer server = (LocalNetworkGamer)m_NetworkSession.Host;
			server.SendData(m_PacketWriter, SendDataOptions.InOrder);
        }

		/// <summary>
		/// Read input from clients only (server does not send packets to itself => localgamer = server)
		/// </summary>
		void ServerReadInputFromClients(LocalNetworkGamer gamer)
		{
			// Keep reading packets until we have read all the packets that are available.
			while (gamer.IsDataAvailable)
            {
				// Any malformed packet throws partway through reading; the empty catch skips the
				// remainder of that packet and the loop moves on to the next one.
				try
				{
					NetworkGamer sendingGamer;
					gamer.ReceiveData(m_PacketReader, out sendingGamer);

					
					// Read player id from packet, the input always applies to the gamer that sent it
					byte playerId = m_PacketReader.ReadByte();
					Player player = m_Level.GetPlayer(sendingGamer.Id);


					// Read avatar description if flag is set
					bool bHasAvatar = m_PacketReader.ReadBoolean();
					if(bHasAvatar)
					{
						int nByteLen = m_PacketReader.ReadInt32();
						// The length prefix comes from the sender, so it is checked against the
						// bytes actually left in this packet before reading; a negative or
						// oversized value throws and the catch below drops the rest of this
						// packet.
						if(nByteLen < 0 || nByteLen > m_PacketReader.Length - m_PacketReader.Position)
						{
							throw new InvalidOperationException("Invalid avatar description length");
						}
						byte[] bytes = m_PacketReader.ReadBytes(nByteLen);

						// Local gamers already set their own avatar in UpdateLocalGamer, and an
						// avatar already loaded is never replaced, so the bytes are read but
						// discarded in those cases.
						if(!sendingGamer.IsLocal && !player.m_bGamerAvatarLoaded)
						{
							AvatarDescription avatarDescription = new AvatarDescription(bytes);
							player.SetGamerAvatar(avatarDescription);
						}
					}

					// Read Movement
					Vector2 v2fMovement = m_PacketReader.ReadVector2();
					bool    bLaunchProjectile = m_PacketReader.ReadBoolean();
					bool    bDropFlag = m_PacketReader.ReadBoolean();

					// Since we are also directly updating our local player at the end of UpdateLocalGamer, 
					//   we just ignore the input packets from local gamers
					if(!sendingGamer.IsLocal)
					{
						player.m_v2fMovementInput = v2fMovement;

						// Projectile
						player.m_bLaunchProjectile = bLaunchProjectile;
						player.m_bDropFlag = bDropFlag;
					}
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Read game state packets from server and update local players / Level
		/// </summary>
		void ClientReadGameStateFromServer(LocalNetworkGamer gamer)
		{
			// Keep reading packets until we have read all the packets that are available.
			while (gamer.IsDataAvailable)
            {
				try
				{
					NetworkGamer sendingGamer;
					gamer.ReceiveData(m_PacketReader, out sendingGamer);
					
					// The packet layout must match UpdateServer field for field: gamer count,
					// new-score flag, then per gamer id, avatar flag with optional length and
					// bytes, position, rotation, flag, can-act, score, launched, moving, then
					// projectile count and projectile records. Any change on one side must be
					// mirrored here.
					int nPlayerCount = m_PacketReader.ReadInt32();

					bool bMustClearProjectileList = m_PacketReader.ReadBoolean();

					// Iterate until we have read all packet data
					while (m_PacketReader.Position < m_PacketReader.Length)
					{
						// Iterate for each gamer
						for(int i=0;i<nPlayerCount;i++)
						{
							// Read player id from packet
							byte playerId = m_PacketReader.ReadByte();

							// Get current sending gamer from network session list, and correlate (by Id) with the sender
							NetworkGamer gamerInList = m_NetworkSession.FindGamerById(playerId);

							// An id the session no longer knows skips the rest of that gamer's
							// fields, so the reader falls out of step with the layout; later reads
							// then come from the wrong offsets until an exception ends this
							// packet.
							if (gamerInList != null)
							{						
								Player player = m_Level.GetPlayer(playerId);

								// Read avatar description if flag is set
								bool bHasAvatar = m_PacketReader.ReadBoolean();
								if(bHasAvatar)
								{
									int nByteLen = m_PacketReader.ReadInt32();
									// Same bound check as on the host: the declared avatar length
									// must fit in what remains of the packet, otherwise the
									// exception abandons this packet and the next available one is
									// read.
									if(nByteLen < 0 || nByteLen > m_PacketReader.Length - m_PacketReader.Position)
									{
										throw new InvalidOperationException("Invalid avatar description length");
									}
									byte[] bytes = m_PacketReader.ReadBytes(nByteLen);

									if(!player.m_bGamerAvatarLoaded)
									{
										AvatarDescription avatarDescription = new AvatarDescription(bytes);
										player.SetGamerAvatar(avatarDescription);
									}
								}

								// Read vector position from packet
								Vector3 v3fPosition = m_PacketReader.ReadVector3();
								Vector3 v3fRotation = m_PacketReader.ReadVector3();
							
								// Read tie flag
								bool    bHasFlag = m_PacketReader.ReadBoolean();
								bool    bCanDoActions = m_PacketReader.ReadBoolean();
								int     nMatchScore = m_PacketReader.ReadInt32();
								
								bool    bProjectileLaunched  = m_PacketReader.ReadBoolean();
								
								bool	bIsMoving =	m_PacketReader.ReadBoolean();

								// Update player position and state depending on the server
								// If it's a new position, then the interpolation will do its job from here
								player.m_bIsMovingFromServer = bIsMoving;
								player.m_v3fNewPosFromServer = v3fPosition;
								player.SetRotation(v3fRotation);

								// If server have flag, but player don't and asked for it
								if(bHasFlag)
								{
									if(!player.HasFlag())
									{
										m_Level.PickFlag(player);
									}
								}
								else 
								{
									// If player had and had released it previously
									m_Level.DropFlag(player);
								}
							
								// Set Animation, vibrations...
								if(!bCanDoActions)
								{
									// Tell client to vibrate with some strenght
									// We only vibrate if the fall has a small amount of animation left...

									if(player.m_bIsLocal)
									{
										float fForce = 0.0f;
										// If still offensive
										if(!player.CanDoActions() && player.GetAvatar().GetCurrentAnimationTime() < player.GetAvatar().GetAnimationLength(EAnimationType.Fall)/2)
										{
											// Tune this to set the vibration amount just when hit
											fForce = 0.2f;
										}

										GamePad.SetVibration(player.m_PlayerIndex, fForce, fForce);
									}

									// The host says this player cannot act but the local copy
									// still can, which means the hit just happened; the fall is
									// started once, and later packets find CanDoActions already
									// false.
									if(player.CanDoActions())
									{
										// Play Hit Sound
										m_SoundBank.PlayCue("Fall");

										// Animate the hit
										player.Hit();
									}
								}
								else
								{	
									// Single a launch or not
									if(player.m_bIsLocal)
										GamePad.SetVibration(player.m_PlayerIndex, 0.0f, 0.0f);

									if(bProjectileLaunched)
									{
										// Play launch sound only when just launched
										m_SoundBank.PlayCue("Launch");

										// Animate the player
										player.GetAvatar().SetAnimation(EAnimationType.Launch);
									}
								}

								// If new score
								int nLastScore = player.GetMatchScore();

								// Scores only move upward on clients, so the whistle plays once
								// per increase and a stale or reordered lower value is ignored.
								if(nMatchScore > nLastScore)
								{
									m_SoundBank.PlayCue("Whistle_short");
									player.SetMatchScore(nMatchScore);
								}
							}
						}

						if(bMustClearProjectileList)
						{
							m_Level.NewScore();
						}
						

						// Clear local projectiles list if sent
						if(!m_NetworkSession.IsHost)
						{
							// Projectiles are rebuilt from scratch every packet: the list is
							// cleared and refilled with exactly the active projectiles the host
							// sent.
							m_Level.ClearProjectileList();
						}

						// Read projectile states from server
						int nProjectileCount = m_PacketReader.ReadInt32();

						for(int i=0;i<nProjectileCount;i++)
						{
							// Read player id from packet
							byte playerId = m_PacketReader.ReadByte();

							// Read vector state from packet
							Vector3 v3fPosition =		m_PacketReader.ReadVector3();
							Vector3 v3fRotation =		m_PacketReader.ReadVector3();
							Vector3 v3fVelocity =		m_PacketReader.ReadVector3();
							Vector3 v3fAcceleration =	m_PacketReader.ReadVector3();

							// Update only if not server (all clients in this block are non-server)
							if(!m_NetworkSession.IsHost)
							{
								// Get current sending gamer from network session list, and correlate (by Id) with the sender
								NetworkGamer gamerInList = m_NetworkSession.FindGamerById(playerId);

								if (gamerInList != null)
								{						
									Player player = m_Level.GetPlayer(playerId);

									if(player != null)
									{
										// The second argument marks the projectile as coming from
										// the network; its state is then overwritten with the
										// host's values so clients never simulate their own launch
										// point.
										Projectile projectile = m_Level.AddProjectile(player, true);

										// Update projectile state
										if(projectile != null)
										{

											projectile.m_v3fPosition = v3fPosition;
											projectile.m_v3fRotation = v3fRotation;
											projectile.m_v3fVelocity = v3fVelocity;
											projectile.m_v3fAcceleration = v3fAcceleration;
										}
									}
								}
							}// end if !server


						}// end for nCount.. projectiles

					}// end for nCount.. active gamers
				}
				catch
				{}
			}
		}

        /// <summary>
        /// Handles input for the level.
        /// </summary>
        public void HandleInput(InputState input)
        {
			// Check for pressed buttons, and send them via network
			foreach(LocalNetworkGamer localGamer in m_NetworkSession.LocalGamers)
			{
				int					nCurrentPlayerIndex = (int)localGamer.SignedInGamer.PlayerIndex;
				Player				currentPlayer = m_Level.GetPlayer(localGamer.Id);

				GamePadState		gamePadState = input.CurrentGamePadStates[nCurrentPlayerIndex];

				Vector2 v2fMovementDir = Vector2.Zero;
				// Placeholder value that every path below overwrites, either with stick input or
				// with zero.
				currentPlayer.m_v2fMovementInput = Vector2.One * 100.0f;

				if(m_Level.GetStatus() == ELevelStatus.STATUS_PLAYING && currentPlayer.CanDoActions())
				{
					// Move thumb stick to move analog
					// Read the input from the calculated thumbstick position
					Vector2 v2fThumbLeft = gamePadState.ThumbSticks.Left;

					v2fMovementDir.X += v2fThumbLeft.X;
					// Stick Y is positive upward while the world movement axis points the other
					// way, so it is negated.
					v2fMovementDir.Y -= v2fThumbLeft.Y;

					// Normalized only above length 1, so partial stick input keeps its size while
					// diagonals do not go faster.
					if(v2fMovementDir.Length() > 1.0f)
					{
						v2fMovementDir.Normalize();
					}

					if(currentPlayer.HasFlag())
					{
						// A player carrying the flag moves at 75% speed.
						currentPlayer.m_v2fMovementInput = v2fMovementDir * 0.75f;
					}
					else
					{
						currentPlayer.m_v2fMovementInput = v2fMovementDir;
					}

					// Launch projectile with A
					currentPlayer.m_bLaunchProjectile = false;
					PlayerIndex outPlayerIndex;

					// The press must come from this gamer's own pad, otherwise any controller
					// could fire for every local player.
					if(input.IsNewButtonPress(Buttons.A,null,out outPlayerIndex) && localGamer.SignedInGamer.PlayerIndex == outPlayerIndex)
					{
						// No launching while carrying the flag, and only when CanLaunch allows it.
						if(!currentPlayer.HasFlag() && currentPlayer.CanLaunch())
						{
							m_SoundBank.PlayCue("Launch");
							currentPlayer.m_bLaunchProjectile = true;
						}
					}// end pressedA
				}
				else
				{
					// Stop player
					currentPlayer.m_v2fMovementInput = Vector2.Zero;
				}
			} // end for each local gamer
			
		}     

		/// <summary>
		/// Draw this gamemode to screen
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			m_World.Draw(gameTime);

			spriteBatch.Begin();


			// During play the HUD shows live scores; once the level is finished the hiscore table
			// replaces it.
			if(m_Level.GetStatus() != ELevelStatus.STATUS_FINISHED)
			{
				// The pause menu clears m_bShowGUI, so the HUD is hidden while paused.
				if(m_bShowGUI)
				{
					DrawGUI(spriteBatch);
				}
			}
			else
			{
				DrawHiScores(spriteBatch);
			}

			spriteBatch.End();
		}

		/// <summary>
		/// Draw GUI elements, render player scores and names.
		/// </summary>
		private void DrawGUI(SpriteBatch spriteBatch)
		{
			Rectangle safeArea = m_Viewport.TitleSafeArea;

			string strName;

			//
			// Draw players
			//
			List<Player> playerList = m_Level.GetPlayerList();
			int nPlayerCount = playerList.Count;

			Vector2 v2fPosition = Vector2.Zero;

			Color c = new Color(0, 180, 180);

			int nMatchScore = 0;

			// Top left
			if(nPlayerCount > 0)
			{
				Player player = playerList[0];

				NetworkGamer networkGamer = m_NetworkSession.FindGamerById( player.GetGamerId() );
				strName = (networkGamer != null) ? networkGamer .Gamertag : "Unknown";

				v2fPosition.X = safeArea.Left;
				v2fPosition.Y = safeArea.Top; 
				
				// Draw shadow
				spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

				// Overlay text
				spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);

				nMatchScore = player.GetMatchScore();
				strName = nMatchScore.ToString() + " / " + m_Level.GetMaxScore();

				v2fPosition.Y += 40.0f;

				// Draw shadow
				spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

				// Overlay text
				spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);

									
				// Bottom right
				if(nPlayerCount > 1)
				{
					player = playerList[1];

					networkGamer = m_NetworkSession.FindGamerById( player.GetGamerId());
					strName = (networkGamer != null) ? networkGamer .Gamertag : "Unknown";

					Vector2 v2fSize = m_GameFont.MeasureString(strName);

					v2fPosition.X = safeArea.Right - v2fSize.X;
					v2fPosition.Y = safeArea.Bottom - 40; 
					
					// Draw shadow
					spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

					// Overlay text
					spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);

					nMatchScore = player.GetMatchScore();
					strName = nMatchScore.ToString() + " / " + m_Level.GetMaxScore();

					v2fSize = m_GameFont.MeasureString(strName);

					v2fPosition.X = safeArea.Right - v2fSize.X;
					v2fPosition.Y -= 40.0f;

					// Draw shadow
					spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

					// Overlay text
					spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);			

								
					// Top right
					if(nPlayerCount > 2)
					{	
						player = playerList[2];

						networkGamer = m_NetworkSession.FindGamerById( player.GetGamerId() );
						strName = (networkGamer != null) ? networkGamer .Gamertag : "Unknown";

						v2fSize = m_GameFont.MeasureString(strName);
						v2fPosition.X = safeArea.Right - v2fSize.X;
						v2fPosition.Y = safeArea.Top; 
					
						// Draw shadow
						spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

						// Overlay text
						spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);

						nMatchScore = player.GetMatchScore();
						strName = nMatchScore.ToString() + " / " + m_Level.GetMaxScore();

						v2fSize = m_GameFont.MeasureString(strName);
						v2fPosition.X = safeArea.Right - v2fSize.X;
						v2fPosition.Y += 40.0f;

						// Draw shadow
						spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

						// Overlay text
						spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);
						
												
						// Bottom left
						if(nPlayerCount > 3)
						{										
							player = playerList[3];

							networkGamer = m_NetworkSession.FindGamerById(player.GetGamerId());
							strName = (networkGamer  != null) ? networkGamer .Gamertag : "Unknown";

							v2fPosition.X = safeArea.Left;
							v2fPosition.Y = safeArea.Bottom - 40; 
					
							// Draw shadow
							spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

							// Overlay text
							spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);

							nMatchScore = player.GetMatchScore();
							strName = nMatchScore.ToString() + " / " + m_Level.GetMaxScore();

							v2fPosition.Y -= 40.0f; 

							// Draw shadow
							spriteBatch.DrawString(m_GameFont, strName, v2fPosition + Vector2.One, Color.Black);

							// Overlay text
							spriteBatch.DrawString(m_GameFont, strName, v2fPosition, c);
						}
					} // nPlayerCount 3

				}// nPlayerCount 2
				
			}// nPlayerCount 1
			  
		}
		
		/// <summary>
		/// Draw the end of game hiscores to screen
		/// </summary>
		private void DrawHiScores(SpriteBatch spriteBatch)
		{
			Rectangle safeArea = m_Viewport.TitleSafeArea;

			// Draw texture centered
			spriteBatch.Draw(	m_EndLogo, 
								new Vector2(safeArea.Center.X - m_EndLogo.Width/2, safeArea.Top - 96), 
								Color.White );

			Color color = Color.White;

			// Outside player matches no hiscores are recorded, so a hint text is shown in place of
			// the table.
			if(m_NetworkSession.SessionType != NetworkSessionType.PlayerMatch)
			{
				// Show info
				float fOffset = 120;

				// On this level the text moves 256 pixels further down, presumably to keep clear
				// of the scene.
				if(m_Level.GetLevelType() == ELevelType.LEVEL_MATTERHORN)
				{
					fOffset += 256;
				}

				string strInfo = "Play LIVE to feel the Spice!";
				Vector2 v2fMeasure = m_GameFont.MeasureString(strInfo);

				// Shadow
				spriteBatch.DrawString(	m_GameFont, 
										strInfo , 
										new Vector2(safeArea.Center.X, safeArea.Top + fOffset) - v2fMeasure/2 + Vector2.One, 
										Color.Black );

				spriteBatch.DrawString(	m_GameFont, 
										strInfo , 
										new Vector2(safeArea.Center.X, safeArea.Top + fOffset) - v2fMeasure/2, 
										color );

				fOffset += 40;

				// Shadow
				strInfo = "Compete with other players online!";
				v2fMeasure = m_GameFont.MeasureString(strInfo);

				spriteBatch.DrawString(	m_GameFont, 
										strInfo , 
										new Vector2(safeArea.Center.X, safeArea.Top + fOffset) - v2fMeasure/2 + Vector2.One, 
										Color.Black );

				spriteBatch.DrawString(	m_GameFont, 
										strInfo , 
										new Vector2(safeArea.Center.X, safeArea.Top + fOffset) - v2fMeasure/2, 
										color );

				// Replace origin of last hiscore table
				v2fMeasure = new Vector2(safeArea.Center.X, safeArea.Center.Y);
			}
			else
			{
				// Draw hiscores at the start position
				Vector2 v2fMeasure = new Vector2(safeArea.Center.X, safeArea.Top + 200);

							
				// Get and draw Hi Scores
				Rectangle tableRect = new Rectangle((int)v2fMeasure.X - 20, (int)v2fMeasure.Y - 20, 540, 340);
				spriteBatch.Draw(	m_Table, 
									tableRect, 
									new Color(Color.White,200) );
				
				// Get hiscore items from service
				Highscore[] highScores = new Highscore[10];
				int nCount = HighscoreComponent.Global.GetHighscores(highScores);

				color = Color.Black;

				// Print header
				//
				spriteBatch.DrawString(	m_GameFontSmall,
										"Player",
										v2fMeasure + Vector2.One,
										Color.White);

				spriteBatch.DrawString(	m_GameFontSmall,
										"Player",
										v2fMeasure,
										color );

				spriteBatch.DrawString(	m_GameFontSmall,
										"Score",
										v2fMeasure + 320 * Vector2.UnitX + Vector2.One,
										Color.White);

				spriteBatch.DrawString(	m_GameFontSmall,
										"Score",
										v2fMeasure + 320 * Vector2.UnitX,
										color );

				spriteBatch.DrawString(	m_GameFontSmall,
										"Wins",
										v2fMeasure + 430 * Vector2.UnitX + Vector2.One,
										Color.White);

				spriteBatch.DrawString(	m_GameFontSmall,
										"Wins",
										v2fMeasure + 430 * Vector2.UnitX,
										color );

			

				v2fMeasure += Vector2.UnitY * 40;

				// Do not use title safe area on 360, just ignore out of bounds scores
				for(int i=0;i<nCount;i++)
				{
					color = Color.White;
					String strGamer = highScores[i].Gamer;

					// If this player is in the current game, show a little sign
					List<Player> playerList = m_Level.GetPlayerList();
					int nListCount = playerList.Count;
					bool bHasFound = false;

					for(int j=0;!bHasFound && j<nListCount;j++)
					{
						if(playerList[j].GetName() == strGamer)
						{
							bHasFound = true;
							color = Color.Gold;
						}
					}

					// Draw gamer name
					spriteBatch.DrawString(	m_GameFontSmall, 
											strGamer, 
											v2fMeasure + Vector2.One, 
											Color.Black );

					spriteBatch.DrawString(	m_GameFontSmall, 
											strGamer, 
											v2fMeasure,
											color );
					
					// Draw score string
					String strScore = highScores[i].Score.ToString();
					// Scores are right-aligned so they end at x = 370 from the table origin; wins
					// end at x = 460.
					float fAlign = 370 - m_GameFontSmall.MeasureString(strScore).X;

					// Draw score
					spriteBatch.DrawString(	m_GameFontSmall, 
											strScore , 
											v2fMeasure + Vector2.UnitX * fAlign + Vector2.One, 
											Color.Black );

					spriteBatch.DrawString(	m_GameFontSmall, 
											strScore , 
											v2fMeasure + Vector2.UnitX * fAlign, 
											color );

					Player player = m_Level.GetPlayerByName(highScores[i].Gamer);
					if(player != null)
					{
						int nRes = player.GetMatchScore();
						// A positive match score is shown as "+N" beside the stored total.
						if(nRes > 0)
						{
							strScore = "+"+nRes.ToString();

							// Draw match score extra points
							spriteBatch.DrawString(	m_GameFontSmall, 
													strScore , 
													v2fMeasure + Vector2.UnitX * 380 + Vector2.One, 
													Color.Black );

							spriteBatch.DrawString(	m_GameFontSmall, 
													strScore , 
													v2fMeasure + Vector2.UnitX * 380, 
													color );
						}
					}

					// Draw wins (Align right)
					strScore = highScores[i].Wins.ToString();
					fAlign = 460 - m_GameFontSmall.MeasureString(strScore).X;

					// Draw wins
					spriteBatch.DrawString(	m_GameFontSmall, 
											strScore , 
											v2fMeasure + Vector2.UnitX * fAlign + Vector2.One, 
											Color.Black );

					spriteBatch.DrawString(	m_GameFontSmall, 
											strScore , 
											v2fMeasure + Vector2.UnitX * fAlign, 
											color );

					// If it's the winner
					if(player != null)
					{
						int nRes = player.GetMatchScore();
						// Reaching the level's max score counts as the win and is shown as "+1"
						// beside the wins.
						if(nRes == m_Level.GetMaxScore())
						{
							strScore = "+1";

							// Draw match win extra point
							spriteBatch.DrawString(	m_GameFontSmall, 
													strScore , 
													v2fMeasure + Vector2.UnitX * 470 + Vector2.One, 
													Color.Black );

							spriteBatch.DrawString(	m_GameFontSmall, 
													strScore , 
													v2fMeasure + Vector2.UnitX * 470, 
													color );
						}
					}
					
					// Next line
					v2fMeasure += Vector2.UnitY * 20;
				}




			}
					
		}

	}// class
} // namespace
