/*
 * Provides a base screen that lists MenuEntry items and moves a highlighted index through them.
 * HandleInput turns pad or key input into selection, cancel or marketplace actions. Update and
 * Draw pass each entry whether it is the highlighted one. Draw slides the list and title according
 * to the transition state, then overlays hint glyphs for back, select and purchase through
 * DrawButtons. Derived screens fill the list in their constructors and override OnSelectEntry or
 * OnCancel to change what happens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace TalbeNor
{
    internal abstract class MenuScreen : GameScreen
	{
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }
		/// <summary>
		/// This is the same list the MenuEntries property returns, so entries added through the
		/// property are the ones drawn and selected here.
		/// </summary>
		protected List<MenuEntry> menuEntries =	new List<MenuEntry>();

        /// <summary>
        /// HandleInput keeps this index between 0 and Count - 1 whenever the list has entries.
        /// </summary>
        protected int selectedEntry = 0;
		protected string menuTitle;
        protected bool m_bShowMenuTitle;
        protected bool m_bBackButtonEnabled;
        protected bool m_bShowPurchase;
        protected bool m_bAButtonEnabled;
        protected string m_sSelectText;
        protected Vector2 m_v2fPositionOffset;
        /// <summary>
        /// Public because MenuEntry reads it to pick both its font and its line height.
        /// </summary>
        public bool m_bUseSmallFont = false;

        public MenuScreen(string menuTitle)
        {
           
            this.menuTitle = menuTitle;
            m_bShowMenuTitle = true;
            m_bBackButtonEnabled = true;
            m_bShowPurchase = true;
            m_bAButtonEnabled = false;
            m_sSelectText = "Select";
            m_v2fPositionOffset = Vector2.Zero;
            m_bUseSmallFont = false;
            // Both directions take half a second, which sets how fast TransitionPosition and
            // TransitionAlpha change for this screen.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

		public override void HandleInput(InputState input)
		{
			if (menuEntries.Count > 0)
			{
				if (input.IsMenuUp(ControllingPlayer))
				{
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
					selectedEntry--;
					
					// Moving up from the first entry wraps to the last. With three entries, 0
					// becomes -1 and then 2.
					if (selectedEntry < 0)
						selectedEntry = menuEntries.Count - 1;
				}

				if (input.IsMenuDown(ControllingPlayer))
				{
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
					selectedEntry++;

					// Moving down from the last entry wraps back to 0.
					if (selectedEntry >= menuEntries.Count)
						selectedEntry = 0;
				}
			}

			PlayerIndex playerIndex;
			// Select, cancel and purchase form an else-if chain, so only one acts per frame. A
			// select press on an empty list does nothing and also stops cancel from being checked
			// in that frame.
			if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
			{
                if (menuEntries.Count > 0)
                {
                    OnSelectEntry(selectedEntry, playerIndex);
                }
			}
			else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
			{
                OnCancel(playerIndex);
			}
            else if (m_bShowPurchase && input.IsNewButtonPress(Buttons.X, null, out playerIndex))
            {
                // Any exception thrown by the Guide calls is caught and turned into a sign-in
                // message box on top of this screen.
                try
                {
                    // The marketplace only opens while the game runs in trial mode. In the full
                    // game the X press has no effect.
                    if (Guide.IsTrialMode)
                    {
                        Guide.ShowMarketplace(playerIndex);
                    }
                }
                catch
                {
                    string message = "Sign In with a LIVE profile\n to purchase the game.";
                    MessageBoxScreen messageBox = new MessageBoxScreen(message, true);
                    ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }

            }
		}

		protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
		{
            ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");
			// The entry raises its Selected event, which is where derived screens attach their
			// actions.
			menuEntries[selectedEntry].OnSelectEntry(playerIndex);
		}

        protected virtual void OnPurchase(PlayerIndex playerIndex)
        {
            ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");

        }

		/// <summary>
		/// When the back button is disabled, cancel is ignored and the screen stays open.
		/// </summary>
		protected virtual void OnCancel(PlayerIndex playerIndex)
		{
            if (m_bBackButtonEnabled)
            {
                ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionSelect");
                ExitScreen();
            }
		}

		/// <summary>
		/// Matches the EventHandler signature so it can be attached directly to an entry's Selected
		/// event.
		/// </summary>
		protected void OnCancel(object sender, PlayerIndexEventArgs e)
		{
			OnCancel(e.PlayerIndex);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
													   bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// Update each nested MenuEntry object.
			for (int i = 0; i < menuEntries.Count; i++)
			{
				// No entry counts as highlighted while another screen has focus, so its pulse
				// fades out.
				bool isSelected = IsActive && (i == selectedEntry);

				menuEntries[i].Update(this, isSelected, gameTime);
			}
		}

		public override void Draw(GameTime gameTime)
		{
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // On a 1280x720 viewport before any offset, the list starts at (490, 310): 150 left of
            // centre and 70 below the title line.
            Vector2 v2fMenuOrigin = m_v2fPositionOffset + new Vector2(viewport.Width / 2 - 150, viewport.Height / 3 + 70);

			// set transitionOffset to the normalized offset vector for the menu's current state: entering/leaving
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // If we entered on the screen, the menu comes in from left
            // Otherwise it comes in from the right
			if (ScreenState == ScreenState.TransitionOn)
			{
                // Squaring the transition position eases the motion. At position 0.5 the offset is
                // 0.25, so the list sits 64 pixels left while entering.
                v2fMenuOrigin.X -= (transitionOffset * 256);
			}
			else //transition off menu is off to the right
			{
                // In every state other than TransitionOn, including Active where the offset is 0,
                // the list is pushed right by up to 512 pixels.
                v2fMenuOrigin.X += (transitionOffset * 512);
			}

            spriteBatch.Begin();

			// Draw each menu entry in turn.
			for (int i = 0; i < menuEntries.Count; i++)
			{
				MenuEntry menuEntry = menuEntries[i];

				bool isSelected = IsActive && (i == selectedEntry);

				menuEntry.Draw(this, v2fMenuOrigin, isSelected, gameTime);
                
				// Move to the next menu entry position.
                v2fMenuOrigin.Y += menuEntry.GetHeight(this);
			}
			
            // Draw the title
            if (m_bShowMenuTitle)
            {
                // Make the menu slide into place during transitions, using a
                // power curve to make things look more interesting (this makes
                // the movement slow down as it nears the end).
                Vector2 titleOrigin = new Vector2(viewport.Width / 2, viewport.Height / 3);
                // Half the measured size is used as the draw origin, so the title is centred on
                // titleOrigin.
                Vector2 titlePosition = font.MeasureString(menuTitle) / 2;
                Color color = new Color(255, 255, 255, TransitionAlpha);

                Color titleColor = new Color(0, 0, 0, TransitionAlpha);

                float titleScale = 1.25f;
                titleOrigin.Y -= transitionOffset * 100;

                // The black copy is drawn first, shifted one pixel down and right, so the white
                // copy on top reads as having a shadow.
                spriteBatch.DrawString(font, menuTitle, titleOrigin, titleColor,
                    0, titlePosition - Vector2.One, titleScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, menuTitle, titleOrigin, color, 0,
                    titlePosition, titleScale, SpriteEffects.None, 0);
            }
			
			spriteBatch.End();
	
            // Buttons are also drawn while exiting, so they can slide away with the screen instead
            // of vanishing. A covered screen does not draw them.
            if (IsExiting || IsActive)
            {
			    // Draw the buttons (only when not covered)
                DrawButtons(transitionOffset, spriteBatch, gameTime);
            }
		}

         /// <summary>
        /// Draws the UI buttons for this screen
        /// </summary>
        public void DrawButtons(float fTransitionOffset, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The button font draws the controller symbols, and the main font draws their labels.
            SpriteFont font = ScreenManager.FontButtons;
            SpriteFont fontMain = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).

            Vector2 v2fButtonStartPosition = new Vector2(viewport.TitleSafeArea.Bottom - 100);

            double totalSeconds = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(totalSeconds * 6) + 1;
            // The symbols pulse between scale 0.5 and 0.6 at the same rate as the selected menu
            // entry.
            float scaleButtons = 0.5f + pulsate * 0.05f;
            float scaleText = 0.75f;

            Color colorFront = Color.Black;
            Color colorShadow = Color.Gray;
            Color colorButtonSymbol = Color.White;

            colorFront.A = TransitionAlpha;
            colorShadow.A = TransitionAlpha;
            colorButtonSymbol.A = TransitionAlpha;

            spriteBatch.Begin();
            float fLineHeight = 40.0f;

            // Only the Y of the start vector is used. The transition offset pushes the hints up to
            // 100 pixels down, off the bottom, while the screen fades.
            Vector2 v2fButtonPosition = new Vector2(viewport.TitleSafeArea.Left + 100, v2fButtonStartPosition.Y + fTransitionOffset * 100);
            Vector2 buttonOrigin;
            if (m_bBackButtonEnabled)
            {
                // Draw back button
                buttonOrigin = font.MeasureString(")") / 2;

                spriteBatch.DrawString(font, ")",
                        v2fButtonPosition,
                        colorButtonSymbol, 0, buttonOrigin, scaleButtons, SpriteEffects.None, 0);

                buttonOrigin = fontMain.MeasureString(Resources.Back) / 2;

                // Each label sits one line height below its symbol.
                v2fButtonPosition.Y += fLineHeight;
                
                spriteBatch.DrawString(fontMain, Resources.Back,
                    v2fButtonPosition + Vector2.One,
                    colorShadow, 0, buttonOrigin, scaleText, SpriteEffects.None, 0);
                spriteBatch.DrawString(fontMain, Resources.Back,
                    v2fButtonPosition,
                    colorFront, 0, buttonOrigin, scaleText, SpriteEffects.None, 0);
            }


            // The select hint also shows whenever the list has entries, even with
            // m_bAButtonEnabled false.
            if (m_bAButtonEnabled || menuEntries.Count > 0)
            {
                // draw A button
                v2fButtonPosition.X = (viewport.TitleSafeArea.Right - 100);
                // Y is reset because the back button block may already have moved it down one
                // line.
                v2fButtonPosition.Y = (v2fButtonStartPosition.Y + fTransitionOffset * 100);

                
                buttonOrigin = font.MeasureString("'") / 2;
                spriteBatch.DrawString(font, "'",
                        v2fButtonPosition,
                        colorButtonSymbol, 0, buttonOrigin, scaleButtons, SpriteEffects.None, 0);

                buttonOrigin = fontMain.MeasureString(m_sSelectText) / 2;

                v2fButtonPosition.Y += fLineHeight;
                
                spriteBatch.DrawString(fontMain, m_sSelectText,
                    v2fButtonPosition + Vector2.One,
                    colorShadow, 0, buttonOrigin, scaleText, SpriteEffects.None, 0);
                spriteBatch.DrawString(fontMain, m_sSelectText,
                    v2fButtonPosition,
                    colorFront, 0, buttonOrigin, scaleText, SpriteEffects.None, 0);
                
            }

            // The purchase hint is centred horizontally and shows only in trial mode, which
            // matches the X button check in HandleInput.
            if (m_bShowPurchase && Guide.IsTrialMode)
            {
                string sPurchaseText = "Get Full Game";
                v2fButtonPosition.X = viewport.Width / 2;
                buttonOrigin = font.MeasureString("&") / 2;
                // This places the symbol a line height plus a quarter of its measured height above
                // the safe-area bottom, so its label lands just above that edge.
                v2fButtonPosition.Y = viewport.TitleSafeArea.Bottom - fLineHeight - (buttonOrigin.Y/2);

                spriteBatch.DrawString(font, "&",
                        v2fButtonPosition,
                        colorButtonSymbol, 0, buttonOrigin, scaleButtons, SpriteEffects.None, 0);

                buttonOrigin = fontMain.MeasureString(sPurchaseText) / 2;
                
                v2fButtonPosition.Y += fLineHeight;

                spriteBatch.DrawString(fontMain, sPurchaseText,
                    v2fButtonPosition + Vector2.One,
                    colorShadow, 0, buttonOrigin, scaleText, SpriteEffects.None, 0);
                spriteBatch.DrawString(fontMain, sPurchaseText,
                    v2fButtonPosition,
                    colorFront, 0, buttonOrigin, scaleText, SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }

	}
}
