/*
 * Checks the options screen in three ways. Each left/right step and toggle changes its preference
 * and stays within bounds. Leaving the screen writes the preferences and high scores to player.dat
 * under the harness storage, and a fresh load reads them back. A last test watches the background
 * music move on to the next song. Options() opens the screen from the main menu and returns it
 * once it is shown.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Pendoku.Tests
{
    /// <summary>The options screen, and what it saves for the next start.</summary>
    [Collection("Game")]
    public class OptionsTests
    {
        readonly GameHarness game;

        public OptionsTests(GameHarness game) { this.game = game; }

        OptionsMenuScreen Options()
        {
            game.Choose(game.MainMenu(), "Options");
            return game.WaitFor<OptionsMenuScreen>();
        }

        [Fact]
        public void EachOptionChangesItsSettingWithinItsBounds()
        {
            PendokuGame.prefs.DeviousUnlocked = false;
            OptionsMenuScreen options = Options();

            options.selectedEntry = 0;
            // With Devious locked, three steps right never reach difficulty 3 and end where they
            // began.
            OptionsMenuScreen.Difficulty start = OptionsMenuScreen.currentDifficulty;
            for (int i = 0; i < 3; i++)
            {
                game.Press(Buttons.DPadRight);
                Assert.NotEqual(3, PendokuGame.prefs.Difficulty);
            }
            Assert.Equal(start, OptionsMenuScreen.currentDifficulty);

            bool highlight = PendokuGame.prefs.HighlightErrors;
            game.Choose(options, "Highlight Errors");
            Assert.Equal(!highlight, PendokuGame.prefs.HighlightErrors);

            // Seven themes, each with its own colour for the menus, then round again.
            options.selectedEntry = 2;
            // Entry 2 is the theme; every step writes the theme number into prefs.Background, and
            // the entry text starts with the theme's name.
            BackgroundScreen.BGType theme = BackgroundScreen.BG;
            Color[] colours = new Color[7];
            for (int i = 0; i < 7; i++)
            {
                game.Press(Buttons.DPadRight);
                colours[i] = BackgroundScreen.BGColor[(int)BackgroundScreen.BG];
                Assert.Equal((int)BackgroundScreen.BG, PendokuGame.prefs.Background);
                Assert.StartsWith("Theme: " + BackgroundScreen.BG, GameHarness.Texts(options)[2]);
            }
            Assert.Equal(theme, BackgroundScreen.BG);
            Assert.Equal(7, colours.Distinct().Count());

            // Volume moves in tenths and stops at the ends: 25 steps right stay at 1, then three
            // steps left give 0.7.
            options.selectedEntry = 3;
            for (int i = 0; i < 25; i++)
                game.Press(Buttons.DPadRight);
            Assert.Equal(1f, PendokuGame.prefs.musicVolume);
            for (int i = 0; i < 3; i++)
                game.Press(Buttons.DPadLeft);
            Assert.Equal(0.7f, PendokuGame.prefs.musicVolume, 3);
            options.selectedEntry = 4;
            for (int i = 0; i < 25; i++)
                game.Press(Buttons.DPadLeft);
            // Sound effects clamp at 0, and the game's SfxVolume follows the preference; one step
            // up then gives 0.1.
            Assert.Equal(0f, PendokuGame.prefs.sfxVolume);
            Assert.Equal(0f, PendokuGame.SfxVolume);
            game.Press(Buttons.DPadRight);
            Assert.Equal(0.1f, PendokuGame.prefs.sfxVolume, 3);
            // Two entries below sound effects, the storage device line reports Connected.
            Assert.Equal("Storage Device: Connected", GameHarness.Texts(options)[options.selectedEntry + 2]);
        }

        [Fact]
        public void LeavingOptionsSavesTheSettingsAndTheNextStartReadsThemBack()
        {
            OptionsMenuScreen options = Options();
            options.selectedEntry = 2;
            game.Press(Buttons.DPadRight);
            int theme = PendokuGame.prefs.Background;
            options.selectedEntry = 3;
            game.Press(Buttons.DPadLeft);
            float music = PendokuGame.prefs.musicVolume;
            // A score added by hand shows that high scores are saved along with the preferences.
            PendokuGame.scores.EasList.Add(new PendokuGame.HighScore { Name = "kept", TimeInMS = 1234 });

            game.Choose(options, "Back");
            game.WaitFor<MainMenuScreen>();
            Assert.True(File.Exists(Path.Combine(GameHarness.Storage, "Pendoku", "Pendoku Preferences", "player.dat")));

            // A new start: the defaults, then what the storage device holds.
            PendokuGame.prefs = new PendokuGame.PrefFile();
            // A fresh PrefFile and MakeScores reset the state as it is at start-up; LoadSettings
            // then has to restore the prefs, the scores, the music volume and the current theme.
            PendokuGame.MakeScores();
            PendokuGame.LoadSettings();
            Assert.Equal(theme, PendokuGame.prefs.Background);
            Assert.Equal(music, PendokuGame.prefs.musicVolume);
            Assert.Equal(music, PendokuGame.MusicVolume);
            Assert.Contains(PendokuGame.scores.EasList, s => s.Name == "kept" && s.TimeInMS == 1234);
            Assert.Equal((BackgroundScreen.BGType)theme, BackgroundScreen.BG);
        }

        [Fact]
        public void TheBackgroundMusicMovesOnToTheNextSongWhenOneEnds()
        {
            game.MainMenu();
            game.Frames(10);
            Song first = MediaPlayer.Queue.ActiveSong;
            // songIndex points into BGM at the song the media player is playing.
            int index = game.Game.songIndex;
            Assert.Same(game.Game.BGM[index], first);
            // Up to 600 single frames wait for the song to end; the index then moves on by one,
            // modulo 4, and that song becomes the one playing.
            for (int i = 0; i < 600 && game.Game.songIndex == index; i++)
                game.Frames(1);
            Assert.Equal((index + 1) % 4, game.Game.songIndex);
            Assert.Same(game.Game.BGM[game.Game.songIndex], MediaPlayer.Queue.ActiveSong);
        }
    }
}
