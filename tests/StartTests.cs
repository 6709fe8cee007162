/*
 * Drives the running game through GameHarness from the splash screen to the main menu. It starts
 * with no saved game, presses the virtual pad's A button, waits for the main menu screen, and
 * checks the background screen, the settings flag and the menu's item texts.
 */
using System.Linq;
using Xunit;

namespace Pendoku.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameHarness game;

        public StartTests(GameHarness game) { this.game = game; }

        [Fact]
        public void PressingAOnThePadLeavesTheSplashForTheMainMenu()
        {
            MenuScreen.deleteSavedGameStatic();
            LoadingScreen.Load(game.ScreenManager, false, new SplashScreen());
            game.WaitFor<SplashScreen>();
            // Ten frames pass without input and the splash is still the top screen.
            game.Frames(10);
            Assert.IsType<SplashScreen>(game.ScreenManager.GetScreens().Last());

            // A is held for three frames and then released.
            VirtualPad.SetButton(VirtualPad.A, true);
            game.Frames(3);
            VirtualPad.SetButton(VirtualPad.A, false);

            MainMenuScreen menu = game.WaitFor<MainMenuScreen>();
            Assert.Contains(game.ScreenManager.GetScreens(), s => s is BackgroundScreen);
            // By the time the main menu appears, settings loading has finished.
            Assert.True(PendokuGame.loadSettingsComplete);
            Assert.Equal(new[] { "New Game", "Options", "High Scores", "Instructions", "Credits", "Exit" },
                         GameHarness.Texts(menu));
        }
    }
}
