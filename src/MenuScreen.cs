using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;

namespace Pendoku
{

    /// <summary>
    /// Base class for screens that contain a menu of options.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        private string menuTitle;
        private List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into menuEntries in the order they were added. HandleInput keeps it in range while
        /// the list is non-empty.
        /// </summary>
        public int selectedEntry = 0;

	private InputState inp = new InputState();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of menu  entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // Half a second each way. TransitionPosition below moves from 0 to 1 over this span.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

	/// <summary>
	/// Up and down wrap around the ends of the list. Every action plays a cue after its handler
	/// runs. Cancel is part of the else chain on MenuRight, so it is only handled on a frame where
	/// MenuRight is not set.
	/// </summary>
	public override void HandleInput(InputState input)
        {
	    inp = input;
            if (input.MenuUp)
            {
                selectedEntry--;
                if (selectedEntry < 0)
                {
                    // Moving up from the first entry selects the last one.
                    selectedEntry = menuEntries.Count - 1;
                }
		PendokuGame.soundBank.PlayCue("rotate");
            }
            if (input.MenuDown)
            {
                    selectedEntry++;
                    if (selectedEntry >= menuEntries.Count)
                    {
                        // Moving down from the last entry selects the first one.
                        selectedEntry = 0;
                    }
		    
		PendokuGame.soundBank.PlayCue("rotate");
                
            }
            if (input.MenuSelect)
            {
                OnSelectEntry(selectedEntry);
		PendokuGame.soundBank.PlayCue("rotate");
            }
            if (input.MenuLeft)
            {
                    OnLeftEntry(selectedEntry);
                    
		PendokuGame.soundBank.PlayCue("rotate");
            }
            if (input.MenuRight)
            {
                    OnRightEntry(selectedEntry);
                    
		PendokuGame.soundBank.PlayCue("rotate");
            }
            else if (input.MenuCancel)
            {
                OnCancel();
                PendokuGame.soundBank.PlayCue("putdown");
            }
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex)
        {
            menuEntries[selectedEntry].OnSelectEntry();
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnRightEntry(int entryIndex)
        {
            menuEntries[selectedEntry].OnRightEntry();
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnLeftEntry(int entryIndex)
        {
            menuEntries[selectedEntry].OnLeftEntry();
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, EventArgs e)
        {
            OnCancel();
        }


        /// <summary>
        /// Deletes the saved game file
        /// </summary>
        public bool deleteSavedGame()
        {
            if ( PendokuGame.canSave &&
                (PendokuGame.StorageDevice != null) &&
                PendokuGame.StorageDevice.IsConnected)
            {

                // Open a storage container.
                StorageContainer container =
                    PendokuGame.StorageDevice.OpenContainer("Pendoku Savedata");

                // Get the path of the save game.
                string filename = System.IO.Path.Combine(container.Path, "pendoku.sav");

                // Delete the file to wipe out any save game that already exists.
                System.IO.File.Delete(filename);

                container.Dispose();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same deletion as deleteSavedGame, for callers that have no menu instance.
        /// </summary>
        public static bool deleteSavedGameStatic()
        {
            if ( PendokuGame.canSave &&
                (PendokuGame.StorageDevice != null) &&
                PendokuGame.StorageDevice.IsConnected)
            {
                // Open a storage container.
                StorageContainer container =
                    PendokuGame.StorageDevice.OpenContainer("Pendoku Savedata");

                // Get the path of the save game.
                string filename = System.IO.Path.Combine(container.Path, "pendoku.sav");

                // Delete the file to wipe out any save game that already exists.
                System.IO.File.Delete(filename);

                container.Dispose();
                return true;
            }
            return false;
        }

        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested menu entry.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // A menu that is not active, such as one covered by a popup, shows no entry as
                // selected.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 position = new Vector2(PendokuGame.ScreenWidth / 2, 200);

            // Squaring eases the motion. At TransitionPosition 0.5 the offset is 0.25, so the
            // title sits 25 pixels above its rest position.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.Y += transitionOffset * 256;
            else
                position.Y += transitionOffset * 512;


            // Draw each menu entry in turn.
            spriteBatch.Begin();
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
                
                position.Y += menuEntry.GetHeight(this) * 1.05f;
            }


            // Draw the menu title
            Vector2 titlePosition = new Vector2(640, 80);
            // Half the measured size as origin centres the title on titlePosition.
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            // Alpha follows TransitionAlpha, so the title fades in and out with the screen.
            Color titleColor = new Color(192, 192, 192, (int)TransitionAlpha);
            float titleScale = 1.75f;


            titlePosition.Y -= transitionOffset * 100;

            // A black copy at 95% scale is drawn first, under the translucent title, so it shows
            // through as the title fades.
            spriteBatch.DrawString(font, menuTitle, titlePosition,
                                    Color.Black, 0, titleOrigin, titleScale * 0.95f,
                                    SpriteEffects.None, 0);
            spriteBatch.DrawString(font, menuTitle, titlePosition,
                                    titleColor, 0, titleOrigin, titleScale,
                                    SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
