/*
 * Shows a popup that sets up a new game: a difficulty entry cycled by select or left/right, a
 * highlight-errors toggle and a Start entry that loads gameplay. Each change is written straight
 * into PendokuGame.prefs and copied into OptionsMenuScreen's static fields, and cancelling saves
 * settings. LRMenuEntry draws an entry centred at a screen position fixed by its index, with
 * outlined text and, while selected, a pulsing colour, a highlight box and arrows on either side.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Pendoku
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class StartGameMenuScreen : MenuScreen
    {
        /// <summary>
        /// Order matters: the handlers step through the values by number and wrap. Devious, the
        /// last value, is reachable only when DeviousUnlocked is set.
        /// </summary>
        public enum Difficulty
        {
            Easy,
            Medium,
            Difficult,
            Devious
        }

        public MenuEntry highlightErrorsMenuEntry;
        
        public LRMenuEntry difficultyMenuEntry;

        /// <summary>
        /// Taken from the saved difficulty number when the screen is created; for example, 1
        /// becomes Medium.
        /// </summary>
        public Difficulty currentDifficulty = (Difficulty)PendokuGame.prefs.Difficulty;

        /// <summary>
        /// Constructs the options screen on top of the background screen.
        /// </summary>
        public StartGameMenuScreen() : base(string.Empty)
        {
            IsPopup = true;
            MakeMenu();
        }

        /// <summary>
        /// Indexes start at 3, and LRMenuEntry draws itself at y = 150 + 50 × index, so the
        /// difficulty entry sits at y 300; highlight errors and Start get indexes 4 and 5.
        /// </summary>
        private void MakeMenu()
        {
            // Create our menu entries.
            int currentIndex = 3;

            MenuEntries.Clear();

            //difficulty
            //highlight errors

            difficultyMenuEntry = new LRMenuEntry(string.Empty, currentIndex++);
            difficultyMenuEntry.Selected += new EventHandler<EventArgs>(DifficultyMenuEntrySelected);
            difficultyMenuEntry.Lefted += new EventHandler<EventArgs>(DifficultyMenuEntryLefted);
            difficultyMenuEntry.Righted += new EventHandler<EventArgs>(DifficultyMenuEntryRighted);
            MenuEntries.Add(difficultyMenuEntry);

            highlightErrorsMenuEntry = new MenuEntry(string.Empty, currentIndex++);
            highlightErrorsMenuEntry.Selected += new EventHandler<EventArgs>(highlightErrorsMenuEntrySelected);
            highlightErrorsMenuEntry.Text = "Highlight Errors: " + (PendokuGame.prefs.HighlightErrors? "On" : "Off");
            MenuEntries.Add(highlightErrorsMenuEntry);

            MenuEntry startGameMenuEntry = new MenuEntry("Start", currentIndex++);
            startGameMenuEntry.Selected += new EventHandler<EventArgs>(startGameMenuEntrySelected);
            MenuEntries.Add(startGameMenuEntry);

            SetMenuEntryText();

            // Moves the selection two entries down the list; from the difficulty entry at position
            // 0 that lands on Start at position 2.
            selectedEntry += 2;
        }



        /// <summary>
        /// Event handler for when the Start menu entry is selected.
        /// </summary>
        void startGameMenuEntrySelected(object sender, EventArgs e)
        {

            LoadingScreen.Load(ScreenManager, true, new GameplayScreen(false));
        }



        /// <summary>
        /// Steps forward one difficulty, skipping Devious unless it is unlocked and wrapping past
        /// the end to Easy. From Difficult while locked, 2 becomes 3, then 4, then Easy; when
        /// unlocked it stops at Devious, and Devious becomes Easy. DifficultyMenuEntryRighted does
        /// the same.
        /// </summary>
        void DifficultyMenuEntrySelected(object sender, EventArgs e)
        {
            currentDifficulty++;
            if (currentDifficulty == Difficulty.Devious && !PendokuGame.prefs.DeviousUnlocked)
            {
                currentDifficulty++;
            }
            if ((int)currentDifficulty > (int)Difficulty.Devious)
                currentDifficulty = Difficulty.Easy;
            SetMenuEntryText();
            PendokuGame.prefs.Difficulty = (int)currentDifficulty;
            

        }
         /// <summary>
         /// Steps back one difficulty. Easy goes to -1, which wraps to Devious when it is unlocked
         /// and to Difficult otherwise.
         /// </summary>
         void DifficultyMenuEntryLefted(object sender, EventArgs e)
        {
            currentDifficulty--;
            if ((int)currentDifficulty < 0)
            {
                if (PendokuGame.prefs.DeviousUnlocked)
                    currentDifficulty = Difficulty.Devious;
                else 
                    currentDifficulty = Difficulty.Difficult;
            }
            SetMenuEntryText();
            PendokuGame.prefs.Difficulty = (int)currentDifficulty;
            

        }
        void DifficultyMenuEntryRighted(object sender, EventArgs e)
        {
            currentDifficulty++;
            if (currentDifficulty == Difficulty.Devious && !PendokuGame.prefs.DeviousUnlocked)
            {
                currentDifficulty++;
            }
            if ((int)currentDifficulty > (int)Difficulty.Devious)
                currentDifficulty = Difficulty.Easy;
            SetMenuEntryText();
            PendokuGame.prefs.Difficulty = (int)currentDifficulty;
         

        }

        /// <summary>
        /// The label uses the enum name, as in "Difficulty: Medium". The copy into
        /// OptionsMenuScreen casts through the underlying number, so the two Difficulty enums must
        /// list their members in the same order.
        /// </summary>
        void SetMenuEntryText()
        {
            difficultyMenuEntry.Text = "Difficulty: " + currentDifficulty;
            OptionsMenuScreen.currentDifficulty = (OptionsMenuScreen.Difficulty)currentDifficulty;
            highlightErrorsMenuEntry.Text = "Highlight Errors: " + (PendokuGame.prefs.HighlightErrors ? "on" : "off");
        }

        /// <summary>
        /// Event handler for when the Highlight Errors menu entry is selected.
        /// </summary>
        void highlightErrorsMenuEntrySelected(object sender, EventArgs e)
        {
            // Flips the saved pref, mirrors it into OptionsMenuScreen's static field, then
            // relabels only this entry.
            PendokuGame.prefs.HighlightErrors = !PendokuGame.prefs.HighlightErrors;
            OptionsMenuScreen.highlightErrors = PendokuGame.prefs.HighlightErrors;
            highlightErrorsMenuEntry.Text = "Highlight Errors: " + (PendokuGame.prefs.HighlightErrors ? "On" : "Off");
        }




        protected override void OnCancel()
        {
            // Settings are saved before the base cancel handling runs.
            PendokuGame.SaveSettings();
            base.OnCancel();
        }

        /// <summary>
        /// Draws the options screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Fade the popup alpha during transitions.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }



    }

    class LRMenuEntry : MenuEntry
    {

        public LRMenuEntry(string text)
            :base(text)
        {
        }

        public LRMenuEntry(string text, int index)
            : base(text, index)
        {

        }
        
        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Unselected text uses the current background's colour from BGColor; its alpha is
            // later replaced with the screen's TransitionAlpha so it fades with transitions.
            Color color = BackgroundScreen.BGColor[(int)BackgroundScreen.BG];
            double time = gameTime.TotalGameTime.TotalSeconds;
            // pulsate runs from 0 to 2, so pulsate / 2 sweeps the selected colour between white
            // and the background colour, with a period of 2π/6, about 1.05 seconds.
            float pulsate = (float)Math.Sin(time* 6) + 1;
            float scale = 1;

            if (isSelected)
            {
                color = Color.Lerp(Color.White, BackgroundScreen.BGColor[(int)BackgroundScreen.BG], pulsate / 2);
                scale = 1.25f;
            }

            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            Color backColor = Color.Black;

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

            // Centred horizontally at x 640 with rows 50 apart; index 3 gives y 300.
            position = new Vector2(640, 150 + (50 * index));

            // Half the measured text size, used as the origin so the text is centred on position.
            Vector2 origin = font.MeasureString(text) / 2;

            Vector2 offset = new Vector2(.75f, .75f);

            // The highlight box is centred on the text, one and a half times its unscaled width
            // and its full height. For text measuring 200 by 40 at index 3, origin is (100, 20)
            // and the box spans x 490 to 790 and y 280 to 320.
            if (isSelected)
            {
                // highlight bar behind the selected entry
                Rectangle box = new Rectangle((int)(position.X - origin.X * 1.5f), (int)(position.Y - origin.Y), (int)(origin.X * 3), (int)(origin.Y * 2));
                spriteBatch.Draw(ScreenManager.SelectionBox, box, new Color(BackgroundScreen.BGColor[(int)BackgroundScreen.BG], 1f));
                color = new Color(Color.Lerp(Color.White, BackgroundScreen.BGColor[(int)BackgroundScreen.BG], pulsate / 2), screen.TransitionAlpha);
                scale = 1.25f;
            }

            // draw border
            spriteBatch.DrawString(font, text, position, backColor, 0, origin - offset, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, backColor, 0, origin + offset, scale, SpriteEffects.None, 0);
            // Drawn last so the coloured text covers the two black copies, which are shifted 0.75
            // each way through the origin and show as an outline.
            spriteBatch.DrawString(font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);

             Vector2 start;
              Vector2 end;


              Rectangle left;
              Rectangle right;
              if (isSelected)
            {
                // Arrows are squares as tall as the unscaled text, placed from y = 128 + 50 ×
                // index. For the 200 by 40 text at index 3, the left square covers x 440 to 480
                // and the right x 800 to 840, both starting at y 278.
                start = new Vector2(640 - origin.X - (origin.Y *5), 128 + (50 * index));
                end = new Vector2(640 + origin.X + (origin.Y * 3), 128 + (50 * index));

                left = new Rectangle((int)start.X, (int)start.Y, (int)font.MeasureString(text).Y, (int)font.MeasureString(text).Y);
                right = new Rectangle((int)end.X, (int)end.Y, (int)font.MeasureString(text).Y, (int)font.MeasureString(text).Y);
                spriteBatch.Draw(ScreenManager.LeftArrow, left, null, color);
                spriteBatch.Draw(ScreenManager.RightArrow, right, null, color);

            }


        }
    }
}
