using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Pendoku
{
    /// <summary>
    /// Title screen shown until any of the four gamepads presses Start or A.
    /// </summary>
    class SplashScreen : GameScreen
    {
        #region Fields

        ContentManager content;

        Texture2D SplashTexture;
        Texture2D PressATexture;
        Vector2 PressASize;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public SplashScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion
        public override void HandleInput(InputState input)
        {
            // Polls all four pads because no player index is known yet; the pressing pad becomes
            // PendokuGame.player.
            for (int i = 0; i < 4; i++)
            {
                GamePadButtons buttons = input.CurrentGamePadStates[i].Buttons;

                if (buttons.Start == ButtonState.Pressed || input.CurrentGamePadStates[i].Buttons.A == ButtonState.Pressed)
                {
                    PendokuGame.player = (PlayerIndex)i;
                        // The first pad found leaves the splash; the menu added then takes the
                        // focus, so settings load and menus are added once.
                        onExitSplash();
                        break;
                }
            }
        }

        #region Load / Unload


        /// <summary>
        /// Stores the selector result directly, with no connected check.
        /// </summary>
        private void GetDevice(IAsyncResult result)
        {
            PendokuGame.StorageDevice = Guide.EndShowStorageDeviceSelector(result);
        }

        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            SplashTexture = content.Load<Texture2D>("Splash");
            PressATexture = content.Load<Texture2D>("PressA");
            PressASize.X = PressATexture.Width;
            PressASize.Y = PressATexture.Height;
        }

        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }


        #endregion
        #region Update and Draw


        /// <summary>
        /// Updates the state of the splash screen. This overload forces the
        /// coveredByOtherScreen parameter to false in order to stop the base
        /// Update method wanting to transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false keeps the splash visible and active under the screens added on exit.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Draws the splash screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            int halfway = viewport.Width /2;
            Rectangle PressARect = new Rectangle(halfway - (int)(PressASize.X / 2), viewport.Height - (int)(PressASize.Y * 2), (int)PressASize.X, (int)PressASize.Y);
            double Time= gameTime.TotalGameTime.TotalSeconds;
            // Ranges 0 to 2 with a period of about 2.1 s; values over 1 hold full opacity for part
            // of each cycle.
            float Pulsate = (float)Math.Sin(Time * 3) + 1;

            // Fade the popup alpha during transitions.
            Color color = new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(SplashTexture, fullscreen, color);
            // Alpha pulses independently of TransitionAlpha, so the prompt does not fade with the
            // screen.
            spriteBatch.Draw(PressATexture, PressARect, new Color(1, 1, 1, Pulsate));
            spriteBatch.End();
        }

        #endregion


        void onExitSplash()
        {
            // Settings load starts before the menu screens are added; the menu relies on
            // needsUpdated to refresh once loading completes.
            PendokuGame.LoadSettings();
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen(true));
        }
    }
}
