/*
 * Walks the title menus with the shared GameHarness as a player would: pad presses, entries chosen
 * by their text, and a wait for the screen each choice should bring up. Preferences live in the
 * static PendokuGame.prefs, so each test first sets the ones it relies on and puts some back
 * afterwards. ExitRequested is cleared again before the first test ends, because the same harness
 * game goes on to serve the other classes in the "Game" collection.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pendoku.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameHarness game;

        public MenuTests(GameHarness game) { this.game = game; }

        [Fact]
        public void TheMainMenuWrapsAndEachEntryOpensWhatItNames()
        {
            // A saved game adds a Load Game entry to the main menu, which would change the entry
            // list checked here, so any save left behind is removed first.
            MenuScreen.deleteSavedGameStatic();
            MainMenuScreen menu = game.MainMenu();
            int last = GameHarness.Texts(menu).Length - 1;
            // The menu opens on entry 0, so Up wraps to the last entry and Down from there wraps
            // back to 0.
            game.Press(Buttons.DPadUp);
            Assert.Equal(last, menu.selectedEntry);
            game.Press(Buttons.DPadDown);
            Assert.Equal(0, menu.selectedEntry);

            game.Choose(menu, "New Game");
            game.WaitFor<StartGameMenuScreen>();
            game.Press(Buttons.B);
            game.Choose(game.WaitFor<MainMenuScreen>(), "Options");
            game.WaitFor<OptionsMenuScreen>();
            game.Choose(game.MainMenu(), "High Scores");
            game.WaitFor<HighScoreScreen>();

            menu = game.MainMenu();
            game.Choose(menu, "Instructions");
            Assert.Contains("INSTRUCTIONS:", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.A);

            game.Choose(game.WaitFor<MainMenuScreen>(), "Credits");
            Assert.Contains("CREDITS", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            // On the credits box, B does not close it but moves to a second page of thanks; A then
            // closes that page.
            game.Press(Buttons.B);
            Assert.Contains("Special Thanks to:", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.A);

            game.Choose(game.WaitFor<MainMenuScreen>(), "Exit");
            Assert.Contains("to exit Pendoku?", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.B);
            Assert.False(game.ExitRequested);
            game.Choose(game.WaitFor<MainMenuScreen>(), "Exit");
            // The A state goes straight to the box's HandleInput; confirming sets ExitRequested,
            // and CancelExit clears it so the shared game keeps running.
            game.WaitFor<MessageBoxScreen>().HandleInput(GameHarness.Pad(Buttons.A));
            Assert.True(game.ExitRequested);
            game.CancelExit();

            // A box made from one message and the usage text shows each of its lines.
            game.ScreenManager.AddScreen(new MessageBoxScreen("Really?", true));
            // Passing true appends the two usage lines after the message, each as a line of its
            // own.
            Assert.Equal(new[] { "Really?", "A button, Space, Enter = ok", "B button, Esc = cancel" },
                         GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.B);
        }

        [Fact]
        public void TheNewGamePopupStepsDifficultySkippingLockedDeviousAndTogglesHighlighting()
        {
            // With Devious locked and Easy selected, the right steps below run Easy, Medium,
            // Difficult and then wrap to Easy without reaching Devious.
            PendokuGame.prefs.DeviousUnlocked = false;
            PendokuGame.prefs.Difficulty = 0;
            PendokuGame.prefs.HighlightErrors = true;
            game.Choose(game.MainMenu(), "New Game");
            StartGameMenuScreen popup = game.WaitFor<StartGameMenuScreen>();
            Assert.Equal("Start", GameHarness.Texts(popup)[popup.selectedEntry]);

            popup.selectedEntry = 0;
            string[] seen = new string[4];
            for (int i = 0; i < 4; i++)
            {
                game.Press(Buttons.DPadRight);
                seen[i] = popup.difficultyMenuEntry.Text;
            }
            Assert.Equal(new[] { "Difficulty: Medium", "Difficulty: Difficult", "Difficulty: Easy", "Difficulty: Medium" }, seen);
            // Two steps left from Medium go to Easy and then wrap to Difficult, which is also
            // written back as prefs.Difficulty 2.
            game.Press(Buttons.DPadLeft);
            game.Press(Buttons.DPadLeft);
            Assert.Equal("Difficulty: Difficult", popup.difficultyMenuEntry.Text);
            Assert.Equal(2, PendokuGame.prefs.Difficulty);

            // Unlocking while the popup is open takes effect on the next press, so Right from
            // Difficult now reaches Devious.
            PendokuGame.prefs.DeviousUnlocked = true;
            game.Press(Buttons.DPadRight);
            Assert.Equal("Difficulty: Devious", popup.difficultyMenuEntry.Text);
            PendokuGame.prefs.DeviousUnlocked = false;

            game.Choose(popup, "Highlight Errors");
            Assert.False(PendokuGame.prefs.HighlightErrors);
            Assert.Equal("Highlight Errors: Off", popup.highlightErrorsMenuEntry.Text);
            popup.selectedEntry = 0;
            game.Press(Buttons.DPadLeft);   // a new difficulty keeps the new text
            Assert.EndsWith("ff", popup.highlightErrorsMenuEntry.Text);
            PendokuGame.prefs.HighlightErrors = true;
        }

        [Fact]
        public void HighScoresStepThroughDifficultiesShowTheLegendWhileYIsHeldAndGoBack()
        {
            PendokuGame.prefs.DeviousUnlocked = false;
            PendokuGame.prefs.Difficulty = 0;
            game.Choose(game.MainMenu(), "High Scores");
            HighScoreScreen scores = game.WaitFor<HighScoreScreen>();
            // With Devious locked the scores cycle through three difficulties: Left from Easy (0)
            // wraps to Difficult (2), and Right wraps back to 0.
            scores.selectedEntry = 0;
            game.Press(Buttons.DPadLeft);
            Assert.Equal(2, scores.mDiff);
            game.Press(Buttons.DPadRight);
            Assert.Equal(0, scores.mDiff);

            // Holding Y through VirtualPad brings up the legend, and letting go returns to the
            // very same scores screen rather than a new one.
            VirtualPad.SetButton(VirtualPad.Y, true);
            game.WaitFor<LegendScreen>();
            VirtualPad.SetButton(VirtualPad.Y, false);
            Assert.Same(scores, game.WaitFor<HighScoreScreen>());

            game.Press(Buttons.B);
            game.WaitFor<MainMenuScreen>();
        }
    }
}
