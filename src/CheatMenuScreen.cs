/*
 * Shows a cheat menu with an Enter Cheat entry, one on/off entry for each feature whose unlocked
 * flag is set in PendokuGame.prefs, and Back. Text typed into the on-screen keyboard arrives in
 * mCheat through the keyboard's callback. Update then hands it to checkCheatCodes, which sets the
 * matching unlocked flag, shows a message box and rebuilds the menu so the new entry appears. Each
 * toggle flips its public static flag, writes the same value into prefs, switches off the flags it
 * conflicts with and relabels the entries. Back and cancel both save settings and load the options
 * screen.
 */
using System;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace Pendoku
{
    class CheatMenuScreen : MenuScreen
    {
        /// <summary>
        /// Static initializers run once, the first time the class is used, so after that these
        /// copies follow prefs only through this screen's handlers. Each handler writes the static
        /// flag and its pref together, and the values outlive each screen instance.
        /// </summary>
        public static bool frobnicate = PendokuGame.prefs.Frobnicate;
        public static bool heatherMode = PendokuGame.prefs.HeatherMode;
        public static bool fuzzyMode = PendokuGame.prefs.FuzzyMode;
        public static bool symbolMode = PendokuGame.prefs.SymbolMode;
        public static bool debugMode = PendokuGame.prefs.DebugMode;
        public static bool invisibleTiles = PendokuGame.prefs.InvisibleTiles;
        public static bool puzzleMode = PendokuGame.prefs.PuzzleMode;


        /// <summary>
        /// Each entry field is assigned only when its feature's unlocked flag is set and stays null
        /// otherwise, which is why SetMenuEntryText tests the same flag before touching it.
        /// </summary>
        MenuEntry frobnicateMenuEntry;
        MenuEntry heatherModeMenuEntry;
        MenuEntry fuzzyModeMenuEntry;
        MenuEntry invisibleTilesMenuEntry;
        MenuEntry symbolModeMenuEntry;
        MenuEntry debugModeMenuEntry;
        MenuEntry puzzleModeMenuEntry;

        /// <summary>
        /// Holds the last keyboard entry. doneWithInput sets it, Update and checkCheatCodes read
        /// it, and it is emptied after every check. It is also passed back to the keyboard as its
        /// default text.
        /// </summary>
        public string mCheat;

        public CheatMenuScreen()
            : base("Cheats")
        {
            MakeMenu();
            

            // Every signed-in gamer's presence is set to VersusComputer while the screen is built.
            foreach (SignedInGamer person in Gamer.SignedInGamers)
            {
                person.Presence.PresenceMode = GamerPresenceMode.VersusComputer;
            }
        }

        /// <summary>
        /// Indexes are handed out in list order, so they stay contiguous whatever is unlocked. With
        /// nothing unlocked the menu is Enter Cheat (0) and Back (1); with all seven features
        /// unlocked, Back gets index 8. Toggle entries start with empty text, so the
        /// SetMenuEntryText call at the end is what labels them.
        /// </summary>
        private void MakeMenu()
        {
            // Create our menu entries.
            int currentIndex = 0;

            MenuEntries.Clear();

            MenuEntry cheatMenuEntry = new  MenuEntry("Enter Cheat", currentIndex++);
            cheatMenuEntry.Selected += new EventHandler<EventArgs>(CheatMenuEntrySelected);
            MenuEntries.Add(cheatMenuEntry);


            if (PendokuGame.prefs.FrobnicateUnlocked)
            {
                frobnicateMenuEntry = new MenuEntry(string.Empty, currentIndex++);
                frobnicateMenuEntry.Selected += new EventHandler<EventArgs>(FrobnicateMenuEntrySelected);
                MenuEntries.Add(frobnicateMenuEntry);
            }

            if (PendokuGame.prefs.HeatherModeUnlocked)
            {
                heatherModeMenuEntry = new MenuEntry(string.Empty, currentIndex++);
                heatherModeMenuEntry.Selected += new EventHandler<EventArgs>(heatherModeMenuEntrySelected);
                MenuEntries.Add(heatherModeMenuEntry);
            }

            if (PendokuGame.prefs.FuzzyModeUnlocked)
            {
                fuzzyModeMenuEntry = new MenuEntry(string.Empty, currentIndex++);
                fuzzyModeMenuEntry.Selected += new EventHandler<EventArgs>(fuzzyModeMenuEntrySelected);
                MenuEntries.Add(fuzzyModeMenuEntry);
            }

            if (PendokuGame.prefs.InvisibleTilesUnlocked)
            {
                invisibleTilesMenuEntry = new MenuEntry(string.Empty, currentIndex++);
                invisibleTilesMenuEntry.Selected += new EventHandler<EventArgs>(invisibleTilesMenuEntrySelected);
                MenuEntries.Add(invisibleTilesMenuEntry);
            }

            if (PendokuGame.prefs.SymbolModeUnlocked)
            {
                symbolModeMenuEntry = new MenuEntry(string.Empty, currentIndex++);
                symbolModeMenuEntry.Selected += new EventHandler<EventArgs>(symbolModeMenuEntrySelected);
                MenuEntries.Add(symbolModeMenuEntry);
            }

            if (PendokuGame.prefs.DebugModeUnlocked)
            {
                debugModeMenuEntry = new MenuEntry(string.Empty, currentIndex++);
                debugModeMenuEntry.Selected += new EventHandler<EventArgs>(debugModeMenuEntrySelected);
                MenuEntries.Add(debugModeMenuEntry);
            }

            if (PendokuGame.prefs.PuzzleModeUnlocked)
            {
                puzzleModeMenuEntry = new MenuEntry(string.Empty, currentIndex++);
                puzzleModeMenuEntry.Selected += new EventHandler<EventArgs>(puzzleModeMenuEntrySelected);
                MenuEntries.Add(puzzleModeMenuEntry);
            }

            MenuEntry backMenuEntry = new MenuEntry("Back", currentIndex++);
            backMenuEntry.Selected += new EventHandler<EventArgs>(BackMenuEntrySelected);

            // Add entries to the menu.
            MenuEntries.Add(backMenuEntry);

            SetMenuEntryText();
        }

        /// <summary>
        /// Called after a feature is unlocked, so MakeMenu re-reads every unlocked flag and adds
        /// the new entry.
        /// </summary>
        private void rebuildScreen()
        {

            MenuEntries.Clear();

            MakeMenu();
        }




        /// <summary>
        /// Event handler for when the Change Storage Device menu entry is selected.
        /// </summary>
        void changeStorageDeviceEntrySelected(object sender, EventArgs e)
        {
            PendokuGame.pickDevice();
        }


        /// <summary>
        /// Turning this flag on switches off invisibleTiles and fuzzyMode; turning it off leaves
        /// the other flags alone. The conflicts across the handlers are symmetric: invisibleTiles,
        /// fuzzyMode and this flag exclude one another, and invisibleTiles, symbolMode and
        /// debugMode each exclude puzzleMode, which excludes all three in return.
        /// </summary>
        void heatherModeMenuEntrySelected(object sender, EventArgs e)
        {
            heatherMode = !heatherMode;
            PendokuGame.prefs.HeatherMode = heatherMode;

            if (heatherMode)
            {
                // Flipping a flag only when it is set is the same as setting it to false, and the
                // pref is written alongside so the two agree.
                if (invisibleTiles)
                {
                    invisibleTiles = !invisibleTiles;
                    PendokuGame.prefs.InvisibleTiles = invisibleTiles;
                }

                if (fuzzyMode)
                {
                    fuzzyMode = !fuzzyMode;
                    PendokuGame.prefs.FuzzyMode = fuzzyMode;
                }
            }

            SetMenuEntryText();
        }


        void fuzzyModeMenuEntrySelected(object sender, EventArgs e)
        {
            // Turning fuzzyMode on clears invisibleTiles and heatherMode; turning it off clears
            // nothing.
            fuzzyMode = !fuzzyMode;
            PendokuGame.prefs.FuzzyMode = fuzzyMode;

            if (fuzzyMode)
            {
                if (invisibleTiles)
                {
                    invisibleTiles = !invisibleTiles;
                    PendokuGame.prefs.InvisibleTiles = invisibleTiles;
                }

                if (heatherMode)
                {
                    heatherMode = !heatherMode;
                    PendokuGame.prefs.HeatherMode = heatherMode;

                }
            }


            SetMenuEntryText();
        }


        /// <summary>
        /// Turning puzzleMode on clears invisibleTiles, symbolMode and debugMode, and also switches
        /// error highlighting off.
        /// </summary>
        void puzzleModeMenuEntrySelected(object sender, EventArgs e)
        {
            puzzleMode = !puzzleMode;
            PendokuGame.prefs.PuzzleMode = puzzleMode;

            if (puzzleMode)
            {
                if (invisibleTiles)
                {
                    invisibleTiles = !invisibleTiles;
                    PendokuGame.prefs.InvisibleTiles = invisibleTiles;
                    // A message box appears only when puzzleMode forces invisibleTiles off; the
                    // symbolMode and debugMode conflicts are cleared silently.
                    ScreenManager.AddScreen(new MessageBoxScreen("No."));
                }

                if (symbolMode)
                {
                    symbolMode = !symbolMode;
                    PendokuGame.prefs.SymbolMode = symbolMode;

                }

                if (debugMode)
                {
                    debugMode = !debugMode;
                    PendokuGame.prefs.DebugMode = debugMode;

                }

                if (PendokuGame.prefs.HighlightErrors)
                {
                    // The saved pref and the static copy held by OptionsMenuScreen are cleared in
                    // one statement so they agree.
                    PendokuGame.prefs.HighlightErrors = OptionsMenuScreen.highlightErrors = false;
                }
            }


            SetMenuEntryText();
        }


        void debugModeMenuEntrySelected(object sender, EventArgs e)
        {
            // Turning debugMode on clears puzzleMode; turning it off touches nothing else.
            debugMode = !debugMode;
            PendokuGame.prefs.DebugMode = debugMode;

            if (debugMode && puzzleMode)
            {
                    puzzleMode = !puzzleMode;
                    PendokuGame.prefs.PuzzleMode = puzzleMode;

            }


            SetMenuEntryText();
        }


        void invisibleTilesMenuEntrySelected(object sender, EventArgs e)
        {
            // Turning invisibleTiles on clears heatherMode, fuzzyMode and puzzleMode, and shows a
            // message box only when it clears puzzleMode.
            invisibleTiles = !invisibleTiles;
            PendokuGame.prefs.InvisibleTiles = invisibleTiles;

            if (invisibleTiles)
            {
                if (heatherMode)
                {
                    heatherMode = !heatherMode;
                    PendokuGame.prefs.HeatherMode = heatherMode;

                }
                if (fuzzyMode)
                {
                    fuzzyMode = !fuzzyMode;
                    PendokuGame.prefs.FuzzyMode = fuzzyMode;
                }
                if (puzzleMode)
                {
                    puzzleMode = !puzzleMode;
                    PendokuGame.prefs.PuzzleMode = puzzleMode;
                    ScreenManager.AddScreen(new MessageBoxScreen("No."));
                }
             }


            SetMenuEntryText();
        }

        void symbolModeMenuEntrySelected(object sender, EventArgs e)
        {
            // Like debugMode, symbolMode conflicts only with puzzleMode.
            symbolMode = !symbolMode;
            PendokuGame.prefs.SymbolMode = symbolMode;

            if (symbolMode && puzzleMode)
            {
                puzzleMode = !puzzleMode;
                PendokuGame.prefs.PuzzleMode = puzzleMode;

            }


            SetMenuEntryText();
        }



        /// <summary>
        /// Rewrites every visible toggle's label from the static flags; for example, fuzzyMode true
        /// gives "Fuzzy Mode: on". Each line is guarded by the unlocked flag MakeMenu used, because
        /// the entry field is null while its feature is locked. An unlocked flag must therefore
        /// always be followed by a rebuild before this runs.
        /// </summary>
        void SetMenuEntryText()
        {

            if (PendokuGame.prefs.FrobnicateUnlocked)
                frobnicateMenuEntry.Text = "Frobnicate: " + (frobnicate ? "on" : "off");

            if (PendokuGame.prefs.HeatherModeUnlocked)
                heatherModeMenuEntry.Text = "Heather Mode: " + (heatherMode ? "on" : "off");

            if (PendokuGame.prefs.FuzzyModeUnlocked)
                fuzzyModeMenuEntry.Text = "Fuzzy Mode: " + (fuzzyMode ? "on" : "off");

            if (PendokuGame.prefs.SymbolModeUnlocked)
                symbolModeMenuEntry.Text = "Symbol Mode: " + (symbolMode ? "on" : "off");

            if (PendokuGame.prefs.InvisibleTilesUnlocked)
                invisibleTilesMenuEntry.Text = "Invisible Tiles: " + (invisibleTiles ? "on" : "off");


            if (PendokuGame.prefs.DebugModeUnlocked)
                debugModeMenuEntry.Text = "\"Debug Mode\": " + (debugMode ? "on" : "off");


            if (PendokuGame.prefs.PuzzleModeUnlocked)
                puzzleModeMenuEntry.Text = "Puzzle Mode: " + (puzzleMode ? "on" : "off"); 

        }

        /// <summary>
        /// Event handler for when the Frobnicate menu entry is selected.
        /// </summary>
        void FrobnicateMenuEntrySelected(object sender, EventArgs e)
        {
            // frobnicate conflicts with no other flag, so its toggle clears nothing else.
            frobnicate = !frobnicate;
            PendokuGame.prefs.Frobnicate = frobnicate;


            SetMenuEntryText();
        }


        void CheatMenuEntrySelected(object sender, EventArgs e)
        {

            // Opens the on-screen keyboard for player one with the previous entry as default text.
            // The result comes back through doneWithInput, and no state object is passed.
            Guide.BeginShowKeyboardInput(PlayerIndex.One, "Cheat Entry", "Enter Cheat:", mCheat, doneWithInput, null);
        }


        //gets the data entered by the user  
        public void doneWithInput(IAsyncResult ar)
        {
            // EndShowKeyboardInput returns null when the input is cancelled, and Update skips
            // null.
            mCheat = Guide.EndShowKeyboardInput(ar);
        }

        /// <summary>
        /// The keyboard calls back on its own thread, so the code is checked here, on the game's
        /// thread, where the menu and the screen list may change.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // checkCheatCodes empties mCheat, so each entry is handled on one frame only.
            if (!string.IsNullOrEmpty(mCheat))
                checkCheatCodes();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        public void checkCheatCodes()
        {
            // Matching is exact and case-sensitive, as a C# string switch compares ordinally. An
            // unknown code or an already unlocked feature does nothing.
            switch (mCheat)
            {
                case "frobnicate":
                    if (!PendokuGame.prefs.FrobnicateUnlocked)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("Frobnicate Unlocked!"));
                        // The unlocked flag is set before rebuildScreen so MakeMenu creates and
                        // labels the new entry. Setting it afterwards would leave the entry field
                        // null when SetMenuEntryText next tests the flag.
                        PendokuGame.prefs.FrobnicateUnlocked = true;
                        rebuildScreen();

                    }
                    break;

                case "heheher":
                    if (!PendokuGame.prefs.HeatherModeUnlocked)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("Heather Mode Unlocked!"));
                        PendokuGame.prefs.HeatherModeUnlocked = true;
                        rebuildScreen();
                    }
                    break;

                case "nowyouseeit":
                    if (!PendokuGame.prefs.InvisibleTilesUnlocked)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("Invisible Tiles Unlocked!"));
                        PendokuGame.prefs.InvisibleTilesUnlocked = true;
                        rebuildScreen();
                    }
                    break;

                case "highschoolenglish":
                    if (!PendokuGame.prefs.SymbolModeUnlocked)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("Symbol Mode Unlocked!"));
                        PendokuGame.prefs.SymbolModeUnlocked = true;
                        rebuildScreen();
                    }
                    break;

                case "debugmodewinkwink":
                    if (!PendokuGame.prefs.DebugModeUnlocked)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("\"Debug Mode ;) ;)\" Unlocked!"));
                        PendokuGame.prefs.DebugModeUnlocked = true;
                        rebuildScreen();
                    }
                    break;

                case "nonumbersthx":
                    if (!PendokuGame.prefs.PuzzleModeUnlocked)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("Puzzle Mode Unlocked!"));
                        PendokuGame.prefs.PuzzleModeUnlocked = true;
                        rebuildScreen();
                    }
                    break;

                case "fzyroxmysox":
                    if (!PendokuGame.prefs.FuzzyModeUnlocked)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("Fuzzy Mode Unlocked!"));
                        PendokuGame.prefs.FuzzyModeUnlocked = true;
                        rebuildScreen();
                    }
                    break;
            }

            // Every path clears the input, unknown codes included, so a wrong entry is not
            // rechecked and the keyboard next opens with empty default text.
            mCheat = String.Empty;
        }

        /// <summary>
        /// Event handler for when the Back menu entry is selected.
        /// </summary>
        void BackMenuEntrySelected(object sender, EventArgs e)
        {
            // Settings are saved before the options screen is loaded. OnCancel repeats the same
            // two steps, so leaving by cancel saves too.
            PendokuGame.SaveSettings();

            LoadingScreen.Load(ScreenManager, false, new OptionsMenuScreen());
        }


        protected override void OnCancel()
        {
            PendokuGame.SaveSettings();

            LoadingScreen.Load(ScreenManager, false, new OptionsMenuScreen());
        }
    }
}
