/*
 * Drives a player through a LevelFixture one frame at a time. Movement input becomes a move in x
 * and z, which a fall, the border, another player or the end of the level can stop. The avatar's
 * animation follows the input's size and whether the flag is carried. The last test runs client
 * frames, where the position and heading come from the server's move.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// Player.Update on the host, through Level.Update. The player starts at (-30, 0, 0).
    /// </summary>
    public class PlayerTests
    {
        [Fact]
        public void APlayerMovesOnlyWhileTheLevelPlaysAndTheyCanAct()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player player = f.AddPlayer(1);
                // Input (1, 0.5) moves the player by (1, 0, 0.5) in one frame: input x goes to
                // world x and input y to world z.
                player.m_v2fMovementInput = new Vector2(1, 0.5f);
                f.Step();
                Assert.Equal(new Vector3(-29, 0, 0.5f), player.GetPosition());

                // An input of length 100 or more (HandleInput's placeholder) is ignored.
                player.m_v2fMovementInput = new Vector2(100, 0);
                f.Step();
                Assert.Equal(new Vector3(-29, 0, 0.5f), player.GetPosition());

                // The 2 s fall blocks every action, then the player stands idle and moves again.
                player.Hit();
                player.m_v2fMovementInput = new Vector2(1, 0);
                // 100 frames are still inside the fall, so the input does nothing and actions stay
                // blocked.
                f.Step(100);
                Assert.Equal(new Vector3(-29, 0, 0.5f), player.GetPosition());
                Assert.False(player.CanDoActions());
                player.m_v2fMovementInput = Vector2.Zero;
                // With zero input while the fall ends, the avatar settles into one of the idle
                // animations.
                f.Step(30);
                Assert.InRange(player.GetAvatar().GetAnimationType(), EAnimationType.Idle1, EAnimationType.Idle7);
                player.m_v2fMovementInput = new Vector2(1, 0);
                f.Step();
                Assert.Equal(new Vector3(-28, 0, 0.5f), player.GetPosition());

                // Ending the level stops movement even though the input is still set.
                f.Level.End();
                f.Step();
                Assert.Equal(new Vector3(-28, 0, 0.5f), player.GetPosition());
            }
        }

        [Fact]
        public void APlayerSlidesAlongTheBorderInsteadOfEnteringIt()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player player = f.AddPlayer(1);
                player.SetPosition(new Vector3(-60, 0, 0));
                // From the last walkable x, -60, the x part would enter the border and is dropped,
                // while the z part still moves the player by 1.
                player.m_v2fMovementInput = new Vector2(-1, 1);
                f.Step();
                Assert.Equal(new Vector3(-60, 0, 1), player.GetPosition());

                // Straight into the border, nothing is left to apply.
                player.m_v2fMovementInput = new Vector2(-1, 0);
                f.Step();
                Assert.Equal(new Vector3(-60, 0, 1), player.GetPosition());
            }
        }

        [Fact]
        public void PlayersKeepTenUnitsApart()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player mover = f.AddPlayer(1);
                f.AddPlayer(2);
                mover.SetPosition(new Vector3(19, 0, 0));
                // The second player stands at home (30, 0, 0); 1.5 would bring the mover to 20.5,
                // 9.5 units away, so the move is refused.
                mover.m_v2fMovementInput = new Vector2(1.5f, 0);
                f.Step();
                Assert.Equal(new Vector3(19, 0, 0), mover.GetPosition());

                // 0.5 reaches 19.5, 10.5 units away, and is allowed.
                mover.m_v2fMovementInput = new Vector2(0.5f, 0);
                f.Step();
                Assert.Equal(new Vector3(19.5f, 0, 0), mover.GetPosition());

                // Players already closer than 10 may still move.
                mover.SetPosition(new Vector3(25, 0, 0));
                mover.m_v2fMovementInput = new Vector2(1, 0);
                f.Step();
                Assert.Equal(new Vector3(26, 0, 0), mover.GetPosition());
            }
        }

        [Fact]
        public void TheAnimationFollowsTheSpeedAndTheFlag()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player player = f.AddPlayer(1);
                EAnimationType After(float fX, float fZ)
                {
                    player.m_v2fMovementInput = new Vector2(fX, fZ);
                    f.Step();
                    return player.GetAvatar().GetAnimationType();
                }

                // An input of length 0.57, from (0.4, 0.4), walks; 0.6 runs; zero input idles.
                Assert.Equal(EAnimationType.Walk, After(0.4f, 0.4f));
                Assert.Equal(EAnimationType.Run, After(0.6f, 0));
                Assert.InRange(After(0, 0), EAnimationType.Idle1, EAnimationType.Idle7);

                // At x = -5 the player is within reach of the flag at the origin and takes it,
                // which switches to the hands-up animations.
                player.SetPosition(new Vector3(-5, 0, 0));
                f.Step();
                Assert.True(player.HasFlag());
                Assert.Equal(EAnimationType.Walk_handsup, After(0.3f, 0));
                Assert.Equal(EAnimationType.Run_handsup, After(0, -0.75f));
                Assert.Equal(EAnimationType.Stand_handsup, After(0, 0));
            }
        }

        [Fact]
        public void AClientTurnsTowardTheServerPositionAndKeepsItsHeadingThere()
        {
            using (LevelFixture f = new LevelFixture())
            {
                Player player = f.AddPlayer(1);
                // A server move to (-30, 0, 1) is a step in +Z; the client snaps to it in one
                // frame and turns to -90 degrees about Y.
                player.m_bIsMovingFromServer = true;
                player.m_v3fNewPosFromServer = new Vector3(-30, 0, 1);
                f.Level.Update(LevelFixture.Dt, false);
                Assert.Equal(new Vector3(-30, 0, 1), player.GetPosition());
                Assert.Equal(-90, player.GetRotation().Y);

                // With no new move, the next client frame keeps the heading instead of resetting
                // it.
                f.Level.Update(LevelFixture.Dt, false);
                Assert.Equal(-90, player.GetRotation().Y);
            }
        }
    }
}
