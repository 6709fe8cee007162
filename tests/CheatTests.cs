using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pendoku.Tests
{
    /// <summary>Cheat codes typed at the keyboard prompt, the Cheats menu, and the modes in play.</summary>
    [Collection("Game")]
    public class CheatTests
    {
        readonly GameHarness game;

        public CheatTests(GameHarness game) { this.game = game; }

        static void LockEverything()
        {
            PendokuGame.prefs.anythingUnlocked = false;
            PendokuGame.prefs.FrobnicateUnlocked = PendokuGame.prefs.HeatherModeUnlocked = PendokuGame.prefs.InvisibleTilesUnlocked =
                PendokuGame.prefs.SymbolModeUnlocked = PendokuGame.prefs.DebugModeUnlocked = PendokuGame.prefs.PuzzleModeUnlocked =
                PendokuGame.prefs.FuzzyModeUnlocked = false;
        }

        /// <summary>Chooses the menu's Enter Cheat and types the line at the prompt.</summary>
        void Type(MenuScreen menu, string line)
        {
            Console.SetIn(new StringReader(line == null ? "" : line + "\n"));
            game.Choose(menu, "Enter Cheat");
        }

        string[] Message()
        {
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

            foreach (string wrong in new[] { "Frobnicate", "", null })
            {
                Type(options, wrong);
                Assert.DoesNotContain(game.ScreenManager.GetScreens(), x => x is MessageBoxScreen && !x.IsExiting);
                Assert.False(PendokuGame.prefs.anythingUnlocked);
            }

            Type(options, "frobnicate");
            Assert.Equal(new[] { "Frobnicate Unlocked!" }, Message());
            Assert.True(PendokuGame.prefs.FrobnicateUnlocked);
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

            Assert.Equal(new[] { "Enter Cheat", "Frobnicate: off", "Heather Mode: off", "Fuzzy Mode: off", "Invisible Tiles: off",
                                 "Symbol Mode: off", "\"Debug Mode\": off", "Puzzle Mode: off", "Back" },
                         GameHarness.Texts(game.WaitFor<CheatMenuScreen>()));
            game.Choose(cheats, "Back");
            game.WaitFor<OptionsMenuScreen>();
        }

        CheatMenuScreen Cheats()
        {
            PendokuGame.prefs.anythingUnlocked = PendokuGame.prefs.FrobnicateUnlocked = PendokuGame.prefs.HeatherModeUnlocked =
                PendokuGame.prefs.InvisibleTilesUnlocked = PendokuGame.prefs.SymbolModeUnlocked = PendokuGame.prefs.DebugModeUnlocked =
                PendokuGame.prefs.PuzzleModeUnlocked = PendokuGame.prefs.FuzzyModeUnlocked = true;
            game.Choose(game.MainMenu(), "Options");
            game.Choose(game.WaitFor<OptionsMenuScreen>(), "Cheats");
            return game.WaitFor<CheatMenuScreen>();
        }

        void Toggle(CheatMenuScreen cheats, string mode, bool on)
        {
            string text = GameHarness.Texts(cheats).First(t => t.StartsWith(mode));
            if (text.EndsWith(on ? "off" : "on"))
                game.Choose(cheats, mode);
        }

        [Fact]
        public void TheCheatsMenuTogglesModesThatExcludeEachOther()
        {
            CheatMenuScreen cheats = Cheats();
            foreach (string mode in new[] { "Frobnicate", "Heather", "Fuzzy", "Invisible", "Symbol", "\"Debug", "Puzzle" })
                Toggle(cheats, mode, false);

            Toggle(cheats, "Heather", true);
            Toggle(cheats, "Fuzzy", true);
            Assert.True(PendokuGame.prefs.FuzzyMode);
            Assert.False(PendokuGame.prefs.HeatherMode);
            Toggle(cheats, "Invisible", true);
            Assert.False(PendokuGame.prefs.FuzzyMode);

            PendokuGame.prefs.HighlightErrors = true;
            Toggle(cheats, "Symbol", true);
            Toggle(cheats, "\"Debug", true);
            Toggle(cheats, "Puzzle", true);
            Assert.Equal(new[] { "No." }, Message());
            Assert.True(PendokuGame.prefs.PuzzleMode);
            Assert.False(PendokuGame.prefs.InvisibleTiles || PendokuGame.prefs.SymbolMode || PendokuGame.prefs.DebugMode ||
                         PendokuGame.prefs.HighlightErrors);
            Assert.Equal(new[] { "Invisible Tiles: off", "Symbol Mode: off", "\"Debug Mode\": off", "Puzzle Mode: on" },
                         GameHarness.Texts(cheats).Skip(4).Take(4));

            Toggle(cheats, "\"Debug", true);
            Assert.False(PendokuGame.prefs.PuzzleMode);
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
            Toggle(game.WaitFor<CheatMenuScreen>(), "Frobnicate", false);
        }
    }
}
