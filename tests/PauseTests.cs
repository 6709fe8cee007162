/*
 * Opens the pause menu over a game started through PlayTests.NewGame and checks each of its
 * entries. Pause() presses Start and returns the menu once isPaused is set, and Reopen() closes it
 * with B and pauses again. The harness runs in trial mode, where saving is refused. The
 * full-version test turns trial mode off only inside its try block and deletes the save in
 * finally, so later tests see no Load Game entry.
 */
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Pendoku.Tests
{
    /// <summary>The pause menu over a game, and the saved game behind the trial check.</summary>
    [Collection("Game")]
    public class PauseTests
    {
        readonly GameHarness game;

        public PauseTests(GameHarness game) { this.game = game; }

        PauseMenuScreen Pause()
        {
            game.Press(Buttons.Start);
            Assert.True(GameplayScreen.isPaused);
            return game.WaitFor<PauseMenuScreen>();
        }

        [Fact]
        public void PauseResumesRestartsAfterAskingAndChangesThemeAndVolumes()
        {
            // Highlighting starts off so that choosing it later turns it on and brings up the
            // badge warning.
            GameplayScreen screen = PlayTests.NewGame(game, 0, false);
            // An unlocked piece still off the board, kept for the restart check at the end.
            Pentomino loose = PlayTests.Pieces.First(p => !p.Locked && p.BoardX < 0);

            game.Choose(Pause(), "Resume");
            Assert.Same(screen, game.WaitFor<GameplayScreen>());
            Assert.False(GameplayScreen.isPaused);

            PauseMenuScreen pause = Pause();
            game.Choose(pause, "Instructions");
            Assert.Contains("INSTRUCTIONS:", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.A);

            // Turning highlighting on warns that the badge goes; declining keeps it off.
            game.Choose(game.WaitFor<PauseMenuScreen>(), "Highlight Errors");
            // B declines and leaves the preference off; choosing the entry again and pressing A
            // turns it on.
            Assert.Contains("will disable the badge!", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.B);
            Assert.False(PendokuGame.prefs.HighlightErrors);
            game.Choose(game.WaitFor<PauseMenuScreen>(), "Highlight Errors");
            game.WaitFor<MessageBoxScreen>();
            game.Press(Buttons.A);
            Assert.True(PendokuGame.prefs.HighlightErrors);

            pause = game.WaitFor<PauseMenuScreen>();
            BackgroundScreen.BGType theme = BackgroundScreen.BG;
            // Entry 4 is the theme; Right wraps from the seventh theme to the first, and Left
            // undoes the step.
            pause.selectedEntry = 4;
            game.Press(Buttons.DPadRight);
            Assert.Equal((int)theme + 1 == 7 ? 0 : (int)theme + 1, (int)BackgroundScreen.BG);
            game.Press(Buttons.DPadLeft);
            Assert.Equal(theme, BackgroundScreen.BG);

            // Reopened after MediaPlayer.Volume is set to 0.5, the music entry steps from there,
            // so one step left gives 0.4.
            MediaPlayer.Volume = 0.5f;
            pause = Reopen();
            pause.selectedEntry = 5;
            game.Press(Buttons.DPadLeft);
            Assert.Equal(0.4f, MediaPlayer.Volume, 3);
            // Eight steps up from 0.4 would pass 1, so the level stops at 1.
            for (int i = 0; i < 8; i++)
                game.Press(Buttons.DPadRight);
            Assert.Equal(1f, ((VolumeMenuEntry)GameHarness.Entries(pause)[5]).level, 3);   // the media player's full volume
            float sfx = PendokuGame.SfxVolume;
            pause.selectedEntry = 6;
            game.Press(Buttons.DPadRight);
            Assert.Equal(sfx + 0.1f, PendokuGame.SfxVolume, 3);

            // Restart asks first; on yes every loose piece goes back off the board.
            PlayTests.Drag(screen, loose, 4, 4);
            // B on the restart box returns to the pause menu. A restarts in the same
            // GameplayScreen, with each unlocked piece at BoardX -2, including the one dragged to
            // (4, 4).
            game.Choose(pause, "Restart");
            game.WaitFor<MessageBoxScreen>();
            game.Press(Buttons.B);
            pause = game.WaitFor<PauseMenuScreen>();
            game.Choose(pause, "Restart");
            game.WaitFor<MessageBoxScreen>();
            game.Press(Buttons.A);
            Assert.Same(screen, game.WaitFor<GameplayScreen>());
            Assert.All(PlayTests.Pieces.Where(p => !p.Locked), p => Assert.Equal(-2, p.BoardX));
        }

        PauseMenuScreen Reopen()
        {
            game.Press(Buttons.B);
            game.WaitFor<GameplayScreen>();
            return Pause();
        }

        [Fact]
        public void TheTrialCannotSaveAndExitGameAsksThenReturnsToTheTitle()
        {
            Assert.True(Guide.IsTrialMode);
            PlayTests.NewGame(game, 0);
            // In trial mode, Save And Exit explains that saving is off and then asks whether to
            // quit; yes goes to the title, and no saved game exists.
            game.Choose(Pause(), "Save And Exit");
            Assert.Equal(new[] { "Saving is disabled in", "trial version." }, GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.A);
            Assert.Contains("to quit this game?", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
            game.Press(Buttons.A);
            game.WaitFor<MainMenuScreen>();
            Assert.False(PendokuGame.checkForSaveGame());
        }

        [Fact]
        public void TheFullVersionSavesLoadsAndClearsTheGame()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                GameplayScreen screen = PlayTests.NewGame(game, 1);
                Pentomino p = PlayTests.Pieces.First(x => !x.Locked && x.BoardX < 0 && x.ScreenX > 100 && x.ScreenY > 100);
                PlayTests.Drag(screen, p, 7, 7);
                game.Frames(30);
                // The grid and every piece's screen X are copied before saving, so the loaded game
                // can be compared against them.
                int[,] grid = (int[,])GameplayScreen.sGrid.Clone();
                int[] xs = PlayTests.Pieces.Select(x => x.ScreenX).ToArray();

                // Saving shows a Game saved! box and then a second box; pressing A through both
                // leads to the title, where Load Game now sits at index 1.
                game.Choose(Pause(), "Save And Exit");
                Assert.Contains("Game saved!", GameHarness.Lines(game.WaitFor<MessageBoxScreen>()));
                game.Press(Buttons.A);
                game.WaitFor<MessageBoxScreen>();
                game.Press(Buttons.A);
                MainMenuScreen menu = game.WaitFor<MainMenuScreen>();
                Assert.Equal("Load Game", GameHarness.Texts(menu)[1]);

                // Difficulty is changed before loading to show that the load restores the saved
                // difficulty of 1.
                PendokuGame.prefs.Difficulty = 3;
                game.Choose(menu, "Load Game");
                GameplayScreen loaded = game.WaitFor<GameplayScreen>();
                Assert.NotSame(screen, loaded);
                Assert.Equal(grid, GameplayScreen.sGrid);
                Assert.Equal(xs, PlayTests.Pieces.Select(x => x.ScreenX).ToArray());
                Assert.Equal(1, PendokuGame.prefs.Difficulty);

                game.Choose(game.MainMenu(), "Options");
                OptionsMenuScreen options = game.WaitFor<OptionsMenuScreen>();
                // Clearing asks first; after A the save is gone, and the options screen no longer
                // lists the entry.
                game.Choose(options, "Clear Saved Game");
                game.WaitFor<MessageBoxScreen>();
                game.Press(Buttons.A);
                Assert.False(PendokuGame.checkForSaveGame());
                Assert.DoesNotContain("Clear Saved Game", GameHarness.Texts(game.WaitFor<OptionsMenuScreen>()));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                MenuScreen.deleteSavedGameStatic();
            }
        }
    }
}
