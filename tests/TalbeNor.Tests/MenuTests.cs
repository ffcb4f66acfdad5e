/*
 * Checks menu input in two ways. A small MenuScreen subclass, fed single keys, checks wrapping and
 * selection. Full game runs through a GameDriver check the level and points pickers and the paged
 * high score table.
 */
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TalbeNor.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// This is where the high score table is kept; the high score test deletes it before and
        /// after so that no other scores shift the ranks.
        /// </summary>
        static readonly string HighScoreFile = Path.Combine(Directory.GetCurrentDirectory(), "CaptureTheSpice.highscores.xml");

        /// <summary>
        /// A menu of entries named Entry0, Entry1 and so on, each writing its own text to Chosen
        /// when selected; Selected exposes the base class's selectedEntry.
        /// </summary>
        sealed class TestMenu : MenuScreen
        {
            public string Chosen;

            public TestMenu(int iEntries)
                : base("Test")
            {
                for (int i = 0; i < iEntries; i++)
                {
                    MenuEntry entry = new MenuEntry("Entry" + i);
                    entry.Selected += (sender, e) => Chosen = ((MenuEntry)sender).Text;
                    MenuEntries.Add(entry);
                }
            }

            public int Selected
            {
                get { return selectedEntry; }
            }
        }

        /// <summary>
        /// A press spans two input frames: one with the queued key, which the menu handles, and one
        /// more so that the next Press starts afresh.
        /// </summary>
        static void Press(InputState input, MenuScreen menu, Keys key)
        {
            Keyboard.QueueKey(key);
            Keyboard.NextFrame();
            input.Update();
            menu.HandleInput(input);
            Keyboard.NextFrame();
            input.Update();
        }

        [Fact]
        public void UpAndDownWrapAroundTheEntries()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Frames(1);
                InputState input = new InputState();
                TestMenu menu = new TestMenu(3);
                menu.ScreenManager = d.ScreenManager;

                // From entry 0 of 3, Up wraps to 2 and Down from 2 wraps to 0; Down then Space
                // fires Entry1's handler.
                Press(input, menu, Keys.Up);
                Assert.Equal(2, menu.Selected);
                Press(input, menu, Keys.Down);
                Assert.Equal(0, menu.Selected);
                Press(input, menu, Keys.Down);
                Press(input, menu, Keys.Space);
                Assert.Equal("Entry1", menu.Chosen);

                // With no entries, moving and selecting do nothing.
                TestMenu empty = new TestMenu(0);
                empty.ScreenManager = d.ScreenManager;
                Press(input, empty, Keys.Up);
                Press(input, empty, Keys.Space);
                Assert.Equal(0, empty.Selected);
            }
        }

        [Fact]
        public void TheLevelAndPointsPickersClampAndSetTheSessionProperties()
        {
            using (GameDriver d = new GameDriver())
            {
                Guide.ShowSignIn(1, false);
                // Down then Space opens the System Link setup, the second main menu entry.
                d.ToMainMenu();
                d.Press(Keys.Down);
                d.Press(Keys.Space);

                // From Fiji, six Rights pass Matterhorn and Cyprus and stop at Denali; the chosen
                // level is drawn untinted and the others #808080.
                d.Press(Keys.Right, 6);
                Assert.Contains(@"[Images\Levels\Cyprus] #808080 | [Images\Levels\Denali] |", d.Frame);
                d.Press(Keys.Left);
                Assert.Contains(@"[Images\Levels\Cyprus] | [Images\Levels\Denali] #808080", d.Frame);

                d.Press(Keys.Down);
                // Points are 3, 5, 7 and 9, starting at 3: two Lefts stay clamped at 3, and two
                // Rights then reach 7.
                d.Press(Keys.Left, 2);
                d.Press(Keys.Right, 2);
                Assert.Contains("| 3 #808080 | 5 #808080 | 7 | 9 #808080 |", d.Frame);

                // Created, then both ready in the lobby: the match is Cyprus to 7 points.
                d.Press(Keys.Space);
                d.Press(Keys.Space);
                d.Press(Keys.F);
                // The song and the HUD's 0 / 7 show that both choices carried into the match.
                d.Frames(300);
                Assert.Contains(@"song: Audio\Cyprus", d.Output);
                Assert.Contains("Player1 #00B4B4 | 0 / 7 #00B4B4", d.Frame);
            }
        }

        [Fact]
        public void HighScoresArePagedByTenWithOwnGamertagsInGold()
        {
            File.Delete(HighScoreFile);
            try
            {
                using (GameDriver d = new GameDriver())
                {
                    // G01 to G28 score 99 down to 72 and take ranks 1 to 28; Player2 is 29th and
                    // Player1 30th, which makes three pages of ten.
                    for (int i = 1; i <= 28; i++)
                        HighscoreComponent.Global.SetNewScore("G" + i.ToString("00"), 100 - i, false);
                    HighscoreComponent.Global.SetNewScore("Player2", 60, false);
                    // True counts one win, shown in the last column.
                    HighscoreComponent.Global.SetNewScore("Player1", 50, true);
                    d.ToMainMenu();
                    d.Press(Keys.Down, 3);
                    d.Press(Keys.Space);

                    Assert.Contains("| 10 | G10 | 90 | 0 |", d.Frame);
                    Assert.DoesNotContain("G11", d.Frame);
                    Assert.Contains("| > 1/3 #000000 |", d.Frame);

                    d.Press(Keys.Right);
                    Assert.Contains("| 11 | G11 | 89 | 0 |", d.Frame);
                    Assert.DoesNotContain("G10", d.Frame);
                    Assert.Contains("| < > 2/3 #000000 |", d.Frame);

                    // One Right already reaches page 3, and the second one stays there. Player1's
                    // row is drawn gold and Player2's is not.
                    d.Press(Keys.Right, 2);
                    Assert.DoesNotContain("G20", d.Frame);
                    Assert.Contains("| 29 | Player2 | 60 | 0 | 30 #FFD700 | Player1 #FFD700 | 50 #FFD700 | 1 #FFD700 |", d.Frame);
                    Assert.Contains("| < 3/3 #000000 |", d.Frame);
                }
            }
            finally
            {
                File.Delete(HighScoreFile);
            }
        }
    }
}
