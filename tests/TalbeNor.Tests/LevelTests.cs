/*
 * Steps a level one frame at a time through a LevelFixture to check its rules: terrain height from
 * the heightmap, the walkable area inside the border, projectile flight, hits and cancelling, flag
 * pickup and dropping, scoring at home, the end of a match, and loading each level type. Players
 * are added by gamer id, then placed, turned or given input before Step. The asserts read
 * positions, counts, animations and the cues counted in the output. The distances below follow
 * from the homes at x = -30 and x = 30 and the flag at the origin.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// Level rules on Fiji's placeholder: players at dummy_Home0 (-30, 0, 0) and dummy_Home1
    /// (30, 0, 0), the flag at the origin, a 4-texel black border around the walk map.
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// Rotations are in degrees about Y; zero sends a throw from x = -30 toward +X.
        /// </summary>
        static readonly Vector3 FacingPlusX = Vector3.Zero;
        /// <summary>
        /// Half a turn sends a throw from x = -30 out to the border at -60.
        /// </summary>
        static readonly Vector3 FacingMinusX = Vector3.UnitY * 180.0f;

        [Fact]
        public void HeightsComeFromTheHeightmapAndTheBorderBlocksWalking()
        {
            using (TempFolder content = new TempFolder(true))
            {
                // Red rises by one a column, and by 128 more in the lower half of the rows.
                content.WriteGreyPng(Path.Combine("Models", "Fiji", "Fiji_heightmap.png"), 128, (x, z) => (byte)(x + (z >= 64 ? 128 : 0)));
                using (LevelFixture f = new LevelFixture(content.Path))
                {
                    Level level = f.Level;
                    // World x and z become texels by adding 64, so (-14, -64) is column 50, row 0
                    // and red is 50; height is red times 96/256.
                    Assert.Equal(50 * 96.0f / 256.0f, level.GetHeight(-14, -64));
                    // Column 0, row 74 is in the lower half, so red is 0 + 128.
                    Assert.Equal(128 * 96.0f / 256.0f, level.GetHeight(-64, 10));
                    // 63.5 falls in texel 127 on both axes, so red is 127 + 128 = 255.
                    Assert.Equal(255 * 96.0f / 256.0f, level.GetHeight(63.5f, 63.5f));

                    // With a 4-texel border, texels 4 to 123 are walkable here: -60 is texel 4 and
                    // -60.5 is texel 3.
                    Assert.True(level.CanWalk(-60, 0));
                    Assert.False(level.CanWalk(-60.5f, 0));
                    // 59.9 is still texel 123, while 60 is texel 124, the far border.
                    Assert.True(level.CanWalk(59.9f, 0));
                    Assert.False(level.CanWalk(60, 0));
                    // z has the same border: -61 is texel 3 and 62 is texel 126.
                    Assert.False(level.CanWalk(0, -61));
                    Assert.False(level.CanWalk(10, 62));

                    // A player who moves stands on the terrain.
                    Player player = f.AddPlayer(1);
                    // Full input moves one unit a frame, from -30 to -29, and y takes the
                    // heightmap height at the new spot.
                    player.m_v2fMovementInput = new Vector2(1, 0);
                    f.Step();
                    Assert.Equal(new Vector3(-29, level.GetHeight(-29, 0), 0), player.GetPosition());
                }
            }
        }

        [Fact]
        public void AProjectileFellsThePlayerItReachesWhoDropsTheFlag()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player thrower = f.AddPlayer(1);
                Player carrier = f.AddPlayer(2);
                // At 5 units from the flag the carrier is within pickup range, so this Step hands
                // the flag over.
                carrier.SetPosition(new Vector3(5, 0, 0));
                f.Step();
                Assert.True(carrier.HasFlag());

                // From x = -30 facing +X, the throw heads straight at the carrier 35 units away.
                thrower.SetRotation(FacingPlusX);
                f.Throw(thrower);
                Assert.Equal(1, f.Level.GetNumActiveProjectiles());

                // At 2 units a frame, as the cancelling test shows, 40 frames cover 80 units,
                // enough to reach the carrier; the projectile and its scene object are gone
                // afterwards.
                f.Step(40);
                Assert.Equal(0, f.Level.GetNumActiveProjectiles());
                Assert.Null(f.World.GetDynamicSceneObject("Projectile"));
                Assert.Equal(1, f.Count("cue: Fall"));
                Assert.Equal(EAnimationType.Fall, carrier.GetAvatar().GetAnimationType());
                Assert.True(thrower.CanDoActions());

                // The flag fell from above the carrier and lies 3 units over the ground.
                Assert.False(carrier.HasFlag());
                Assert.Null(f.Flag.GetParent());
                LevelFixture.Near(new Vector3(5, 3, 0), f.Flag.m_v3fPosition);
            }
        }

        [Fact]
        public void ProjectilesOfTwoPlayersCancelWithinFiveUnits()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player west = f.AddPlayer(1);
                Player east = f.AddPlayer(2);
                west.SetRotation(FacingPlusX);
                east.SetRotation(FacingMinusX);
                f.Throw(west, east);

                // 60 units apart, closing by 4 a frame.
                f.Step(13);
                // After 13 frames the gap is 60 - 13 * 4 = 8, above 5, so both projectiles fly on.
                Assert.Equal(2, f.Level.GetNumActiveProjectiles());
                f.Step();
                // The 14th frame brings the gap to 4, and both are removed in the same frame.
                Assert.Equal(0, f.Level.GetNumActiveProjectiles());

                f.Step(30);
                // No Fall in 30 more frames shows that neither projectile reached a player.
                Assert.DoesNotContain("cue: Fall", f.Output);
            }
        }

        [Fact]
        public void AProjectileStopsAtTheBorder()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player thrower = f.AddPlayer(1);
                thrower.SetRotation(FacingMinusX);
                f.Throw(thrower);

                // 15 frames at 2 units a frame take the projectile from -30 to -60, the last
                // walkable texel.
                f.Step(15);
                Projectile projectile = f.Level.GetProjectileList().Single(p => p.IsActive());
                Assert.Equal(-60, projectile.m_v3fPosition.X, 3);
                f.Step();
                // The next frame would put it at -62, inside the border, and it is removed there.
                Assert.Equal(0, f.Level.GetNumActiveProjectiles());
            }
        }

        [Fact]
        public void TheFlagIsPickedWithinTwelveUnitsOnlyOnceSettled()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player player = f.AddPlayer(1);
                Player fallen = f.AddPlayer(2);
                fallen.SetPosition(new Vector3(5, 0, 0));
                // The fallen player is 5 units from the flag yet does not take it, so the other
                // player's distance alone decides.
                fallen.Hit();

                // 12.5 units from the origin is just outside the pickup range; 11.5 is just
                // inside.
                player.SetPosition(new Vector3(-12.5f, 0, 0));
                f.Step();
                Assert.False(player.HasFlag());
                Assert.False(fallen.HasFlag());

                player.SetPosition(new Vector3(-11.5f, 0, 0));
                f.Step();
                Assert.True(player.HasFlag());
                Assert.Same(player.GetAvatar(), f.Flag.GetParent());
                Assert.Equal(1, f.Count("cue: Whip"));

                // Dropped 25 units up, the flag cannot be caught while it falls.
                player.m_bDropFlag = true;
                f.Step();
                player.m_bDropFlag = false;
                // Ten frames after the drop the flag is still above its resting height of 3 and is
                // not caught.
                f.Step(10);
                Assert.False(player.HasFlag());
                Assert.True(f.Flag.m_v3fPosition.Y > 3);
                // Twenty frames later it has settled, and the player takes it again without
                // moving.
                f.Step(20);
                Assert.True(player.HasFlag());
            }
        }

        [Fact]
        public void CarryingTheFlagHomeScoresAndRespawnsPlayersAndFlag()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player carrier = f.AddPlayer(1);
                Player other = f.AddPlayer(2);
                carrier.SetPosition(new Vector3(-5, 0, 0));
                f.Step();
                // The other player leaves their spawn so the respawn after the point can be seen.
                other.SetPosition(new Vector3(10, 0, 20));

                // Carrying the flag onto the opponent's home scores nothing.
                carrier.SetPosition(other.GetSpawnPos());
                f.Step();
                // -19.5 is 10.5 units from home at -30 and does not score; -20.5, 9.5 units away,
                // does.
                carrier.SetPosition(new Vector3(-19.5f, 0, 0));
                f.Step();
                Assert.Equal(0, carrier.GetMatchScore());

                carrier.SetPosition(new Vector3(-20.5f, 0, 0));
                f.Step();
                Assert.Equal(1, carrier.GetMatchScore());
                Assert.True(f.Level.m_bNewScoreFromServer);
                Assert.Equal(1, f.Count("cue: Whistle_short"));
                // A point sends both players home, the other one from (10, 0, 20), and puts the
                // flag back 3 units over the origin.
                Assert.Equal(new Vector3(-30, 0, 0), carrier.GetPosition());
                Assert.Equal(new Vector3(30, 0, 0), other.GetPosition());
                Assert.False(carrier.HasFlag());
                Assert.Null(f.Flag.GetParent());
                Assert.Equal(new Vector3(0, 3, 0), f.Flag.m_v3fPosition);
                Assert.Equal(ELevelStatus.STATUS_PLAYING, f.Level.GetStatus());
            }
        }

        [Fact]
        public void TheHostEndsTheMatchAtThePointsTarget()
        {
            using (LevelFixture f = new LevelFixture(maxScore: 3))
            {
                Player winner = f.AddPlayer(1);
                Player loser = f.AddPlayer(2);
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(ELevelStatus.STATUS_PLAYING, f.Level.GetStatus());
                    Assert.Equal(0, f.Level.GetWinnerGamerId());
                    f.CarryFlagHome(winner);
                }

                Assert.Equal(ELevelStatus.STATUS_FINISHED, f.Level.GetStatus());
                // Winner ids are the gamer ids the players were added with, and 0 meant there was
                // no winner yet.
                Assert.Equal(1, f.Level.GetWinnerGamerId());
                // The last point plays no short whistle and takes the flag away.
                Assert.Equal(2, f.Count("cue: Whistle_short"));
                Assert.Null(f.Flag);

                f.Step();
                Assert.Equal(EAnimationType.Celebration, loser.GetAvatar().GetAnimationType());
            }
        }

        [Fact]
        public void AClientEndsTheMatchWhenAReceivedScoreReachesTheTarget()
        {
            using (LevelFixture f = new LevelFixture(maxScore: 5))
            {
                f.AddPlayer(1);
                Player player = f.AddPlayer(2);
                // False as Update's second argument runs a client frame; the scores are set
                // directly and compared with the target of 5.
                player.SetMatchScore(4);
                f.Level.Update(LevelFixture.Dt, false);
                Assert.Equal(0, f.Level.GetWinnerGamerId());

                player.SetMatchScore(5);
                f.Level.Update(LevelFixture.Dt, false);
                Assert.Equal(ELevelStatus.STATUS_FINISHED, f.Level.GetStatus());
                Assert.Equal(2, f.Level.GetWinnerGamerId());
            }
        }

        [Fact]
        public void EveryLevelLoadsWithItsFlyers()
        {
            foreach (ELevelType eLevel in new[] { ELevelType.LEVEL_FIJI, ELevelType.LEVEL_MATTERHORN, ELevelType.LEVEL_CYPRUS, ELevelType.LEVEL_DENALI })
            {
                // The level is left uninitialised so each level type can be passed to Init.
                using (LevelFixture f = new LevelFixture(initLevel: false))
                {
                    Assert.True(f.Level.Init(f.World, eLevel, 3, null));
                    Assert.NotNull(f.World.GetDynamicSceneObject("flyer0"));
                    // Matterhorn and Cyprus carry a second flyer.
                    bool bTwoFlyers = eLevel == ELevelType.LEVEL_MATTERHORN || eLevel == ELevelType.LEVEL_CYPRUS;
                    Assert.Equal(bTwoFlyers, f.World.GetDynamicSceneObject("flyer1") != null);
                }
            }

            using (LevelFixture f = new LevelFixture(initLevel: false))
            {
                Assert.False(f.Level.Init(f.World, ELevelType.LEVEL_UNKNOWN, 3, null));
            }
        }
    }
}
