using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pendoku.Tests
{
    /// <summary>
    /// The real game, run frame by frame in a window (under Xvfb here), with the virtual pad
    /// plugged in. One per test run: MonoGame keeps one game per process.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        public static readonly string Storage = Path.Combine(Path.GetTempPath(), "pendoku-tests-" + Environment.ProcessId);

        public readonly PendokuGame Game;
        readonly Action pumpEvents;

        public GameHarness()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Storage);
            Program.game = Game = new PendokuGame();

            // RunOneFrame does not read the window's events; the platform's own loop step does.
            object platform = typeof(Game).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(f => f.FieldType.Name == "GamePlatform").GetValue(Game);
            MethodInfo loop = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            pumpEvents = () => loop.Invoke(platform, null);

            Frames(1);
            VirtualPad.Attach();

            // As a player starts: A on the splash screen loads the settings and brings the menu.
            WaitFor<SplashScreen>();
            VirtualPad.SetButton(VirtualPad.A, true);
            Frames(2);
            VirtualPad.SetButton(VirtualPad.A, false);
            WaitFor<MainMenuScreen>();
        }

        public ScreenManager ScreenManager
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                pumpEvents();
                Game.RunOneFrame();
            }
        }

        /// <summary>Runs frames until a screen of the type is active on top, at most three seconds.</summary>
        public T WaitFor<T>() where T : GameScreen
        {
            for (int i = 0; i < 180; i++)
            {
                GameScreen top = ScreenManager.GetScreens().LastOrDefault();
                if (top is T && top.IsActive && top.ScreenState == ScreenState.Active)
                    return (T)top;
                Frames(1);
            }
            throw new Xunit.Sdk.XunitException(typeof(T).Name + " never came up; screens: " +
                string.Join(", ", ScreenManager.GetScreens().Select(s => s.GetType().Name)));
        }

        public static InputState Pad(params Buttons[] buttons)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[(int)PendokuGame.player] = new GamePadState(
                Vector2.Zero, Vector2.Zero, 0, 0, buttons);
            return input;
        }

        /// <summary>
        /// Feeds one frame of pad input to the screen that has the focus (the topmost one coming
        /// on or active, as ScreenManager picks it), then lets the game run.
        /// </summary>
        public void Press(params Buttons[] buttons)
        {
            ScreenManager.GetScreens().Last(s => s.ScreenState == ScreenState.TransitionOn ||
                                                 s.ScreenState == ScreenState.Active).HandleInput(Pad(buttons));
            Frames(2);
        }

        /// <summary>Back to a main menu over the background, as the pause menu's exit does.</summary>
        internal MainMenuScreen MainMenu()
        {
            LoadingScreen.Load(ScreenManager, false, new BackgroundScreen(), new MainMenuScreen());
            return WaitFor<MainMenuScreen>();
        }

        internal static MenuEntry[] Entries(MenuScreen menu)
        {
            return ((System.Collections.Generic.IList<MenuEntry>)typeof(MenuScreen)
                .GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(menu)).ToArray();
        }

        internal static string[] Texts(MenuScreen menu)
        {
            return Entries(menu).Select(e => e.Text).ToArray();
        }

        internal static string[] Lines(MessageBoxScreen box)
        {
            return ((System.Collections.Generic.List<string>)typeof(MessageBoxScreen)
                .GetField("msgTxt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box)).ToArray();
        }

        /// <summary>Moves the menu's selection to the entry whose text starts so, and presses A.</summary>
        internal void Choose(MenuScreen menu, string text)
        {
            menu.selectedEntry = Array.FindIndex(Texts(menu), t => t.StartsWith(text));
            Assert.True(menu.selectedEntry >= 0, text + " is not in " + string.Join(", ", Texts(menu)));
            Press(Buttons.A);
        }

        public bool ExitRequested
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        /// <summary>The game was told to quit; the test run goes on with it.</summary>
        public void CancelExit()
        {
            typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game, false);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHarness> { }
}
