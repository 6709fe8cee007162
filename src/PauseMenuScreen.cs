/*
 * Shows a pause popup over the running game, built from menu entries whose event handlers change
 * preferences, the theme, the volumes or the game itself. Most handlers push a MessageBoxScreen
 * and subscribe to its Accepted or Cancelled events, so one choice can chain through several
 * confirmation boxes before anything happens. The handlers share static state with other screens:
 * the gameplay screen held in mGame, PendokuGame.prefs, BackgroundScreen.BG,
 * OptionsMenuScreen.highlightErrors and GameplayScreen.isPaused. Each way of leaving the menu, by
 * resuming, restarting or confirming a quit, saves the settings and clears
 * GameplayScreen.isPaused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;


namespace Pendoku
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// Static, so every instance shares one reference, and each new PauseMenuScreen overwrites
        /// it; the handlers act on whichever gameplay screen was passed in last.
        /// </summary>
        private static GameplayScreen mGame;
        /// <summary>
        /// These entries are kept in fields so the handlers can rewrite their Text or level after
        /// the menu is built.
        /// </summary>
        private MenuEntry backgroundMenuEntry;
        private VolumeMenuEntry musicVolumeMenuEntry;
        private VolumeMenuEntry sfxVolumeMenuEntry;
        private MenuEntry instructionsMenuEntry;
        public MenuEntry highlightErrorsMenuEntry;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(GameplayScreen g)
            : base("Paused")
        {
            // Set before MakeMenu, because the handlers wired there read mGame when they run.
            mGame = g;

            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;

            // Builds the entry list once; the order of the Add calls is the order the base class
            // cycles through with up and down.
            MakeMenu();
        }
        private void MakeMenu()
        {
            // Post-incremented on each construction, so Resume gets 0, Restart gets 1, and so on
            // in display order.
            int index = 0;
            // Clearing first means the list is rebuilt rather than appended to if MakeMenu ever
            // runs again.
            MenuEntries.Clear();

            MenuEntry resumeEntry = new MenuEntry("Resume Game", index++);
            // Resume uses the OnCancel overload, so it saves settings, unpauses and exits exactly
            // like pressing cancel.
            resumeEntry.Selected += OnCancel;
            MenuEntries.Add(resumeEntry);


            // Selecting this entry does not restart at once; it only opens a confirmation box.
            MenuEntry restartEntry = new MenuEntry("Restart This Game", index++);
            restartEntry.Selected += restartGameMenuEntrySelected;
            MenuEntries.Add(restartEntry);


            instructionsMenuEntry = new MenuEntry("Instructions", index++);
            instructionsMenuEntry.Selected += instructionsMenuEntrySelected;
            MenuEntries.Add(instructionsMenuEntry);




            // The label is built from the stored preference, so the menu opens showing the current
            // On or Off state.
            highlightErrorsMenuEntry = new MenuEntry("", index++);
            highlightErrorsMenuEntry.Selected += highlightErrorsMenuEntrySelected;
            highlightErrorsMenuEntry.Text = "Highlight Errors: " + (PendokuGame.prefs.HighlightErrors ? "On" : "Off");
            MenuEntries.Add(highlightErrorsMenuEntry);

            // Subscribes to Lefted and Righted for cycling; Selected is also wired, and it steps
            // forward just like Right.
            backgroundMenuEntry = new LRMenuEntry("", index++);
            backgroundMenuEntry.Text = "Theme: " + BackgroundScreen.BG.ToString();
            backgroundMenuEntry.Selected += BackgroundMenuEntrySelected;
            backgroundMenuEntry.Lefted += new EventHandler<EventArgs>(BackgroundMenuEntryLefted);
            backgroundMenuEntry.Righted += new EventHandler<EventArgs>(BackgroundMenuEntryRighted);
            MenuEntries.Add(backgroundMenuEntry);


            // Starts from the media player's live volume, so the bar matches what is playing now.
            musicVolumeMenuEntry = new VolumeMenuEntry("Music Volume", index++, MediaPlayer.Volume);
            musicVolumeMenuEntry.Lefted += new EventHandler<EventArgs>(musicVolumeMenuEntryLefted);
            musicVolumeMenuEntry.Righted += new EventHandler<EventArgs>(musicVolumeMenuEntryRighted);
            MenuEntries.Add(musicVolumeMenuEntry);

            // Starts from the game's stored effects volume rather than from the audio engine.
            sfxVolumeMenuEntry = new VolumeMenuEntry("SFX Volume", index++, PendokuGame.SfxVolume);
            sfxVolumeMenuEntry.Lefted += new EventHandler<EventArgs>(sfxVolumeMenuEntryLefted);
            sfxVolumeMenuEntry.Righted += new EventHandler<EventArgs>(sfxVolumeMenuEntryRighted);
            MenuEntries.Add(sfxVolumeMenuEntry);


            // The last entry depends on the storage device: with one, it saves before exiting,
            // without one, it only exits. Either way it is the last entry, so moving up from
            // Resume wraps to it.
            if (PendokuGame.deviceExists())
            {
                MenuEntry saveAndExitEntry = new MenuEntry("Save And Exit", index++);
                saveAndExitEntry.Selected += onSave;
                MenuEntries.Add(saveAndExitEntry);
            }
            else
            {
                MenuEntry exitGameEntry = new MenuEntry("Exit Game", index++);
                exitGameEntry.Selected += QuitGameMenuEntrySelected;
                MenuEntries.Add(exitGameEntry);
            }
        }
        public void restartGameMenuEntrySelected(object sender, EventArgs e)
        {
            // When the user selects "reset", we ask them to confirm
            MessageBoxScreen confirmRestartMessageBox = new MessageBoxScreen
                (new string[] {
                    "Are you sure you want", 
                    "to restart this game?", 
                    PendokuGame.AButton + 
                    ": Yes " + 
                    PendokuGame.BButton + 
                    ": No"});
            // Only Accepted is subscribed, so declining the box runs nothing in this screen.
            confirmRestartMessageBox.Accepted += resetTheGame;

            ScreenManager.AddScreen(confirmRestartMessageBox);
        }
        /// <summary>
        /// Runs only after the restart is confirmed: it reshuffles the pieces first, then closes
        /// the pause menu through OnCancel so play resumes on the new layout.
        /// </summary>
        public void resetTheGame(object sender, EventArgs e)
        {
            mGame.shufflePieces();
            OnCancel();
        }


        public void instructionsMenuEntrySelected(object sender, EventArgs e)
        {
            // When the user selects "show instructions", we'll show them the instructions
            MessageBoxScreen instructionsMessageBox = new MessageBoxScreen
                (new string[] {
                    "   ", 
                    "INSTRUCTIONS:", 
                    "   ", 
                    "Press and hold the " + PendokuGame.AButton + 
                    " button to pick up", 
                    "a piece. " +
                    PendokuGame.LBumper + " and " + PendokuGame.RBumper +
                    " rotate pieces.", 
                    "Release " + PendokuGame.AButton + " to set the piece down or",
                    "fit it into the grid.",
                    "   ",
                    "The numbers should form a valid Sudoku solution:",
                    "The digits 1 through 9 should appear once in every",
                    "row, column, and 3x3 grid square.",
                    "   "});

            // The box is added on top of this popup; the pause menu stays underneath until the box
            // is dismissed.
            ScreenManager.AddScreen(instructionsMessageBox);
        }

        /// <summary>
        /// Event handler for when the user selects the quit entry. Asks the
        /// user to confirm before leaving the game.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, EventArgs e)
        {
            // When the user selects "quit", we ask them to confirm
            string confirm = PendokuGame.AButton + ": Quit " + 
                PendokuGame.BButton + ": Cancel";
            // The last line is built from the platform button names, so the prompt names the real
            // buttons for Quit and Cancel.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen
                (new string[] {"Are you sure you want", "to quit this game?", confirm});

            // Accepting goes back to the main menu; this handler is also the Cancelled and
            // Accepted target of the save and trial boxes in onSave.
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox);
        }

        //switchers
        private void highlightErrorsMenuEntrySelected(object sender, EventArgs e)
        {
            // While highlighting has not been used in this game, the player is warned first,
            // because the message says turning it on disables the badge; after that it toggles
            // straight away.
            if (!mGame.usedHighlight)
            {
                string confirm = PendokuGame.AButton + ": Yes " + PendokuGame.BButton + ": No";
                MessageBoxScreen confirmMsgBox = new MessageBoxScreen(new string[] {
                    "Turning on Highlight Errors", 
                    "will disable the badge!", 
                    "Are you sure you want to?", 
                    confirm});

                // determines what to do next
                confirmMsgBox.Accepted += turnHighlightErrorsOn;

                ScreenManager.AddScreen(confirmMsgBox);
            }
            else
            {
                // Flips the stored preference and copies it into OptionsMenuScreen.highlightErrors
                // so both screens read the same value.
                PendokuGame.prefs.HighlightErrors = !PendokuGame.prefs.HighlightErrors;
                OptionsMenuScreen.highlightErrors = PendokuGame.prefs.HighlightErrors;
                // The label is rebuilt from the new value, so it shows On after a flip from Off
                // and the reverse.
                highlightErrorsMenuEntry.Text = "Highlight Errors: " + (PendokuGame.prefs.HighlightErrors ? "On" : "Off");
            }
        }

        /// <summary>
        /// Runs only when the warning box is accepted; like the direct path it flips the preference
        /// rather than setting it, then mirrors it and refreshes the label.
        /// </summary>
        private void turnHighlightErrorsOn(object sender, EventArgs e)
        {
            // enable highlight errors
            PendokuGame.prefs.HighlightErrors = !PendokuGame.prefs.HighlightErrors;
            OptionsMenuScreen.highlightErrors = PendokuGame.prefs.HighlightErrors;
            highlightErrorsMenuEntry.Text = "Highlight Errors: " + (PendokuGame.prefs.HighlightErrors ? "On" : "Off");
        }

        /// <summary>
        /// Three outcomes: a trial that can be bought offers an unlock, a trial that cannot only
        /// explains, and a full version saves. Each path can end in the quit confirmation.
        /// </summary>
        private void onSave(object sender, EventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                // trial function
                if (MainMenuScreen.canPurchaseTrial())
                {
                    // Accepting goes to buyNowHandler; cancelling falls through to the quit
                    // confirmation, so the player can still leave without buying.
                    string confirm = PendokuGame.AButton + ": Yes " + PendokuGame.BButton + ": No";
                    MessageBoxScreen buyMessageBox = new MessageBoxScreen(new string[] {
                        "Saving is disabled in",
                        "trial version. Unlock now?",
                        confirm});
                    buyMessageBox.Accepted += new EventHandler<EventArgs>(buyNowHandler);
                    buyMessageBox.Cancelled += new EventHandler<EventArgs>(QuitGameMenuEntrySelected);

                    ScreenManager.AddScreen(buyMessageBox);

                }
                else
                {
                    // Both events go to the quit confirmation, so any dismissal continues toward
                    // exiting without saving.
                    MessageBoxScreen buyMessageBox = new MessageBoxScreen(new string[] {"Saving is disabled in", "trial version."});
                    buyMessageBox.Cancelled += new EventHandler<EventArgs>(QuitGameMenuEntrySelected);
                    buyMessageBox.Accepted += new EventHandler<EventArgs>(QuitGameMenuEntrySelected);

                    ScreenManager.AddScreen(buyMessageBox);
                }

            }
            else
            {
                // The game is saved before the confirmation appears; dismissing it either way then
                // opens the quit box, so the player is still asked before leaving.
                mGame.SaveGame();
                MessageBoxScreen savedMessageBox = new MessageBoxScreen(new string[] { "Game saved!" });
                savedMessageBox.Cancelled += new EventHandler<EventArgs>(QuitGameMenuEntrySelected);
                savedMessageBox.Accepted += new EventHandler<EventArgs>(QuitGameMenuEntrySelected);

                ScreenManager.AddScreen(savedMessageBox);
            }
        }

        /// <summary>
        /// Acts only for the signed-in gamer whose PlayerIndex equals PendokuGame.player; if no
        /// signed-in gamer matches, the loop ends and nothing is shown.
        /// </summary>
        void buyNowHandler(object sender, EventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                foreach (SignedInGamer g in Gamer.SignedInGamers)
                {

                    if (g.PlayerIndex == PendokuGame.player)
                    {
                        if (g != null)
                        {
                            if (g.IsSignedInToLive)
                            {
                                // Both Live sign-in and the purchase privilege are needed before
                                // the marketplace opens; a missing privilege gets the same sign-in
                                // message.
                                if (g.Privileges.AllowPurchaseContent)
                                {
                                    Guide.ShowMarketplace(g.PlayerIndex);
                                    // The game is saved right after the marketplace is opened, so
                                    // progress made in the trial is kept.
                                    mGame.SaveGame();
                                }
                                else
                                {
                                    MessageBoxScreen buyMessageBox = new MessageBoxScreen(new string[] {
                                        "You must be signed in",
                                        "to Live to purchase",
                                        "this content."});
                                    ScreenManager.AddScreen(buyMessageBox);
                                }
                            }
                            else
                            {
                                MessageBoxScreen buyMessageBox = new MessageBoxScreen(new string[] {
                                    "You must be signed in",
                                    "to Live to purchase",
                                    "this content."});
                                ScreenManager.AddScreen(buyMessageBox);
                            }

                        }
                        else
                        {
                            MessageBoxScreen buyMessageBox = new MessageBoxScreen(new string[] {
                                "You must be signed in",
                                "to Live to purchase",
                                "this content."});
                            ScreenManager.AddScreen(buyMessageBox);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The A button steps forward like Right. Example: with BG at Wolf, BG + 1 passes Wolf and
        /// is reset to Fall.
        /// </summary>
        private void BackgroundMenuEntrySelected(object sender, EventArgs e)
        {
            //next background
            BackgroundScreen.BG = BackgroundScreen.BG + 1;
            // Going past Wolf, the last theme, wraps to Fall, and going below Fall wraps to Wolf
            // in the left handler.
            if (BackgroundScreen.BG > BackgroundScreen.BGType.Wolf)
            {
                BackgroundScreen.BG = BackgroundScreen.BGType.Fall;
            }
            // The new theme is applied at once, the label is refreshed, and the enum is stored as
            // an int in prefs so the settings save on exit keeps it.
            BackgroundScreen.SetBackground(BackgroundScreen.BG);
            backgroundMenuEntry.Text = "Theme: " + BackgroundScreen.BG.ToString();
            PendokuGame.prefs.Background = (int)BackgroundScreen.BG;
        }

        /// <summary>
        /// Example: with BG at Fall, BG - 1 falls below Fall and is reset to Wolf, closing the loop
        /// the right handler opens.
        /// </summary>
        private void BackgroundMenuEntryLefted(object sender, EventArgs e)
        {
            //previous background
            BackgroundScreen.BG = BackgroundScreen.BG - 1;
            if (BackgroundScreen.BG < BackgroundScreen.BGType.Fall)
            {
                BackgroundScreen.BG = BackgroundScreen.BGType.Wolf;
            }
            BackgroundScreen.SetBackground(BackgroundScreen.BG);
            backgroundMenuEntry.Text = "Theme: " + BackgroundScreen.BG.ToString();
            PendokuGame.prefs.Background = (int)BackgroundScreen.BG;
        }
        /// <summary>
        /// Same steps as BackgroundMenuEntrySelected, so A and Right always give the same theme.
        /// </summary>
        private void BackgroundMenuEntryRighted(object sender, EventArgs e)
        {
            //next background
            BackgroundScreen.BG = BackgroundScreen.BG + 1;
            if (BackgroundScreen.BG > BackgroundScreen.BGType.Wolf)
            {
                BackgroundScreen.BG = BackgroundScreen.BGType.Fall;
            }
            BackgroundScreen.SetBackground(BackgroundScreen.BG);
            backgroundMenuEntry.Text = "Theme: " + BackgroundScreen.BG.ToString();
            PendokuGame.prefs.Background = (int)BackgroundScreen.BG;
        }

        void musicVolumeMenuEntryLefted(object sender, EventArgs e)
        {
            // Volume steps by 0.1 and is clamped to the media player's range, 0 to 1. The clamp
            // also absorbs float drift, for example ten steps down from 1.0 may land just below
            // zero.
            musicVolumeMenuEntry.level -= .1f;
            if (musicVolumeMenuEntry.level < 0.0f)
            {
                musicVolumeMenuEntry.level = .0f;
            }
            // The clamped level is written straight to the media player, so the change is heard
            // immediately.
            MediaPlayer.Volume = musicVolumeMenuEntry.level;
        }
        void musicVolumeMenuEntryRighted(object sender, EventArgs e)
        {
            musicVolumeMenuEntry.level += .1f;
            // Upper limit 1.0; example: 0.95 + 0.1 gives 1.05, which is clamped back to 1.0.
            if (musicVolumeMenuEntry.level > 1.0f)
            {
                musicVolumeMenuEntry.level = 1.0f;
            }
            MediaPlayer.Volume = musicVolumeMenuEntry.level;
        }
        void sfxVolumeMenuEntryLefted(object sender, EventArgs e)
        {
            sfxVolumeMenuEntry.level -= .1f;
            if (sfxVolumeMenuEntry.level < 0.0f)
            {
                sfxVolumeMenuEntry.level = .0f;
            }
            // The level is stored in PendokuGame.SfxVolume before it is applied, so the value is
            // kept along with the other settings.
            PendokuGame.SfxVolume = sfxVolumeMenuEntry.level;
            PendokuGame.engine.GetCategory("Default").SetVolume(PendokuGame.SfxVolume);
            // The audio engine is updated right after the category volume is set, so the new level
            // takes effect without waiting for the next game update.
            PendokuGame.engine.Update();
        }
        void sfxVolumeMenuEntryRighted(object sender, EventArgs e)
        {
            sfxVolumeMenuEntry.level += .1f;
            // Effects may go up to 2.0, twice the music limit; example: 1.95 + 0.1 gives 2.05,
            // clamped to 2.0.
            if (sfxVolumeMenuEntry.level > 2.0f)
            {
                sfxVolumeMenuEntry.level = 2.0f;
            }
            PendokuGame.SfxVolume = sfxVolumeMenuEntry.level;
            PendokuGame.engine.GetCategory("Default").SetVolume(PendokuGame.SfxVolume);
            PendokuGame.engine.Update();
        }

        private void onLoad(object sender, EventArgs e)
        {
            mGame.LoadGame();
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {

            // Save the settings.
            PendokuGame.SaveSettings();
            // Saves settings first, then replaces the screens with a fresh background and main
            // menu through the loading screen.
            LoadingScreen.Load(ScreenManager, false, new GameScreen[] {
                        new BackgroundScreen(), new MainMenuScreen()});
            // The pause flag is cleared here too, because this path leaves without calling
            // OnCancel.
            GameplayScreen.isPaused = false;
        }

        /// <summary>
        /// Called for Resume, for the base class cancel input and after a restart, so each of these
        /// saves settings and unpauses before the screen exits.
        /// </summary>
        protected override void OnCancel()
        {
            // Save the settings.
            PendokuGame.SaveSettings();
            GameplayScreen.isPaused = false;
            base.OnCancel();
        }
        #endregion

        #region Draw


        /// <summary>
        /// Darkens the game beneath before drawing the menu over it; at a TransitionAlpha of 255
        /// the fade amount is 255 * 2 / 3 = 170, so part of the game stays visible.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Draw the options screen
            base.Draw(gameTime);
        }


        #endregion
    }
}
