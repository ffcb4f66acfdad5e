/*
 * Builds the main menu and routes each choice to the screen it opens. Each entry's handler adds
 * its screen for the player who chose it, so that screen takes only that player's input. A local
 * match first prompts for a second player and opens the session screen only on acceptance. System
 * link and player match open the session screen at once. Cancelling ends the game only through an
 * accepted confirmation box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace TalbeNor
{
    /// <summary>
    /// The main menu: the three kinds of match, the high scores and Exit. Back asks before the
    /// game exits.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {
        private Game m_Game;

        public MainMenuScreen(Game game, GraphicsDeviceManager graphics)
            : base(Resources.MainMenu)
        {
            m_Game = game;

            // The three match entries append " Match" to their resource string, while the other
            // entries use their resource text unchanged.
            MenuEntry localMenuEntry = new MenuEntry(Resources.Local + " Match");
            MenuEntry systemLinkMenuEntry = new MenuEntry(Resources.SystemLink + " Match");
            MenuEntry liveMenuEntry = new MenuEntry(Resources.PlayerMatch + " Match");
            MenuEntry highScoresMenuEntry = new MenuEntry(Resources.HighScores);
            MenuEntry exitMenuEntry = new MenuEntry(Resources.Exit);

            localMenuEntry.Selected += LocalMenuEntrySelected;
            systemLinkMenuEntry.Selected += SystemLinkMenuEntrySelected;
            liveMenuEntry.Selected += LiveMenuEntrySelected;
            highScoresMenuEntry.Selected += HighScoresMenuEntrySelected;
            // Exit goes through the same confirmation as back.
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(localMenuEntry);
            MenuEntries.Add(systemLinkMenuEntry);
            MenuEntries.Add(liveMenuEntry);
            MenuEntries.Add(highScoresMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        public override void LoadContent()
        {
            // Selects the menu song and clears m_bSongStarted, as GameplayScreen does for its
            // level song, each time this screen is loaded.
            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;
        }

        /// <summary>
        /// A local match first waits for a second controller, then sets up the session.
        /// </summary>
        private void LocalMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            AskNewPlayerScreen askNewPlayerScreen = new AskNewPlayerScreen(Resources.AskNewPlayer);

            // Only Accepted is handled, so declining the prompt just closes it and leaves the main
            // menu in place.
            askNewPlayerScreen.Accepted += AskNewPlayerScreenAccepted;

            ScreenManager.AddScreen(askNewPlayerScreen, e.PlayerIndex);
        }

        /// <summary>
        /// The event carries the new player's pad; the session screen stays with the player who
        /// chose the menu entry.
        /// </summary>
        private void AskNewPlayerScreenAccepted(object sender, PlayerIndexEventArgs e)
        {
            // The sender is the prompt that raised the event. Its ControllingPlayer was set from
            // e.PlayerIndex in LocalMenuEntrySelected, so it is still the player who picked the
            // entry.
            GameScreen askNewPlayerScreen = (GameScreen)sender;

            ScreenManager.AddScreen(new CreateSessionScreen(NetworkSessionType.Local), askNewPlayerScreen.ControllingPlayer);
        }

        private void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The three match entries differ only in the NetworkSessionType passed to
            // CreateSessionScreen.
            ScreenManager.AddScreen(new CreateSessionScreen(NetworkSessionType.SystemLink), e.PlayerIndex);
        }

        private void LiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreateSessionScreen(NetworkSessionType.PlayerMatch), e.PlayerIndex);
        }

        private void HighScoresMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HighScoresMenuScreen(), e.PlayerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The one-argument constructor appends the usage text to the question.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(Resources.ConfirmExitGame);

            // Cancelled is not handled, so a cancel only closes the box and the menu stays.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        private void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            m_Game.Exit();
        }
    }
}
