/*
 * Plays the real game through a GameDriver, pressing keys frame by frame as a player would.
 * d.Output gathers printed lines such as frames and cue: and song: events, and d.Frame holds the
 * current frame's drawn items separated by |, with colours in hex; tests assert on substrings of
 * both. Pad one is Player1, and pad two has no profile until T signs Player2 in on the local
 * setup. Tests that touch the high score file delete it before and after.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// Each test plays one part of the game through the real game with keys, as a player does.
    /// </summary>
    public class PlaythroughTests
    {
        /// <summary>
        /// A relative name, so it resolves against the current directory, where the game keeps its
        /// high score table.
        /// </summary>
        const string HighscoreFile = "CaptureTheSpice.highscores.xml";

        [Fact]
        public void StartShowsTheSplashesThenTheBackgroundAndMainMenu()
        {
            using (GameDriver d = new GameDriver())
            {
                // The SunBurn logo (which prints nothing) is up for two seconds before anything else.
                d.Frames(119);
                Assert.Equal("", d.Output);

                d.ToMainMenu();

                // Output begins at frame 120 with the first splash image, after the 119 silent
                // frames.
                Assert.StartsWith("frame 120: [Images\\CydeTec_big]", d.Output);
                Assert.Contains("song: Audio\\Menu", d.Output);
                // Local Match starts selected, drawn #FFFF00, and the other entries carry no
                // colour.
                Assert.Contains("[Images\\background] | Local Match #FFFF00 | System Link Match | LIVE Match | High Scores | Exit | Capture the Spice", d.Frame);
            }
        }

        [Fact]
        public void MainMenuMovesSelectsAsksBeforeExitAndOffersTheFullGame()
        {
            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                // Up from the first entry wraps to Exit, and two Downs from Exit pass Local Match
                // to reach System Link Match.
                d.Type(Keys.Up);
                Assert.Contains("Exit #FFFF00", d.Frame);
                d.Type(Keys.Down, Keys.Down);
                Assert.Contains("System Link Match #FFFF00", d.Frame);

                // Space opens the setup with its MATCH POINTS picker, and Back closes it.
                d.Type(Keys.Space);
                Assert.Contains("MATCH POINTS", d.Frame);
                d.Type(Keys.Back);
                Assert.DoesNotContain("MATCH POINTS", d.Frame);

                // Escape asks before exiting, and Back declines.
                d.Type(Keys.Escape);
                Assert.Contains("Are you sure you want to exit?", d.Frame);
                d.Type(Keys.Back);
                Assert.DoesNotContain("Are you sure you want to exit?", d.Frame);

                // In trial the store is offered; it answers unpaid, so the offer stays.
                Assert.Contains("Get Full Game", d.Frame);
                d.Type(Keys.X);
                Assert.Contains("marketplace: Player1", d.Output);
                Assert.Contains("Get Full Game", d.Frame);
            }
        }

        [Fact]
        public void LocalMatchSetupSignsInTheSecondPadThatPressesStart()
        {
            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                // Selecting Local Match first asks for the second pad, which is not signed in yet.
                d.Type(Keys.Space);
                Assert.Contains("Second player, press", d.Frame);
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.Two]);

                // T signs pad two in as Player2, and the setup replaces the prompt.
                d.Type(Keys.T);

                Assert.Equal("Player2", Gamer.SignedInGamers[PlayerIndex.Two].Gamertag);
                Assert.Contains("Local Match | ) | Back", d.Frame);
                Assert.Contains("MATCH POINTS", d.Frame);
            }
        }

        [Fact]
        public void CreatingAMatchOpensItsLobbyOrShowsTheNetworkError()
        {
            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                // Pad Two has no profile: its System Link match fails.
                d.Type(Keys.S, Keys.F);
                // The attempt ends on a Networking error instead of a lobby.
                d.Type(Keys.F);
                Assert.Contains("Networking error:", d.Frame);
                d.Type(Keys.G, Keys.G);

                // Matterhorn to 7 points, as a Local match.
                d.Type(Keys.W);
                d.Type(Keys.Space);
                d.Type(Keys.T);
                // Right moves the level from Fiji to Matterhorn; Down and then Right twice raise
                // the points from 3 to 7.
                d.Type(Keys.Right, Keys.Down, Keys.Right, Keys.Right);
                d.Type(Keys.Space);
                Assert.Contains("Lobby (Local)", d.Frame);
                Assert.Contains("Networking...", d.Output);

                // Space and F ready both players, and the match starts with the 7-point target and
                // Matterhorn's song.
                d.Type(Keys.Space, Keys.F);
                d.WaitFor("0 / 7");
                Assert.Contains("song: Audio\\Matterhorn", d.Output);
            }

            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                // Down and Space open the System Link setup, and Space creates its lobby, where
                // the host is listed as not ready, #FF7F50.
                d.Type(Keys.Down, Keys.Space);
                d.Type(Keys.Space);
                Assert.Contains("Lobby (System Link) | ) | Back #000000 | ' | Start #000000 | [Images\\Network\\chat_ready] #FF7F50 | Player1 (host) #FFFF00", d.Frame);
                // Back asks to leave the session and Space confirms, which returns to the main
                // menu.
                d.Type(Keys.Back);
                d.Type(Keys.Space);
                d.WaitFor("Local Match");

                // Two Downs reach LIVE Match.
                d.Type(Keys.Down, Keys.Down, Keys.Space);
                d.Type(Keys.Space);
                Assert.Contains("Lobby (LIVE)", d.Frame);
            }
        }

        [Fact]
        public void LobbyListsReadiesAlertsForcesTheStartAndStartsWhenAllAreReady()
        {
            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                // Alone in a System Link lobby, the ready host is told more players are needed.
                d.Type(Keys.Down, Keys.Space);
                // Space creates the lobby; the next Space readies the host and the one after tries
                // to start, which is refused with one player.
                d.Type(Keys.Space);
                d.Type(Keys.Space, Keys.Space);
                Assert.Contains("A match needs at least two players.", d.Frame);
                d.Type(Keys.Space);

                // Not ready again, then back leaves the session for the main menu.
                d.Type(Keys.Back);
                d.Type(Keys.Back);
                Assert.Contains("Are you sure you want to leave this session?", d.Frame);
                d.Type(Keys.Space);
                d.WaitFor("Local Match");

                // Local setup, T for Player2 and Space to create: both players are listed and
                // neither is ready.
                d.Type(Keys.Space);
                d.Type(Keys.T);
                d.Type(Keys.Space);
                Assert.Contains("[Images\\Network\\chat_ready] #FF7F50 | Player1 (host) #FFFF00 | [Images\\Network\\chat_ready] #FF7F50 | Player2 #FFFF00", d.Frame);

                // The ready host may force the start once the other player has joined.
                d.Type(Keys.Space);
                Assert.Contains("[Images\\Network\\chat_ready] #00FF00 | Player1 (host)", d.Frame);
                // A second Space from the ready host asks whether to force the start, and Back
                // declines.
                d.Type(Keys.Space);
                Assert.Contains("Not all players are ready.\\nStart the game anyway?", d.Frame);
                d.Type(Keys.Back);
                Assert.DoesNotContain("Start the game anyway?", d.Frame);

                // F readies Player2; with everyone ready, the match starts on the defaults, Fiji
                // to 3 points.
                d.Type(Keys.F);
                d.WaitFor("Player1 #00B4B4 | 0 / 3 #00B4B4 | Player2 #00B4B4 | 0 / 3 #00B4B4");
                Assert.Contains("Loading...", d.Output);
                Assert.Contains("song: Audio\\Fiji", d.Output);
            }
        }

        [Fact]
        public void PlayThrowsHitsDropsPicksUpAndScores()
        {
            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                d.StartLocalMatch();

                // Player2 turns towards Player1, who takes the flag.
                d.Type(Keys.A);
                // Nineteen Rights bring Player1 from home at -30 into the pickup range of the flag
                // at the origin, and the Whip cue marks the pickup.
                d.Type(Enumerable.Repeat(Keys.Right, 19).ToArray());
                Assert.Contains("cue: Whip", d.Output);

                // Player2's throw hits the carrier, who falls and drops the flag.
                int iHit = d.Output.Length;
                d.Type(Keys.F);
                Assert.Contains("cue: Launch", d.Output.Substring(iHit));
                Assert.Contains("cue: Fall", d.Output.Substring(iHit));

                // Still down: no move. Once up again, the flag lying beside him is his again.
                d.Type(Keys.Left);
                d.Frames(120);
                // Splitting on the cue counts how often it occurs; a second Whip means the flag
                // was taken again.
                Assert.Equal(2, d.Output.Split("cue: Whip").Length - 1);

                // Carried home, it scores; players and flag go back to their spawns.
                d.Type(Enumerable.Repeat(Keys.Left, 13).ToArray());
                Assert.Contains("cue: Whistle_short", d.Output);
                Assert.Contains("Player1 #00B4B4 | 1 / 3 #00B4B4 | Player2 #00B4B4 | 0 / 3 #00B4B4", d.Frame);

                // One more point raises Player1 to 2 / 3.
                d.ScoreWithPlayerOne();
                Assert.Contains("Player1 #00B4B4 | 2 / 3 #00B4B4", d.Frame);
            }
        }

        [Fact]
        public void PauseContinuesOrExitsToTheMainMenu()
        {
            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                d.StartLocalMatch();

                // Enter pauses, and the pause menu replaces the HUD.
                d.Type(Keys.Enter);
                Assert.Contains("Continue #FFFF00 | Exit | Paused", d.Frame);
                Assert.DoesNotContain("Player1", d.Frame);

                // Continue resumes, and the HUD returns.
                d.Type(Keys.Space);
                Assert.Contains("Player1 #00B4B4 | 0 / 3", d.Frame);
                Assert.DoesNotContain("Paused", d.Frame);

                // Escape also pauses; Down and Space pick Exit, which asks before leaving.
                d.Type(Keys.Escape);
                d.Type(Keys.Down, Keys.Space);
                Assert.Contains("Do you really want to leave?", d.Frame);
                // Confirming ends the match and returns to the main menu with no HUD.
                d.Type(Keys.Space);
                d.WaitFor("Local Match #FFFF00");
                Assert.DoesNotContain("Player1", d.Frame);

                // The session was left with the match, so a new one can be made.
                d.StartLocalMatch();
            }
        }

        [Fact]
        public void TheEndShowsTheWinnerTheHintOrTheRecordedScoresThenTheEndScreen()
        {
            File.Delete(HighscoreFile);
            try
            {
                using (GameDriver d = new GameDriver().ToMainMenu())
                {
                    // Pad Two signs in through the Local setup, then both play LIVE.
                    d.Type(Keys.Space);
                    d.Type(Keys.T);
                    // Back leaves the local setup with pad two still signed in; two Downs and
                    // Space open the LIVE setup.
                    d.Type(Keys.Back);
                    d.Type(Keys.Down, Keys.Down, Keys.Space);
                    // Space creates the lobby, then Space and F ready both players.
                    d.Type(Keys.Space);
                    d.Type(Keys.Space, Keys.F);
                    d.WaitFor("Player1 #00B4B4");

                    // Three points reach the default target of 3 and end the match.
                    for (int i = 0; i < 3; i++)
                        d.ScoreWithPlayerOne();

                    // At the end the song stops, the long whistle plays, and a gold results row
                    // shows Player1's 3 points, +3, 1 win and +1.
                    Assert.Contains("song: stopped", d.Output);
                    Assert.Contains("cue: Whistle_long", d.Output);
                    Assert.Contains("Player1 #FFD700 | 3 #FFD700 | +3 #FFD700 | 1 #FFD700 | +1 #FFD700 | Player2 #FFD700 | 0 #FFD700", d.Frame);

                    // Space moves on to the completion screen, and Space again returns to the main
                    // menu.
                    d.Type(Keys.Space);
                    Assert.Contains("[Images\\Game_Completed] | The Human Kind celebrates your victory!", d.Frame);
                    d.Type(Keys.Space);
                    d.WaitFor("Local Match #FFFF00");
                }

                using (GameDriver d = new GameDriver().ToMainMenu())
                {
                    // The LIVE match's scores are in the table after a restart.
                    d.Type(Keys.Down, Keys.Down, Keys.Down, Keys.Space);
                    // Ranks come from the stored scores: Player1 is first in gold with 3 points
                    // and 1 win, Player2 second with 0, all on page 1/1.
                    Assert.Contains("1 #FFD700 | Player1 #FFD700 | 3 #FFD700 | 1 #FFD700 | 2 | Player2 | 0 | 1/1", d.Frame);
                    // Back and three Ups return from High Scores to Local Match.
                    d.Type(Keys.Back, Keys.Up, Keys.Up, Keys.Up);

                    // The same three points in a local match end on the LIVE hint instead of the
                    // results row shown after the LIVE match.
                    d.StartLocalMatch();
                    for (int i = 0; i < 3; i++)
                        d.ScoreWithPlayerOne();

                    Assert.Contains("Play LIVE to feel the Spice! | Compete with other players online!", d.Frame);
                }
            }
            finally
            {
                File.Delete(HighscoreFile);
            }
        }

        [Fact]
        public void HighScoresShowTheTableInPagesOfTenWithOwnGamertagsInGold()
        {
            File.Delete(HighscoreFile);
            try
            {
                using (GameDriver d = new GameDriver().ToMainMenu())
                {
                    // With the table empty, High Scores shows a gold prompt to play online.
                    d.Type(Keys.Down, Keys.Down, Keys.Down, Keys.Space);
                    Assert.Contains("Play Online to compete for the best High Score! #FFD700", d.Frame);
                    d.Type(Keys.Back);

                    // Gamer1 to Gamer11 score 1 to 11 with no wins, and Player1 scores 20 with a
                    // win, so Player1 ranks first and Gamer11 second.
                    for (int i = 1; i <= 11; i++)
                        HighscoreComponent.Global.SetNewScore("Gamer" + i, i, false);
                    HighscoreComponent.Global.SetNewScore("Player1", 20, true);
                }

                // The table is kept across a restart of the game.
                using (GameDriver d = new GameDriver().ToMainMenu())
                {
                    d.Type(Keys.Down, Keys.Down, Keys.Down, Keys.Space);
                    Assert.Contains("Player #000000 | Score #000000 | Wins #000000 | 1 #FFD700 | Player1 #FFD700 | 20 #FFD700 | 1 #FFD700 | 2 | Gamer11 | 11 | 0 | 3 | Gamer10", d.Frame);
                    // Page one ends at rank 10 with Gamer3; the check on "Gamer1 |" matches only
                    // Gamer1's own cell, since Gamer10 and Gamer11 carry a digit before the bar.
                    Assert.Contains("Gamer3 | 3 | 0 | > 1/2", d.Frame);
                    Assert.DoesNotContain("Gamer1 |", d.Frame);

                    // Right shows ranks 11 and 12, Gamer2 and Gamer1, on the last page.
                    d.Type(Keys.Right);
                    Assert.Contains("11 | Gamer2 | 2 | 0 | 12 | Gamer1 | 1 | 0 | < 2/2", d.Frame);
                }
            }
            finally
            {
                File.Delete(HighscoreFile);
            }
        }

        [Fact]
        public void ExitEndsTheGameFromTheMainMenu()
        {
            using (GameDriver d = new GameDriver().ToMainMenu())
            {
                bool bExiting = false;
                // The flag records whether the game raised its Exiting event.
                d.Game.Exiting += delegate { bExiting = true; };

                // Up wraps to Exit, and Space asks first, so the game is not exiting yet.
                d.Type(Keys.Up, Keys.Space);
                Assert.Contains("Are you sure you want to exit?", d.Frame);
                Assert.False(bExiting);

                // Confirming raises Exiting.
                d.Type(Keys.Space);
                Assert.True(bExiting);
            }
        }
    }
}
