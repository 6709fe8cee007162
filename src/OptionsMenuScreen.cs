/*
 * Presents an options menu that edits persisted preferences: difficulty, error highlighting,
 * theme, music and effects volume, cheat unlocks, saved-game deletion and the storage device. Each
 * handler writes the new value to PendokuGame.prefs and to any static copy other screens read,
 * then refreshes the labels through SetMenuEntryText. Cheat codes arrive asynchronously from the
 * system keyboard, wait in mCheat, and are matched in Update. A match sets unlock flags and
 * rebuilds the menu, whose entries depend on what is unlocked and on whether a saved game exists.
 * Settings are saved when leaving through Back, cancel or the cheat menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Pendoku
{
    class OptionsMenuScreen : MenuScreen
    {
        public enum Difficulty { Easy, Medium, Difficult, Devious };
        /// <summary>
        /// These static fields are set from the preferences once, when the type is first used. They
        /// outlive each menu instance, so later screens see the last chosen values.
        /// </summary>
        public static Difficulty currentDifficulty = (Difficulty) PendokuGame.prefs.Difficulty;
        public static bool highlightErrors = PendokuGame.prefs.HighlightErrors;

        MenuEntry difficultyMenuEntry;
        MenuEntry backgroundMenuEntry;
        MenuEntry highlightErrorsMenuEntry;
        MenuEntry changeStorageDeviceEntry;
		VolumeMenuEntry musicVolumeMenuEntry;
        VolumeMenuEntry sfxVolumeMenuEntry;
		
        public OptionsMenuScreen()
            : base("Options")
        {
            MakeMenu();
            // Sets each signed-in gamer's rich-presence mode to a fixed numeric value cast to
            // GamerPresenceMode.
            foreach (SignedInGamer sig in Gamer.SignedInGamers)
                sig.Presence.PresenceMode = (GamerPresenceMode) 51;
        }
		
		/// <summary>
		/// Rebuilds every entry from scratch. The counter i gives each entry its position, so an
		/// entry added conditionally shifts the position of every entry after it.
		/// </summary>
		private void MakeMenu()
		{
			int i = 0;
            MenuEntries.Clear();
            // Difficulty and theme use LRMenuEntry so that left and right presses raise Lefted and
            // Righted.
            difficultyMenuEntry = new LRMenuEntry(string.Empty, i++);
            difficultyMenuEntry.Selected += DifficultyMenuEntrySelected;
            difficultyMenuEntry.Lefted += DifficultyMenuEntryLefted;
            difficultyMenuEntry.Righted += DifficultyMenuEntryRighted;
            MenuEntries.Add(difficultyMenuEntry);
        	
			highlightErrorsMenuEntry = new MenuEntry(string.Empty, i++);
            highlightErrorsMenuEntry.Selected += HighlightErrorsMenuEntrySelected;
            MenuEntries.Add(highlightErrorsMenuEntry);
        	
			backgroundMenuEntry = new LRMenuEntry(string.Empty, i++);
            backgroundMenuEntry.Selected += BackgroundMenuEntrySelected;
            backgroundMenuEntry.Lefted += BackgroundMenuEntryLefted;
            backgroundMenuEntry.Righted += BackgroundMenuEntryRighted;
            MenuEntries.Add(backgroundMenuEntry);
        	
            musicVolumeMenuEntry = new VolumeMenuEntry("Music Volume", i++, PendokuGame.MusicVolume);
            musicVolumeMenuEntry.Lefted += musicVolumeMenuEntryLefted;
            musicVolumeMenuEntry.Righted += musicVolumeMenuEntryRighted;
            MenuEntries.Add(musicVolumeMenuEntry);
			
            sfxVolumeMenuEntry = new VolumeMenuEntry("SFX Volume", i++, PendokuGame.SfxVolume);
            sfxVolumeMenuEntry.Lefted += sfxVolumeMenuEntryLefted;
            sfxVolumeMenuEntry.Righted += sfxVolumeMenuEntryRighted;
            MenuEntries.Add(sfxVolumeMenuEntry);
			
			// Once anything is unlocked, this entry opens the cheat menu; otherwise it asks for a
			// code. The two handlers' names differ only in the case of their first letter.
			if (PendokuGame.prefs.anythingUnlocked)
			{
				MenuEntry cheatMenuEntry = new MenuEntry("Cheats", i++);
				cheatMenuEntry.Selected += cheatMenuEntrySelected;
				MenuEntries.Add(cheatMenuEntry);
			}
			else
			{
                MenuEntry cheatMenuEntry = new MenuEntry("Enter Cheat", i++);
				cheatMenuEntry.Selected += CheatMenuEntrySelected;
				MenuEntries.Add(cheatMenuEntry);
			}
						
			// The delete entry appears only if a saved game is found while the menu is being
			// built, so the menu must be rebuilt after a deletion.
			if (PendokuGame.checkForSaveGame())
            {
				MenuEntry deleteMenuEntry = new MenuEntry("Clear Saved Game", i++);
                deleteMenuEntry.Selected += DeleteMenuEntrySelected;
                MenuEntries.Add(deleteMenuEntry);
			}
            changeStorageDeviceEntry = new MenuEntry(string.Empty, i++);
            changeStorageDeviceEntry.Selected += changeStorageDeviceEntrySelected;
            MenuEntries.Add(changeStorageDeviceEntry);
            MenuEntry back = new MenuEntry("Back", i++);
            back.Selected += BackMenuEntrySelected;
            MenuEntries.Add(back);

            // This call must come after the entries above exist, because it writes their labels.
            SetMenuEntryText();
		}
		
		/// <summary>
		/// Holds the last text typed on the keyboard and is also passed to the keyboard as its
		/// default text; null or empty means there is nothing to check.
		/// </summary>
		public string mCheat;
		private void CheatMenuEntrySelected(object sender, EventArgs e)
        {
			// The keyboard prompt is asynchronous; doneWithInput keeps the text and Update checks it.
			Guide.BeginShowKeyboardInput(PlayerIndex.One,"Cheat Entry","Enter Cheat:",mCheat,doneWithInput,null);
        }
		
		/// <summary>
		/// Runs when the keyboard closes and only stores the result, leaving Update to act on it.
		/// </summary>
		public void doneWithInput(IAsyncResult ar)
		{
			mCheat = Guide.EndShowKeyboardInput(ar);
		}

		/// <summary>
		/// The keyboard calls back on its own thread, so the code is checked here, on the game's
		/// thread, where the menu and the screen list may change.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Any non-empty text is checked once, because checkCheatCodes empties mCheat whether
			// or not the text matched.
			if (!string.IsNullOrEmpty(mCheat))
				checkCheatCodes();
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
		
		public void checkCheatCodes()
		{
			// Each code unlocks its feature only if it is still locked, so re-entering a known
			// code does nothing, and unrecognized text is dropped without a message.
			switch(mCheat)
			{
			     case "frobnicate":
			          if(!PendokuGame.prefs.FrobnicateUnlocked)
				      {
					      PendokuGame.prefs.anythingUnlocked = true;
					      ScreenManager.AddScreen(new MessageBoxScreen(new String[] { "Frobnicate Unlocked!"} ));
					      PendokuGame.prefs.FrobnicateUnlocked = true;
					      // Rebuilding replaces "Enter Cheat" with "Cheats", now that
					      // anythingUnlocked is set.
					      rebuildScreen();
				      } break;
			     case "heheher":
			          if(!PendokuGame.prefs.HeatherModeUnlocked)
				      {
					      PendokuGame.prefs.anythingUnlocked = true;
					      ScreenManager.AddScreen(new MessageBoxScreen(new String[] { "Marigold Mode Unlocked!"} ));
					      PendokuGame.prefs.HeatherModeUnlocked = true;
					      rebuildScreen();
				      } break;
			     case "nowyouseeit":
			          if(!PendokuGame.prefs.InvisibleTilesUnlocked)
				      {
					      PendokuGame.prefs.anythingUnlocked = true;
					      ScreenManager.AddScreen(new MessageBoxScreen(new String[] { "Invisible Tiles Unlocked!"} ));
					      PendokuGame.prefs.InvisibleTilesUnlocked = true;
					      rebuildScreen();
				      } break;
				case "highschoolenglish":
					  if(!PendokuGame.prefs.SymbolModeUnlocked)
				      {
					      PendokuGame.prefs.anythingUnlocked = true;
					      ScreenManager.AddScreen(new MessageBoxScreen(new String[] { "Symbol Mode Unlocked!"} ));
					      PendokuGame.prefs.SymbolModeUnlocked = true;
					      rebuildScreen();
				      } break;
				case "debugmodewinkwink":
					  if(!PendokuGame.prefs.DebugModeUnlocked)
				      {
					      PendokuGame.prefs.anythingUnlocked = true;
					      ScreenManager.AddScreen(new MessageBoxScreen(new String[] { "\"Debug Mode ;) ;)\" Unlocked!"} ));
					      PendokuGame.prefs.DebugModeUnlocked = true;
					      rebuildScreen();
				      } break;
				case "nonumbersthx":
					  if(!PendokuGame.prefs.PuzzleModeUnlocked)
				      {
					      PendokuGame.prefs.anythingUnlocked = true;
					      ScreenManager.AddScreen(new MessageBoxScreen(new String[] { "Puzzle Mode Unlocked!"} ));
					      PendokuGame.prefs.PuzzleModeUnlocked = true;
					      rebuildScreen();
				      } break;
				case "fzyroxmysox":
					  if(!PendokuGame.prefs.FuzzyModeUnlocked)
				      {
					      PendokuGame.prefs.anythingUnlocked = true;
					      ScreenManager.AddScreen(new MessageBoxScreen(new String[] { "Fuzzy Mode Unlocked!"} ));
					      PendokuGame.prefs.FuzzyModeUnlocked = true;
					      rebuildScreen();
				      } break;
			} mCheat = string.Empty;
		}
        
		private void rebuildScreen()
		{
			// MakeMenu clears the entries itself, so this first clear changes nothing.
			MenuEntries.Clear();
			MakeMenu();
		}

        private void changeStorageDeviceEntrySelected(object sender, System.EventArgs e)
        {
            PendokuGame.pickDevice();
        }

		private void SetMenuEntryText()
        {
        	// The storage label shows the device state as of the last refresh, not live.
        	if(PendokuGame.deviceExists())
            	changeStorageDeviceEntry.Text = "Storage Device: Connected";
        	else
        		changeStorageDeviceEntry.Text = "Storage Device: None";
        	
			difficultyMenuEntry.Text = "Difficulty: " + currentDifficulty;

			highlightErrorsMenuEntry.Text = "Highlight Errors: "
                + (highlightErrors ? "on" : "off");
            
            backgroundMenuEntry.Text = "Theme: "+ BackgroundScreen.BG.ToString();
        }

        private void HighlightErrorsMenuEntrySelected(object sender, EventArgs e)
        {
            highlightErrors = !highlightErrors;
			PendokuGame.prefs.HighlightErrors = highlightErrors;
			// Error highlighting and puzzle mode are kept apart. Turning highlighting on switches
			// puzzle mode off both in the preferences and in CheatMenuScreen's static copy.
			if((highlightErrors) && (PendokuGame.prefs.PuzzleMode))
				PendokuGame.prefs.PuzzleMode = CheatMenuScreen.puzzleMode = false;

            SetMenuEntryText();
        }

        private void DifficultyMenuEntrySelected(object sender, EventArgs e)
        {
            // Steps forward, skipping Devious while it is locked: from Difficult the step lands on
            // Devious, moves one past it and wraps to Easy.
            currentDifficulty++;
            if ((currentDifficulty == Difficulty.Devious) && (!PendokuGame.prefs.DeviousUnlocked))
                currentDifficulty++;
            if (currentDifficulty > Difficulty.Devious)
                currentDifficulty = Difficulty.Easy;

            SetMenuEntryText();
			PendokuGame.prefs.Difficulty = (int) currentDifficulty;
        }

        private void DifficultyMenuEntryLefted(object sender, EventArgs e)
        {
            // Stepping below Easy wraps to the highest level available, which is Devious if
            // unlocked and Difficult otherwise.
            currentDifficulty--;
            if (currentDifficulty < Difficulty.Easy){
                if (PendokuGame.prefs.DeviousUnlocked)
                    currentDifficulty = Difficulty.Devious;
                else
                    currentDifficulty = Difficulty.Difficult;
            }

            SetMenuEntryText();
			
			PendokuGame.prefs.Difficulty = (int) currentDifficulty;
        }
		
        private void DifficultyMenuEntryRighted(object sender, EventArgs e)
        {
            // Same stepping as pressing the entry: Devious is skipped while locked, and the value
            // wraps to Easy.
            currentDifficulty++;
            if ((currentDifficulty == Difficulty.Devious) && (!PendokuGame.prefs.DeviousUnlocked))
                currentDifficulty++;
            if (currentDifficulty > Difficulty.Devious)
                currentDifficulty = Difficulty.Easy;

            SetMenuEntryText();
			PendokuGame.prefs.Difficulty = (int) currentDifficulty;
        }
		
        private void BackgroundMenuEntrySelected(object sender, EventArgs e)
        {
			// Themes cycle forward and wrap from Wolf back to Fall.
			BackgroundScreen.BG++;
            if (BackgroundScreen.BG > BackgroundScreen.BGType.Wolf)
                BackgroundScreen.BG = BackgroundScreen.BGType.Fall;

            // SetBackground also stores the preference and flags BackgroundScreen to reload its
            // textures on its next Update.
            BackgroundScreen.SetBackground(BackgroundScreen.BG);
			SetMenuEntryText();
			PendokuGame.prefs.Background = (int) BackgroundScreen.BG;
        }

        private void BackgroundMenuEntryLefted(object sender, EventArgs e)
        {
            // Themes cycle backward and wrap from Fall to Wolf.
            BackgroundScreen.BG--;
            if (BackgroundScreen.BG < BackgroundScreen.BGType.Fall)
                BackgroundScreen.BG = BackgroundScreen.BGType.Wolf;

			BackgroundScreen.SetBackground(BackgroundScreen.BG);
			SetMenuEntryText();
			PendokuGame.prefs.Background = (int) BackgroundScreen.BG;
        }
		
        private void BackgroundMenuEntryRighted(object sender, EventArgs e)
        {
			BackgroundScreen.BG++;
            if (BackgroundScreen.BG > BackgroundScreen.BGType.Wolf)
                BackgroundScreen.BG = BackgroundScreen.BGType.Fall;

            BackgroundScreen.SetBackground(BackgroundScreen.BG);
			SetMenuEntryText();
			PendokuGame.prefs.Background = (int) BackgroundScreen.BG;
        }
		
		
		void musicVolumeMenuEntryLefted(object sender, EventArgs e)
        {
            // Volume moves in steps of 0.1 within 0.0 to 1.0; float steps can drift slightly off
            // exact tenths.
            musicVolumeMenuEntry.level -= 0.1f;
            if (musicVolumeMenuEntry.level < 0.0f)
                musicVolumeMenuEntry.level = 0.0f;
			// The clamped level goes to the preferences and to the game's live value before
			// setVolume applies it.
			PendokuGame.prefs.musicVolume = musicVolumeMenuEntry.level;
			PendokuGame.MusicVolume = musicVolumeMenuEntry.level;
			PendokuGame.setVolume();
        }

        void musicVolumeMenuEntryRighted(object sender, EventArgs e)
        {
            // The upper limit is 1.0, the media player's full volume.
            musicVolumeMenuEntry.level += 0.1f;
            if (musicVolumeMenuEntry.level > 1.0f)
                musicVolumeMenuEntry.level = 1.0f;
			PendokuGame.prefs.musicVolume = musicVolumeMenuEntry.level;
			PendokuGame.MusicVolume = musicVolumeMenuEntry.level;
			PendokuGame.setVolume();
        }

        void sfxVolumeMenuEntryLefted(object sender, EventArgs e)
        {
            // The effects volume steps by 0.1 the same way the music volume does, and stops at
            // 0.0.
            sfxVolumeMenuEntry.level -= 0.1f;
            if (sfxVolumeMenuEntry.level < 0.0f)
                sfxVolumeMenuEntry.level = 0.0f;
			PendokuGame.SfxVolume = sfxVolumeMenuEntry.level;
			PendokuGame.prefs.sfxVolume = sfxVolumeMenuEntry.level;
			PendokuGame.setVolume();
        }

        void sfxVolumeMenuEntryRighted(object sender, EventArgs e)
        {
            sfxVolumeMenuEntry.level += 0.1f;
            // Unlike music, the effects volume may rise to 2.0.
            if (sfxVolumeMenuEntry.level > 2.0f)
                sfxVolumeMenuEntry.level = 2.0f;
			PendokuGame.SfxVolume = sfxVolumeMenuEntry.level;
			PendokuGame.prefs.sfxVolume = sfxVolumeMenuEntry.level;
			PendokuGame.setVolume();
        }
		
		private void DeleteMenuEntrySelected(object sender, EventArgs e)
        {
            // Ask the user to confirm the reset, since this is rather drastic.
			string message = PendokuGame.AButton + ": Yes " + PendokuGame.BButton + ": No";
            MessageBoxScreen confirmDeleteMessageBox = new MessageBoxScreen(new String[] 
            					{"Are you sure you want to", "delete the saved game?", message  });
            // Only acceptance has a handler; nothing here runs when the player declines.
            confirmDeleteMessageBox.Accepted += ConfirmDeleteAccepted;
            ScreenManager.AddScreen(confirmDeleteMessageBox);
        }
		
        private void ConfirmDeleteAccepted(object sender, EventArgs e)
        {
            // Player confirmed the reset, so go ahead and do it.
            deleteSavedGame();
            // MakeMenu checks for a saved game again, so the Clear Saved Game entry drops out once
            // the save is gone.
            MakeMenu();
        }
		
        private void cheatMenuEntrySelected(object sender, EventArgs e)
        {
            // Settings are saved before each way out of this screen, so changes made here persist.
            PendokuGame.SaveSettings();
            LoadingScreen.Load(ScreenManager, false, new CheatMenuScreen());
        }
		

        private void BackMenuEntrySelected(object sender, EventArgs e)
        {
            PendokuGame.SaveSettings();
            LoadingScreen.Load(ScreenManager, false, new MainMenuScreen());
        }
        /// <summary>
        /// Cancelling behaves the same as choosing Back.
        /// </summary>
        protected override void OnCancel()
        {
            // Clean up settings
            PendokuGame.SaveSettings();
            LoadingScreen.Load(ScreenManager, false, new MainMenuScreen());
        }
    }
}
