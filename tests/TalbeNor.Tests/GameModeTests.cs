/*
 * Drives GameMode directly, without its screens, on sessions built from a GameDriver's signed-in
 * gamers. Match creates the session with the level in property 0 and the point target in property
 * 1. It then initialises GameMode with the driver's graphics and gameplay sound bank and runs
 * frames itself: it queues a key, advances the keyboard and InputState, and calls HandleInput
 * before Update. Hud draws the mode and lets the driver run one frame, so the drawn text shows up
 * in the driver's last frame line. The tests cover score order on the HUD, when the host's state
 * packet is read in a SystemLink session, and when high scores and the long whistle are recorded.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// GameMode on a session of the two local profiles (Player1 on pad One hosts), stepped frame by
    /// frame with pad One's keys: Right and Left push its stick.
    /// </summary>
    public class GameModeTests
    {
        /// <summary>
        /// The high-score test deletes this file before it starts and again afterwards, so each run
        /// begins with an empty table.
        /// </summary>
        static readonly string HighScoreFile = Path.Combine(Directory.GetCurrentDirectory(), "CaptureTheSpice.highscores.xml");

        sealed class Match : IDisposable
        {
            readonly GameDriver m_Driver;
            readonly InputState m_Input = new InputState();
            public readonly NetworkSession Session;
            public readonly GameMode Mode = new GameMode();

            public Match(GameDriver d, NetworkSessionType type, ELevelType eLevel, int iPoints)
            {
                m_Driver = d;
                NetworkSessionProperties properties = new NetworkSessionProperties();
                properties[0] = (int)eLevel;
                properties[1] = iPoints;
                // BeginCreate takes the maximum gamer count (4) and the private slot count (0);
                // calling EndCreate straight away waits for the session.
                Session = NetworkSession.EndCreate(NetworkSession.BeginCreate(type, Gamer.SignedInGamers.ToList(), 4, 0, properties, null, null));
                Mode.Init(d.ScreenManager, d.Game, Session, d.ScreenManager.m_Graphics, d.ScreenManager.m_SoundBankGameplay);
            }

            /// <summary>
            /// Each of the iCount frames queues the key again before the keyboard steps, so
            /// HandleInput sees it in every frame. Every frame advances by the fixed
            /// LevelFixture.Dt, so 60 frames are one second of play.
            /// </summary>
            public void Frames(Keys key, int iCount)
            {
                for (int i = 0; i < iCount; i++)
                {
                    Keyboard.QueueKey(key);
                    Keyboard.NextFrame();
                    m_Input.Update();
                    Mode.HandleInput(m_Input);
                    Mode.Update(LevelFixture.Dt);
                }
            }

            /// <summary>
            /// From dummy_Home0 (-30, 0, 0): right to the flag at the origin, left back home (at
            /// 75 % speed with the flag). Each round ends a unit or so further left.
            /// </summary>
            public void ScorePoint()
            {
                // 22 frames (about 0.37 s) to the right reach the flag, and 17 frames to the left
                // return home at the slower carrying speed.
                Frames(Keys.Right, 22);
                Frames(Keys.Left, 17);
            }

            public string Hud()
            {
                // Draw gets a zero GameTime and a new SpriteBatch; the text it draws is printed
                // only when the driver runs the next frame.
                Mode.Draw(new GameTime(TimeSpan.Zero, TimeSpan.Zero), new SpriteBatch(m_Driver.ScreenManager.m_Graphics.GraphicsDevice));
                m_Driver.Frames(1);
                return m_Driver.Frame;
            }

            public void Dispose()
            {
                // End runs before the next Match is created on the same driver, as happens in the
                // high-score test's loop.
                Mode.End();
            }
        }

        static GameDriver TwoProfiles()
        {
            GameDriver d = new GameDriver();
            // The one frame after ShowSignIn lets the second profile sign in before a Match reads
            // Gamer.SignedInGamers.
            Guide.ShowSignIn(1, false);
            d.Frames(1);
            return d;
        }

        [Fact]
        public void PlayersAreOrderedByGamerIdAndStartAtTheirHomeDummy()
        {
            using (GameDriver d = TwoProfiles())
            using (Match match = new Match(d, NetworkSessionType.Local, ELevelType.LEVEL_CYPRUS, 3))
            {
                Assert.Equal(ELevelType.LEVEL_CYPRUS, match.Mode.GetLevelType());
                match.ScorePoint();
                // After one point, Player1 (gamer id 1) appears first with 1 / 3, and Player2
                // follows with 0 / 3.
                Assert.Contains("Player1 #00B4B4 | 1 / 3 #00B4B4 | Player2 #00B4B4 | 0 / 3 #00B4B4", match.Hud());
            }
        }

        [Fact]
        public void TheOtherLocalGamerReadsTheHostsStatePacketInTheSameFrame()
        {
            using (GameDriver d = TwoProfiles())
            using (Match match = new Match(d, NetworkSessionType.SystemLink, ELevelType.LEVEL_FIJI, 3))
            {
                // After each frame, Session.Update must leave no packet waiting for any local
                // gamer. The state packet sent during Mode.Update was therefore already read in
                // the same frame.
                for (int i = 0; i < 3; i++)
                {
                    match.Frames(Keys.Right, 1);
                    match.Session.Update();
                    Assert.All(match.Session.LocalGamers, gamer => Assert.False(gamer.IsDataAvailable));
                }
            }
        }

        [Fact]
        public void HighScoresAreRecordedOnceAndOnlyInPlayerMatches()
        {
            // The file is deleted first so that HighscoreComponent starts with no stored entries.
            File.Delete(HighScoreFile);
            try
            {
                using (GameDriver d = TwoProfiles())
                {
                    Highscore[] aTable = new Highscore[10];
                    foreach (NetworkSessionType type in new[] { NetworkSessionType.Local, NetworkSessionType.SystemLink, NetworkSessionType.PlayerMatch })
                    {
                        using (Match match = new Match(d, type, ELevelType.LEVEL_FIJI, 3))
                        {
                            // Three points reach the target of 3 set in the Match. The 120 idle
                            // frames then let the finished match run on, so any duplicate
                            // recording would show.
                            for (int i = 0; i < 3; i++)
                                match.ScorePoint();
                            Assert.True(match.Mode.IsGameFinished());
                            match.Frames(Keys.None, 120);
                        }
                        // After the Local and SystemLink matches the table must still be empty.
                        if (type != NetworkSessionType.PlayerMatch)
                            Assert.Equal(0, HighscoreComponent.Global.GetHighscores(aTable));
                    }

                    // Only the PlayerMatch added entries: Player1 with score 3 and 1 win, and
                    // Player2 with 0 and 0. There is one entry per gamer despite the 120 frames
                    // after the end.
                    Assert.Equal(2, HighscoreComponent.Global.GetHighscores(aTable));
                    Assert.Equal(("Player1", 3, 1), (aTable[0].Gamer, aTable[0].Score, aTable[0].Wins));
                    Assert.Equal(("Player2", 0, 0), (aTable[1].Gamer, aTable[1].Score, aTable[1].Wins));
                    // One long whistle per finished match, across the three session types.
                    Assert.Equal(3, d.Output.Split('\n').Count(l => l.TrimEnd() == "cue: Whistle_long"));
                }
            }
            finally
            {
                File.Delete(HighScoreFile);
            }
        }
    }
}
