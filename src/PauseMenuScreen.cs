/*
 * Shows a popup menu over gameplay with a continue option and an exit option. While the menu is
 * open it hides the game mode's GUI and turns it back on on every path that leaves through cancel.
 * Exit asks for confirmation in a message box before loading the main menu. Draw darkens the
 * screens underneath, then draws the menu over them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace TalbeNor
{
    internal class PauseMenuScreen : MenuScreen
    {
        private GraphicsDeviceManager m_Graphics;
        private Game m_Game;
        private GameMode m_GameMode;

        /// <summary>
        /// Constructor for the pausemenu.  Display options to continue/quit
        /// </summary>
        /// <param name="bRetry">When false, the continue option closes the menu; when true, it
        /// restarts the level first.</param>
        public PauseMenuScreen(GameMode gameMode, bool bRetry, string sMenuName, string sContinueOption, Game game, GraphicsDeviceManager graphics)
            : base(sMenuName)
        {
            m_Game = game;
            m_Graphics = graphics;
            m_GameMode = gameMode;
            // Every path through OnCancel sets this back to true. The quit path loads a new set of
            // screens instead.
            m_GameMode.m_bShowGUI = false;
    
            // Marking the screen as a popup lets the gameplay screen below it keep drawing.
            IsPopup = true;

            MenuEntry ContinueMenuEntry = new MenuEntry(sContinueOption);
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Without retry, continue simply acts as cancel and closes the menu.
            if (!bRetry)
            {
                ContinueMenuEntry.Selected += OnCancel;
            }
            else
            {
                ContinueMenuEntry.Selected += RetryLevelSelected;
            }

            exitMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(ContinueMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            m_GameMode.m_bShowGUI = true;
            base.OnCancel(playerIndex);
        }

        private void RetryLevelSelected(object sender, PlayerIndexEventArgs e)
        {
            m_GameMode.m_bShowGUI = true;
            m_GameMode.RestartLevel();
            // ControllingPlayer must have a value here. Reading .Value on a null nullable throws
            // InvalidOperationException.
            OnCancel(ControllingPlayer.Value);
        }

        private void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(
                                "Do you really want to leave?", false);

            // Nothing happens if the box is dismissed, so the pause menu stays open.
            confirmQuitMessageBox.Accepted +=ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        private void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
           // The loading screen replaces the current screens with a background screen and a new
           // main menu built from the stored game and graphics manager.
           LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(m_Game, m_Graphics));
        }

         public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            
            // Draw the options screen
            base.Draw(gameTime);
        }
    }
}
