/*
 * Tests that drive the one shared running game through GameHarness to check cheat codes. Codes
 * typed at the keyboard prompt unlock modes, the Cheats menu turns those modes on and off with
 * some excluding others, and each mode changes the drawn board. The Guide stub answers the
 * keyboard prompt by reading a line from Console.In, so a test swaps standard input before
 * choosing Enter Cheat. PendokuGame.prefs is static and outlives each test, so every test first
 * sets the flags it relies on rather than trusting an earlier test's state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pendoku.Tests
{
    /// <summary>Cheat codes typed at the keyboard prompt, the Cheats menu, and the modes in play.</summary>
    [Collection("Game")]
    public class CheatTests
    {
        /// <summary>
        /// The collection fixture, so every test in the "Game" collection drives the same game
        /// instance.
        /// </summary>
        readonly GameHarness game;

        public CheatTests(GameHarness game) { this.game = game; }

        static void LockEverything()
        {
            // Clears every unlock flag, whatever earlier tests left in the shared prefs.
            PendokuGame.prefs.anythingUnlocked = false;
            PendokuGame.prefs.FrobnicateUnlocked = PendokuGame.prefs.HeatherModeUnlocked = PendokuGame.prefs.InvisibleTilesUnlocked =
                PendokuGame.prefs.SymbolModeUnlocked = PendokuGame.prefs.DebugModeUnlocked = PendokuGame.prefs.PuzzleModeUnlocked =
                PendokuGame.prefs.FuzzyModeUnlocked = false;
        }

        /// <summary>Chooses the menu's Enter Cheat and types the line at the prompt.</summary>
        void Type(MenuScreen menu, string line)
        {
            // A null line gives an empty reader, so ReadLine returns null and the prompt counts as
            // cancelled. An empty string still gives "\n", an empty but answered line.
            Console.SetIn(new StringReader(line == null ? "" : line + "\n"));
            // The stub's BeginShowKeyboardInput reads the line and calls its callback before
            // returning, so the answer is handled within this press.
            game.Choose(menu, "Enter Cheat");
        }

        string[] Message()
        {
            // Throws if no message box comes up on top within WaitFor's 180 frames. The A press
            // dismisses the box so the next step starts back at the menu.
            string[] lines = GameHarness.Lines(game.WaitFor<MessageBoxScreen>());
            game.Press(Buttons.A);
            return lines;
        }

        [Fact]
        public void EachCodeUnlocksItsModeAndOthersChangeNothing()
        {
            LockEverything();
            game.Choose(game.MainMenu(), "Options");
            OptionsMenuScreen options = game.WaitFor<OptionsMenuScreen>();

            // Codes match by case, so "Frobnicate" is wrong while "frobnicate" unlocks. The null
            // entry is a cancelled prompt.
            foreach (string wrong in new[] { "Frobnicate", "", null })
            {
                Type(options, wrong);
                // A box still transitioning off from before is allowed; only a box that is not
                // exiting would mean a message.
                Assert.DoesNotContain(game.ScreenManager.GetScreens(), x => x is MessageBoxScreen && !x.IsExiting);
                Assert.False(PendokuGame.prefs.anythingUnlocked);
            }

            // The keyboard answers on a thread of its own; the menu changes on the game's.
            Console.SetIn(new StringReader("frobnicate\n"));
            // No callback is passed, so nothing is handled yet; the result only carries the typed
            // line.
            IAsyncResult typed = Guide.BeginShowKeyboardInput(PlayerIndex.One, "", "", "", null, null);
            // No frames run during this wait, so doneWithInput must return on its own within five
            // seconds.
            Assert.True(Task.Run(() => options.doneWithInput(typed)).Wait(5000));
            // Straight after the call and before any frame, the menu is unchanged and no box has
            // been added. Message's WaitFor then runs the frames that bring it up.
            Assert.Contains("Enter Cheat", GameHarness.Texts(options));
            Assert.DoesNotContain(game.ScreenManager.GetScreens(), x => x is MessageBoxScreen);
            Assert.Equal(new[] { "Frobnicate Unlocked!" }, Message());
            Assert.True(PendokuGame.prefs.FrobnicateUnlocked);
            // Unlocking adds a Cheats entry to Options, which the next step chooses.
            Assert.Contains("Cheats", GameHarness.Texts(game.WaitFor<OptionsMenuScreen>()));

            game.Choose(options, "Cheats");
            CheatMenuScreen cheats = game.WaitFor<CheatMenuScreen>();
            var codes = new[] {
                ("heheher", "Heather Mode Unlocked!"), ("nowyouseeit", "Invisible Tiles Unlocked!"),
                ("highschoolenglish", "Symbol Mode Unlocked!"), ("debugmodewinkwink", "\"Debug Mode ;) ;)\" Unlocked!"),
                ("nonumbersthx", "Puzzle Mode Unlocked!"), ("fzyroxmysox", "Fuzzy Mode Unlocked!") };
            foreach (var (code, message) in codes)
            {
                Type(cheats, code);
                Assert.Equal(new[] { message }, Message());
            }
            Type(cheats, "heheher");   // already unlocked: no message
            Assert.DoesNotContain(game.ScreenManager.GetScreens(), x => x is MessageBoxScreen && !x.IsExiting);

            // Unlocking shows each mode's entry in this fixed order, but none is turned on.
            Assert.Equal(new[] { "Enter Cheat", "Frobnicate: off", "Heather Mode: off", "Fuzzy Mode: off", "Invisible Tiles: off",
                                 "Symbol Mode: off", "\"Debug Mode\": off", "Puzzle Mode: off", "Back" },
                         GameHarness.Texts(game.WaitFor<CheatMenuScreen>()));
            game.Choose(cheats, "Back");
            game.WaitFor<OptionsMenuScreen>();
        }

        CheatMenuScreen Cheats()
        {
            // Unlocks everything so every mode entry is present whatever state was left before.
            PendokuGame.prefs.anythingUnlocked = PendokuGame.prefs.FrobnicateUnlocked = PendokuGame.prefs.HeatherModeUnlocked =
                PendokuGame.prefs.InvisibleTilesUnlocked = PendokuGame.prefs.SymbolModeUnlocked = PendokuGame.prefs.DebugModeUnlocked =
                PendokuGame.prefs.PuzzleModeUnlocked = PendokuGame.prefs.FuzzyModeUnlocked = true;
            game.Choose(game.MainMenu(), "Options");
            game.Choose(game.WaitFor<OptionsMenuScreen>(), "Cheats");
            return game.WaitFor<CheatMenuScreen>();
        }

        void Toggle(CheatMenuScreen cheats, string mode, bool on)
        {
            // Finds the entry by prefix and presses it only when it reads the opposite state.
            // Calling twice with the same value is harmless. First throws if no entry starts so.
            string text = GameHarness.Texts(cheats).First(t => t.StartsWith(mode));
            if (text.EndsWith(on ? "off" : "on"))
                game.Choose(cheats, mode);
        }

        [Fact]
        public void TheCheatsMenuTogglesModesThatExcludeEachOther()
        {
            CheatMenuScreen cheats = Cheats();
            // All modes off first, since the shared prefs may hold modes from earlier tests.
            foreach (string mode in new[] { "Frobnicate", "Heather", "Fuzzy", "Invisible", "Symbol", "\"Debug", "Puzzle" })
                Toggle(cheats, mode, false);

            Toggle(cheats, "Heather", true);
            // Fuzzy and Heather exclude each other: turning Fuzzy on turns Heather off.
            Toggle(cheats, "Fuzzy", true);
            Assert.True(PendokuGame.prefs.FuzzyMode);
            Assert.False(PendokuGame.prefs.HeatherMode);
            Toggle(cheats, "Invisible", true);
            Assert.False(PendokuGame.prefs.FuzzyMode);

            // Set on so the test can show that Puzzle mode turns highlighting off.
            PendokuGame.prefs.HighlightErrors = true;
            Toggle(cheats, "Symbol", true);
            Toggle(cheats, "\"Debug", true);
            Toggle(cheats, "Puzzle", true);
            // Turning Puzzle on brings up a one-line box, which Message dismisses.
            Assert.Equal(new[] { "No." }, Message());
            Assert.True(PendokuGame.prefs.PuzzleMode);
            Assert.False(PendokuGame.prefs.InvisibleTiles || PendokuGame.prefs.SymbolMode || PendokuGame.prefs.DebugMode ||
                         PendokuGame.prefs.HighlightErrors);
            // Skipping four entries (Enter Cheat, Frobnicate, Heather, Fuzzy) leaves the
            // Invisible, Symbol, Debug and Puzzle entries.
            Assert.Equal(new[] { "Invisible Tiles: off", "Symbol Mode: off", "\"Debug Mode\": off", "Puzzle Mode: on" },
                         GameHarness.Texts(cheats).Skip(4).Take(4));

            Toggle(cheats, "\"Debug", true);
            Assert.False(PendokuGame.prefs.PuzzleMode);
            // Frobnicate excludes nothing, so it stays on alongside the others.
            Toggle(cheats, "Frobnicate", true);
            Assert.True(PendokuGame.prefs.Frobnicate);

            // Options' highlighting and the Cheats menu's puzzle mode exclude each other too.
            Toggle(cheats, "Puzzle", true);
            game.Choose(cheats, "Back");
            OptionsMenuScreen options = game.WaitFor<OptionsMenuScreen>();
            Assert.Contains("Highlight Errors: off", GameHarness.Texts(options));
            game.Choose(options, "Highlight Errors");
            Assert.False(PendokuGame.prefs.PuzzleMode);
            game.Choose(options, "Cheats");
            Assert.Contains("Puzzle Mode: off", GameHarness.Texts(game.WaitFor<CheatMenuScreen>()));
            // Left off so later tests do not draw turned frames.
            Toggle(game.WaitFor<CheatMenuScreen>(), "Frobnicate", false);
        }

        /// <summary>
        /// Runs one frame, then reads ScreenManager's private render target. Pixels are row-major,
        /// so (x, y) is at y * 1280 + x.
        /// </summary>
        Color[] Drawn()
        {
            game.Frames(1);
            RenderTarget2D frame = (RenderTarget2D)typeof(ScreenManager)
                .GetField("drawBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.ScreenManager);
            Color[] pixels = new Color[1280 * 720];
            frame.GetData(pixels);
            return pixels;
        }

        static bool Dark(Color c) { return c.R < 40 && c.G < 40 && c.B < 40; }

        [Fact]
        public void EachModeChangesTheBoard()
        {
            PendokuGame.prefs.Frobnicate = PendokuGame.prefs.HeatherMode = PendokuGame.prefs.FuzzyMode = PendokuGame.prefs.InvisibleTiles =
                PendokuGame.prefs.SymbolMode = PendokuGame.prefs.DebugMode = PendokuGame.prefs.PuzzleMode = false;
            // Each tuple gives a pref field name, the texture asset it should load, and the static
            // GameplayScreen field that holds that texture.
            var art = new[] { ("SymbolMode", "digits_symbol", "Digits"), ("HeatherMode", "tiles_heart", "Tiles"), ("FuzzyMode", "tiles_fuzzy", "Tiles") };
            foreach (var (mode, asset, field) in art)
            {
                // SetValue changes the boxed copy, which is then written back, so this works
                // whether PrefFile is a struct or a class.
                FieldInfo pref = typeof(PendokuGame.PrefFile).GetField(mode);
                object prefs = PendokuGame.prefs;
                pref.SetValue(prefs, true);
                PendokuGame.prefs = (PendokuGame.PrefFile)prefs;
                PlayTests.NewGame(game, 0, false);
                Assert.Equal(asset, ((Texture2D)typeof(GameplayScreen).GetField(field).GetValue(null)).Name);
                pref.SetValue(prefs, false);
                PendokuGame.prefs = (PendokuGame.PrefFile)prefs;
            }

            PlayTests.NewGame(game, 0, false);
            game.Frames(100);
            Pentomino locked = PlayTests.Pieces.First(p => p.Locked);
            // The first filled cell of the piece's 3x3 contents, with k / 3 as the row and k % 3
            // as the column. For example, k = 5 is row 1, column 2.
            int cell = Enumerable.Range(0, 9).First(k => locked.contents[k / 3, k % 3] > 0);
            // Cells are 40 pixels apart, and the point is 4 across and 20 down inside the cell.
            // Cell 5 gives ScreenX + 84 and ScreenY + 60.
            int tileX = locked.ScreenX + 40 * (cell % 3) + 4, tileY = locked.ScreenY + 40 * (cell / 3) + 20;
            // 160 is 4 × 40, so this is the same point inside the grid's centre cell (4, 4).
            int centreX = GameplayScreen.GridLeft + 160 + 4, centreY = GameplayScreen.GridTop + 160 + 20;
            // Scans the 9x9 grid row by row for its first empty cell.
            Point empty = Enumerable.Range(0, 81).Select(k => new Point(k % 9, k / 9)).First(c => GameplayScreen.sGrid[c.Y, c.X] == 0);
            // Checks the top-left 20x20 pixels of that cell (row k / 20, column k % 20) for a blue
            // pixel, with B above 150 and R below 100.
            Func<Color[], bool> blueInEmptyCell = px => Enumerable.Range(0, 400).Select(k => px[(GameplayScreen.GridTop + 40 * empty.Y + k / 20) * 1280 +
                GameplayScreen.GridLeft + 40 * empty.X + k % 20]).Any(c => c.B > 150 && c.R < 100);

            // The baseline: a lit tile under the locked piece, a dark digit stroke at the centre,
            // and no blue.
            Color[] plain = Drawn();
            Assert.False(Dark(plain[tileY * 1280 + tileX]));
            Assert.True(Dark(plain[centreY * 1280 + centreX]));
            Assert.False(blueInEmptyCell(plain));

            PendokuGame.prefs.InvisibleTiles = true;
            Assert.True(Dark(Drawn()[tileY * 1280 + tileX]));        // no tile under the digits
            PendokuGame.prefs.InvisibleTiles = false;

            PendokuGame.prefs.PuzzleMode = true;
            Assert.False(Dark(Drawn()[centreY * 1280 + centreX]));   // the centre is a tile, not a digit
            PendokuGame.prefs.PuzzleMode = false;

            PendokuGame.prefs.DebugMode = true;
            Assert.True(blueInEmptyCell(Drawn()));                  // empty cells read 0 in blue
            PendokuGame.prefs.DebugMode = false;

            // Frobnicate turns the whole frame over on its way to the window.
            PendokuGame.prefs.Frobnicate = true;
            Color[] frame = Drawn();
            Color[] window = new Color[1280 * 720];
            game.Game.GraphicsDevice.GetBackBufferData(window);
            PendokuGame.prefs.Frobnicate = false;
            int flipped = 0, straight = 0;
            for (int y = 0; y < 720; y++)
                for (int x = 0; x < 1280; x++)
                {
                    bool dark = Dark(window[y * 1280 + x]);
                    // Row 719 - y is row y mirrored top to bottom. flipped counts pixels that
                    // disagree with the mirrored frame, and straight counts those that disagree
                    // with the frame as drawn.
                    if (dark != Dark(frame[(719 - y) * 1280 + x])) flipped++;
                    if (dark != Dark(frame[y * 1280 + x])) straight++;
                }
            // The window must match the mirrored frame far better than the straight one. For
            // example, with 10000 straight mismatches, flipped must stay under 2000.
            Assert.True(flipped * 5 < straight, flipped + " pixels differ from the turned frame, " + straight + " from the frame");
        }
    }
}
