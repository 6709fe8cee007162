/*
 * Builds the main menu and rebuilds it when the game leaves trial mode or when the static
 * needsUpdated flag is set, with the checks running in Update before the base menu logic. Each
 * entry's Selected handler pushes another screen onto the ScreenManager: a start-game menu, the
 * loading screen for gameplay, options or high scores, or message boxes for instructions, credits,
 * purchase errors and exit confirmation. canPurchaseTrial and the unlock handler look up the same
 * signed-in gamer, the one matching PendokuGame.player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace Pendoku
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen() : base("PENDOKU")
        {
            // Create our menu entries.
            MakeMainMenu();
        }

        /// <summary>
        /// When waitForSettings is true, the menu holds only a Loading placeholder until something
        /// calls MakeMainMenu, such as Update once needsUpdated is set.
        /// </summary>
        public MainMenuScreen(bool waitForSettings) : base("PENDOKU")
        {
            // With false this behaves like the parameterless constructor and builds the full menu
            // at once.
            if (!waitForSettings)
            {
                MakeMainMenu();
            }
            else
            {
                // The placeholder takes row index 0, so it is drawn where the first real entry
                // will later appear.
                MenuEntries.Add(new MenuEntry("Loading", 0));
            }
        }

        /// <summary>
        /// Rebuilds every entry from scratch. index counts rows so each entry gets the next
        /// 50-pixel slot below the previous one. For example, in the full version with a save
        /// found: New Game 0, Load Game 1, Options 2, High Scores 3, Instructions 4, Credits 5,
        /// Exit 6.
        /// </summary>
        private void MakeMainMenu()
        {
            // Update calls this again, so without clearing, each rebuild would append a second
            // copy of every entry.
            MenuEntries.Clear();

            int index = 0;

            bool saveFound = PendokuGame.checkForSaveGame();
            MenuEntry newGame = new MenuEntry("New Game", index++);
            MenuEntries.Add(newGame);
            // Load Game is offered only in the full version and only when a save exists. Otherwise
            // Options moves up to row 1.
            if (!Guide.IsTrialMode)
            {
                if (saveFound)
                {
                    MenuEntry loadGame = new MenuEntry("Load Game", index++);
                    loadGame.Selected += LoadGameMenuEntrySelected;
                    MenuEntries.Add(loadGame);
                }
            }
            MenuEntry options = new MenuEntry("Options", index++);
            // Handlers can be attached after construction because nothing can be selected until
            // the menu is updated.
            newGame.Selected += PlayGameMenuEntrySelected;
            options.Selected += OptionsMenuEntrySelected;

            MenuEntries.Add(options);
            
            MenuEntry scores = new MenuEntry("High Scores", index++);
            scores.Selected += HighScoreMenuEntrySelected;
            MenuEntries.Add(scores);

            MenuEntry instructions = new MenuEntry("Instructions", index++);
            instructions.Selected += instructionsMenuEntrySelected;
            MenuEntries.Add(instructions);

            // The unlock row appears only when canPurchaseTrial is true, which requires trial
            // mode. It therefore never shows in the full version.
            if (canPurchaseTrial())
            {
                MenuEntry unlock = new MenuEntry("Unlock Full Version", index++);
                unlock.Selected += unlockMenuEntrySelected;
                MenuEntries.Add(unlock);
            }

            MenuEntry credits = new MenuEntry("Credits", index++);
            credits.Selected += creditsMenuEntrySelected;
            MenuEntries.Add(credits);

            MenuEntry exitEntry = new MenuEntry("Exit", index++);
            exitEntry.Selected += OnCancel;
            MenuEntries.Add(exitEntry);

            // Every signed-in gamer's presence is marked as at the menu on each rebuild, not only
            // the current player's.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
            }


        }

        /// <summary>
        /// Returns true only in trial mode when the signed-in gamer whose PlayerIndex equals
        /// PendokuGame.player is signed in to Live and may purchase content. It returns false when
        /// no signed-in gamer has that index.
        /// </summary>
        public static bool canPurchaseTrial()
        {
            if (Guide.IsTrialMode)
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == PendokuGame.player)
                    {
                        if (gamer != null)
                        {
                            if (gamer.IsSignedInToLive)
                            {
                                if (gamer.Privileges.AllowPurchaseContent)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region Handle Input



        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, EventArgs e)
        {
            StartGameMenuScreen startGameMenuScreen = new StartGameMenuScreen();
            ScreenManager.AddScreen(startGameMenuScreen);
        }

        /// <summary>
        /// Walks the same gamer list as canPurchaseTrial. The marketplace opens for the matching
        /// gamer when purchase is allowed.
        /// </summary>
        void unlockMenuEntrySelected(object sender, EventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == PendokuGame.player)
                    {
                        if (gamer != null)
                        {
                            if (gamer.IsSignedInToLive)
                            {
                                if (gamer.Privileges.AllowPurchaseContent)
                                {
                                    Guide.ShowMarketplace(gamer.PlayerIndex);
                                }
                                else
                                {
                                    // A Live-signed-in gamer without the purchase privilege gets
                                    // this message box instead of the marketplace.
                                    MessageBoxScreen messageBoxScreen = new MessageBoxScreen(
                                        "You must be signed in", "to Live to purchase", "this content.");

                                    ScreenManager.AddScreen(messageBoxScreen);
                                }
                            }
                        }
                        else
                        {
                            MessageBoxScreen messageBoxScreen = new MessageBoxScreen(
                            "You must be signed in", "to Live to purchase", "this content.");

                            ScreenManager.AddScreen(messageBoxScreen);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Event handler for when the High Scores menu entry is selected.
        /// </summary>
        void HighScoreMenuEntrySelected(object sender, EventArgs e)
        {
            // High Scores and Options pass false to LoadingScreen.Load, while Load Game passes
            // true.
            LoadingScreen.Load(ScreenManager, false, new HighScoreScreen());
        }

        void LoadGameMenuEntrySelected(object sender, EventArgs e)
        {
            // GameplayScreen is built with true and is only reached when a save was found at menu
            // build time.
            LoadingScreen.Load(ScreenManager, true, new GameplayScreen(true));
        }


        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, EventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, new OptionsMenuScreen());
        }




        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel()
        {
            // The button labels come from PendokuGame so the prompt names the right buttons. Only
            // Accepted is handled, and it exits the game.
            MessageBoxScreen messageBoxScreen = new MessageBoxScreen("Are you sure you want",
                                            "to exit Pendoku?", PendokuGame.AButton + ": Quit " + PendokuGame.BButton + ": Cancel");
            messageBoxScreen.Accepted += ConfirmExitMessageBoxAccepted;
            ScreenManager.AddScreen(messageBoxScreen);
        }

        public void instructionsMenuEntrySelected(Object sender, EventArgs e)
        {
            // The button names are taken from PendokuGame when the box is built, so the text
            // matches the labels used elsewhere.
            MessageBoxScreen instructionsBoxScreen = new MessageBoxScreen(
                "   ",
                "INSTRUCTIONS:",
                "   ",
                "Press and hold the " + PendokuGame.AButton + " button to pick up",
                "a piece. " + PendokuGame.LBumper + " and " + PendokuGame.RBumper + " rotate pieces.",
                "Release " + PendokuGame.AButton + " to set the piece down or",
                "fit it into the grid.",
                "   ",
                "The numbers should form a valid Sudoku solution:",
                "The digits 1 through 9 should appear once in every",
                "row, column, and 3x3 grid square.",
                "   "
                ); ScreenManager.AddScreen(instructionsBoxScreen);
        }

        public void creditsMenuEntrySelected(Object sender, EventArgs e)
        {
            MessageBoxScreen creditsBoxScreen = new MessageBoxScreen(
                "   ",
                "CREDITS",
                "   ",
                "DESIGN AND TESTING:",
                "A. Reyes",
                "B. Lindqvist",
                "D. Okafor",
                "   "
                );
            // Both accepting and cancelling chain to the second credits page, so either way of
            // dismissing the first page shows it.
            creditsBoxScreen.Accepted += showCreditsTwo;
            creditsBoxScreen.Cancelled += showCreditsTwo;
            ScreenManager.AddScreen(creditsBoxScreen);
        }

        public void showCreditsTwo(Object sender, EventArgs e)
        {
            MessageBoxScreen creditsBoxScreen = new MessageBoxScreen(
                "   ",
                "Special Thanks to:",
                "   ",
                "Tom & Nina <3",
                "Greta",
                "Boris",
                "   ");
            // This page subscribes no handlers, so the credits chain ends when it is dismissed.
            ScreenManager.AddScreen(creditsBoxScreen);
        }


        #endregion

        /// <summary>
        /// Captured once, when the class is initialised. Update clears it after the first frame
        /// that sees trial mode off, so the unlock rebuild happens only once.
        /// </summary>
        public static bool wasTrial = Guide.IsTrialMode;

        /// <summary>
        /// Set from outside this class to request a rebuild. It pairs with the waitForSettings
        /// constructor, which replaces the Loading placeholder on the next Update.
        /// </summary>
        public static bool needsUpdated = false;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // After a purchase, this rebuild adds Load Game if a save exists and drops the unlock
            // entry.
            if (wasTrial && !Guide.IsTrialMode)
            {
                wasTrial = false;
                MakeMainMenu();
            }

            if (needsUpdated)
            {
                // The flag is reset after rebuilding, so one request causes exactly one rebuild.
                MakeMainMenu();
                needsUpdated = false;
            }
            // The base update runs after any rebuild, so input this frame acts on the new entry
            // list.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #region Xbox Functions
        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Accepting the exit confirmation ends the game through the ScreenManager's Game.
            ScreenManager.Game.Exit();
        }
        #endregion
    }
}
