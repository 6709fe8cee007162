#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Pendoku
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains the stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D blankTexture;

        public static Texture2D LeftArrow, RightArrow, VolumeEmpty, VolumeFull;

        public static Texture2D FrobIcon, HighlightIcon, HeIcon, SymIcon, InvisIcon, DebugIcon, PuzzleIcon, FuzzyIcon;

        public static Texture2D Star;

        public static Texture2D SelectionBox;

        public static Texture2D Blank;

        public static float WidthRatio, HeightRatio;

        RenderTarget2D drawBuffer;

        bool isInitialized;

        bool traceEnabled;

        public SpriteBatch SpriteBatch
        {
            get
            {
                return this.spriteBatch;
            }
        }

        public SpriteFont Font
        {
            get { return font; }
        }

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }


        public ScreenManager(Game game)
            : base(game)
        {
        }


        public override void Initialize()
        {
            base.Initialize();

            // Set only after base.Initialize has run LoadContent, which loads every screen already
            // added. Screens added later load in AddScreen instead, so each screen loads once.
            isInitialized = true;
        }


        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            LeftArrow = content.Load<Texture2D>("LeftArrow");
            RightArrow = content.Load<Texture2D>("RightArrow");

            VolumeEmpty = content.Load<Texture2D>("VolumeEmpty");
            VolumeFull = content.Load<Texture2D>("VolumeFull");

            FrobIcon = content.Load<Texture2D>("Frobnicate");
            HighlightIcon = content.Load<Texture2D>("HighlightOff");

            InvisIcon = content.Load<Texture2D>("invisbadge");
            SymIcon = content.Load<Texture2D>("symbolbadge");
            HeIcon = content.Load<Texture2D>("HeartBadge");
            PuzzleIcon = content.Load<Texture2D>("puzzleicon");

            FuzzyIcon = content.Load<Texture2D>("fuzzyicon");

            Star = content.Load<Texture2D>("star");

            SelectionBox = content.Load<Texture2D>("blabla");

            Blank = content.Load<Texture2D>("blank");

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>("MSpriteFont");
            // Characters missing from the font, for example in entered names, are drawn as '_'.
            font.DefaultCharacter = '_';

            blankTexture = content.Load<Texture2D>("blank");

            PresentationParameters pp = this.GraphicsDevice.PresentationParameters;
            // Every screen draws into this fixed 1280x720 buffer, so screen code uses 1280x720
            // coordinates whatever the window size. EndDrawScaling scales the result into the
            // window.
            // Its depth buffer is made with it, at the same size and multisample settings.
            drawBuffer = new RenderTarget2D(this.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);
            
            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }

            // Ratio of the back buffer to the 1280x720 frame, computed once at load. A 1920x1080
            // back buffer gives 1.5 for both.
            WidthRatio = pp.BackBufferWidth / 1280f;
            HeightRatio = pp.BackBufferHeight / 720f;
        }


        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // While the game window is inactive, nothing is updated: no input is read and no
            // transitions advance.
            if (Program.game.IsActive)
            {
                // Read the keyboard and gamepad.
                input.Update();

                // Make a copy of the master screen list, to avoid confusion if
                // the process of updating one screen adds or removes others.
                screensToUpdate.Clear();

                foreach (GameScreen screen in screens)
                    screensToUpdate.Add(screen);

                // Screens are visited top to bottom. Only the first screen that is transitioning
                // on or active receives input. Each screen below it is told it is covered once a
                // non-popup screen has been passed.
                bool otherScreenHasFocus = !base.Game.IsActive;
                bool coveredByOtherScreen = false;

                // Loop as long as there are screens waiting to be updated.
                while (screensToUpdate.Count > 0)
                {
                    // Pop the topmost screen off the waiting list.
                    GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                    screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                    // Update the screen.
                    screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                    if (screen.ScreenState == ScreenState.TransitionOn ||
                        screen.ScreenState == ScreenState.Active)
                    {
                        // If this is the first active screen we came across,
                        // give it a chance to handle input.
                        if (!otherScreenHasFocus)
                        {
                            screen.HandleInput(input);

                            otherScreenHasFocus = true;
                        }

                        // If this is an active non-popup, inform any subsequent
                        // screens that they are covered by it.
                        if (!screen.IsPopup)
                            coveredByOtherScreen = true;
                    }
                }

                // Print debug trace?
                if (traceEnabled)
                    TraceScreens();
            }
        }


        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        public override void Draw(GameTime gameTime)
        {
            this.BeginDraw();

            this.GraphicsDevice.Clear(Color.Black);
            
           
            // Draw each screen in turn.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }

            this.EndDraw();
            
        }


        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        protected bool BeginDraw()
        {
            BeginDrawScaling();
            return true;
        }

        protected void EndDraw()
        {
            EndDrawScaling();
        }

        
        private void BeginDrawScaling()
        {
            PresentationParameters pp = this.GraphicsDevice.PresentationParameters;

            // set the render target to the Render Target2D
            if (drawBuffer != null)
            {
                this.GraphicsDevice.SetRenderTarget(drawBuffer);
            }
        }
        private void EndDrawScaling()
        {
            if (drawBuffer == null)
                return;

            // The following code uses the Render Target2D texture to draw itself to the
            // display window.

            // Now that we are done drawing our frame, set the render target once again 
            // to be the Texture2D (this will allow us to draw the scene to the display window).
            this.GraphicsDevice.SetRenderTarget(null);

            PresentationParameters pp = this.GraphicsDevice.PresentationParameters;
            float windowaspect = ((float)pp.BackBufferWidth / (float)pp.BackBufferHeight);
            float desiredAspect = (16f / 9f);
            Rectangle rectangle;

            // Fit the 16:9 frame into the window with black bars. For 1280x1024: 1280 / 1.778 +
            // 0.5 gives a height of 720, so the bars are (1024 - 720) / 2 = 152 pixels each, at
            // top and bottom.
            if (windowaspect <= desiredAspect)
            {
                int resultHeight = (int)((pp.BackBufferWidth / desiredAspect) + 0.5f);
                int barHeight = (pp.BackBufferHeight - resultHeight) / 2;
                rectangle = new Rectangle(0, barHeight, pp.BackBufferWidth, resultHeight);
            }
            else
            {
                // For a wider window, the bars go at the sides. For 1920x800: 800 * 1.778 + 0.5
                // gives a width of 1422, so each bar is (1920 - 1422) / 2 = 249 pixels.
                int resultWidth = (int)((pp.BackBufferHeight * desiredAspect) + 0.5f);
                int barWidth = (pp.BackBufferWidth - resultWidth) / 2;
                rectangle = new Rectangle(barWidth, 0, resultWidth, pp.BackBufferHeight);
            }
            // Clears the back buffer so the letterbox or pillarbox bars come out black.
            GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (PendokuGame.prefs.Frobnicate)
            {
                // Rotated by 180 degrees and mirrored horizontally
                spriteBatch.Draw(drawBuffer, rectangle, null, Color.White, MathHelper.Pi, new Vector2(drawBuffer.Width, drawBuffer.Height), SpriteEffects.FlipHorizontally, 0.0f);
            }
            else
            {
                spriteBatch.Draw(drawBuffer, rectangle, Color.White);
            }
            spriteBatch.End(); 

        }

        

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                // Content is unloaded before the screen leaves the list.
                screen.UnloadContent();
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            // Called from screen Draw calls, while the draw buffer is the target, so the viewport
            // covers that buffer.
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, alpha));

            spriteBatch.End();
        }
    }
}
