/*
 * Shows the best times for one difficulty, can record a just-finished game's time, and can unlock
 * the Devious difficulty. The second constructor picks the list for the current difficulty from
 * the preferences. If the list has room or the time beats its last entry, it calls
 * runHighScoreScreen, which builds a record, inserts it and saves settings. Draw renders the list
 * chosen by mDiff, which the left/right handlers cycle through. Update copies the screen's
 * transition alpha into the shared text colors each frame, and checks whether a fast Difficult
 * time unlocks Devious.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Pendoku
{
    /// <summary>
    /// High Score screen, shows highest scores per difficulty
    /// </summary>
    class HighScoreScreen : MenuScreen
    {

        #region Fields

        /// <summary>
        /// Left/right entry whose text is the name of the difficulty being viewed, kept in step
        /// with mDiff by SetMenuEntryText.
        /// </summary>
        LRMenuEntry difficultyMenuEntry;
        /// <summary>
        /// Stops the legend from reopening on every frame while Y is held; it is cleared once this
        /// screen sees Y released.
        /// </summary>
        public bool isLegendVisible = false;

        /// <summary>
        /// True when the finished game used error highlighting; the saved record stores the inverse
        /// as HighlightErrors.
        /// </summary>
        public bool usedHighlight = false;
        public bool safeToDraw;

        /// <summary>
        /// Static, so the last recorded score stays marked with the star in any later
        /// HighScoreScreen until another score replaces it. Draw matches it by reference, not by
        /// value.
        /// </summary>
        public static PendokuGame.HighScore MyHighScore = null;
        /// <summary>
        /// Byte copy of TransitionAlpha, set in Update. It is 0 until the first Update, so anything
        /// drawn before then is fully transparent.
        /// </summary>
        public byte alpha;

        public string mName;
        /// <summary>
        /// Difficulty index being viewed, 0 to 3, where 3 is Devious and is only reachable once
        /// unlocked.
        /// </summary>
        public int mDiff;
        /// <summary>
        /// Difficulty of the game just played. Only Update reads it, for the Devious unlock check.
        /// </summary>
        public OptionsMenuScreen.Difficulty myHSDiff;

        /// <summary>
        /// Finish time in milliseconds. The default of 3,000,000 is above the 300,000 unlock
        /// threshold, so a screen built without a time can never unlock Devious.
        /// </summary>
        public int tms = 3000000;

        #region Text Transparency Var
        /// <summary>
        /// Static colors shared by every instance and by the static drawOutlined. Each Update
        /// rebuilds them with the current alpha.
        /// </summary>
        public static Color tWhite;
        public static Color tSilver;
        public static Color tBlack;
        #endregion
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public HighScoreScreen()
            : base("HIGH SCORES")
        {
                        
            // Starts on the difficulty stored in preferences.
            mDiff = PendokuGame.prefs.Difficulty;

            // The placeholder text is replaced with the enum name by SetMenuEntryText at the end
            // of the constructor.
            difficultyMenuEntry = new LRMenuEntry(mDiff.ToString(), 0);

            difficultyMenuEntry.Selected += difficultyMenuEntrySelected;
            difficultyMenuEntry.Righted += difficultyMenuEntryRighted;
            difficultyMenuEntry.Lefted += difficultyMenuEntryLefted;

            MenuEntries.Add(difficultyMenuEntry);

            MenuEntry mainMenuItem = new MenuEntry("Return To Title", 10);
            

            mainMenuItem.Selected += mainMenuEntrySelected;


            MenuEntries.Add(mainMenuItem);


            
            // alpha is still 0 here, so these colors stay transparent until Update refreshes them.
            tWhite = new Color(255, 255, 255, (int)alpha);
            tSilver = new Color(192, 192, 192, (int)alpha);
            tBlack = new Color(0, 0, 0, (int)alpha);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            safeToDraw = true;
            // Advances the base menu's selection index by one entry from where the base class left
            // it.
            selectedEntry++;
            SetMenuEntryText();

        }

        public HighScoreScreen(int timerMS, bool usedHighlight, OptionsMenuScreen.Difficulty diff)
            : base("HIGH SCORES")
        {
            this.usedHighlight = usedHighlight;
            // The list checked below and the list runHighScoreScreen adds to are both chosen from
            // prefs.Difficulty, so they are the same list.
            mDiff = PendokuGame.prefs.Difficulty;
            myHSDiff = diff;

            difficultyMenuEntry = new LRMenuEntry(mDiff.ToString(), 1);

            

            
            difficultyMenuEntry.Selected += difficultyMenuEntrySelected;
            difficultyMenuEntry.Righted += difficultyMenuEntryRighted;
            difficultyMenuEntry.Lefted += difficultyMenuEntryLefted;

            MenuEntries.Add(difficultyMenuEntry);


            MenuEntry playAgain = new MenuEntry("Play Again", 9);
            playAgain.Selected += againMenuEntrySelected;

            MenuEntries.Add(playAgain);



            MenuEntry mainMenuItem = new MenuEntry("Return To Title", 10);
            

            mainMenuItem.Selected += mainMenuEntrySelected;


            MenuEntries.Add(mainMenuItem);


            tWhite = new Color(255, 255, 255, (int)alpha);
            tSilver = new Color(192, 192, 192, (int)alpha);
            tBlack = new Color(0, 0, 0, (int)alpha);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            tms = timerMS;
            mName = PendokuGame.prefs.defaultName;
            // The new list is only a fallback: a difficulty outside 0 to 3 leaves it empty, and an
            // empty list counts as having room.
            List<PendokuGame.HighScore> mList = new List<PendokuGame.HighScore>(); 
            switch (mDiff){
                case 0:
                    mList = PendokuGame.scores.EasList;
                    break;
                case 1:
                    mList = PendokuGame.scores.MedList;
                    break;
                case 2:
                    mList = PendokuGame.scores.DifList;
                    break;
                case 3:
                    mList = PendokuGame.scores.DevList;
                    break;
            }

            safeToDraw = true;
            // A time qualifies if fewer than ten scores exist or it beats the entry at the end of
            // the sorted list. The list can hold up to 50 entries, so a qualifying time may still
            // rank below the ten shown.
            if (mList.Count < 10 || tms < mList[mList.Count - 1].TimeInMS)
            {

                // In debug mode no score is recorded.
                if (!PendokuGame.prefs.DebugMode)
                {
                    mName = PendokuGame.prefs.defaultName;
                    safeToDraw = true;
                    runHighScoreScreen(tms);
                }

            }
            selectedEntry++;
            SetMenuEntryText();
            
        }

        /// <summary>
        /// Completion callback for an asynchronous keyboard prompt. The returned text becomes the
        /// name, and the score is then recorded with the stored time.
        /// </summary>
        public void doneWithInput(IAsyncResult ar)
        {
            mName = Guide.EndShowKeyboardInput(ar);

            safeToDraw = true;
            runHighScoreScreen(tms);
            

        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {


            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // All drawing happens between this Begin and the End below, so drawOutlined and the
            // icon draws share one batch.
            if (safeToDraw)
            {
                spriteBatch.Begin();
                List<PendokuGame.HighScore> mList = new List<PendokuGame.HighScore>();
                // The list follows mDiff, the difficulty being browsed, not the difficulty of the
                // game just played.
                switch (mDiff)
                {
                    case 0:
                        mList = PendokuGame.scores.EasList;
                        break;
                    case 1:
                        mList = PendokuGame.scores.MedList;
                        break;
                    case 2:
                        mList = PendokuGame.scores.DifList;
                        break;
                    case 3:
                        mList = PendokuGame.scores.DevList;
                        break;
                }
                if (mList.Count < 1)
                {

                    string info = "No records yet!";
                    Vector2 infoPos = new Vector2(640f, 250f);
                    Vector2 infoOrigin = font.MeasureString(info) / 2;

                    drawOutlined(spriteBatch, font, info, infoPos, infoOrigin, 0.8f, Color.White);

                }
                else
                {

                    // Shows at most ten rows even though a list can hold up to 50.
                    int maxListLength = 10;
                    if (mList.Count < maxListLength)
                    {
                        maxListLength = mList.Count;
                    }
                    for (int i = 0; i < maxListLength; i++)
                    {

                        Color hsColor = new Color(Color.White, alpha);

                        bool you = false;

                        // Reference equality, so only the exact record added by runHighScoreScreen
                        // is highlighted, even if an older entry has the same name and time.
                        if (MyHighScore != null && Object.ReferenceEquals(MyHighScore, mList[i]))
                        {
                            you = true;
                            // The player's row takes the current background's color, indexed by
                            // BackgroundScreen.BG.
                            hsColor = new Color(BackgroundScreen.BGColor[(int)BackgroundScreen.BG], alpha);
                        }

                        // Rows are 30 px apart starting at y 230, so row 3 sits at y 320. The name
                        // is left-aligned at x 320.
                        Vector2 pos = new Vector2(320f, 230 + 30 * i);

                        drawOutlined(spriteBatch, font, mList[i].Name, pos, Vector2.Zero, 0.8f, hsColor);

                        Vector2 nextIconPos = pos;
                        // Mode icons stack leftward from 10 px left of the name. Each present flag
                        // shifts the next icon one icon width further left, so the icons pack
                        // together with no gaps for absent flags.
                        nextIconPos.X -= 10;

                        // Icons are square, three quarters of the font's line height.
                        float iconSize = font.MeasureString("I").Y * .75f;

                        

                        if (mList[i].HighlightErrors)
                        {
                            nextIconPos.X -= iconSize;
                            Rectangle hlRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.HighlightIcon, hlRect, new Color(Color.White, alpha));

                        }
                        if (mList[i].Frobnicated)
                        {
                            nextIconPos.X -= iconSize;
                            Rectangle frRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.FrobIcon, frRect, new Color(Color.White, alpha));
                        }
                        if (mList[i].Heathered)
                        {
                            nextIconPos.X -= iconSize;
                            Rectangle heRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.HeIcon, heRect, new Color(Color.White, alpha));
                        }
                        if (mList[i].Fuzzy)
                        {
                            nextIconPos.X -= iconSize;
                            Rectangle fuzRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.FuzzyIcon, fuzRect, new Color(Color.White, alpha));
                        }
                        if (mList[i].Invised)
                        {
                            nextIconPos.X -= iconSize;
                            Rectangle invisRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.InvisIcon, invisRect, new Color(Color.White, alpha));
                        }
                        if (mList[i].Symboled)
                        {
                            nextIconPos.X -= iconSize;
                            Rectangle symRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.SymIcon, symRect, new Color(Color.White, alpha));
                        }
                        if (mList[i].Puzzled)
                        {
                            nextIconPos.X -= iconSize;
                            Rectangle puzRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.PuzzleIcon, puzRect, new Color(Color.White,alpha));
                        }

                        String timeText = makeDisplayTime(mList[i].TimeInMS);
                        Vector2 timePos = new Vector2(960f, 230 + 30 * i);
                        // Using the text width as the origin right-aligns the time so it ends at x
                        // 960.
                        Vector2 timeOrigin = new Vector2(font.MeasureString(timeText).X, 0);
                        drawOutlined(spriteBatch, font, timeText, timePos, timeOrigin, 0.8f, hsColor);
                        if (you)
                        {
                            
                            // The star goes just right of the right-aligned time, at the same
                            // height as the row.
                            nextIconPos.X = timePos.X;

                            Rectangle starRect = new Rectangle((int)nextIconPos.X, (int)nextIconPos.Y, (int)iconSize, (int)iconSize);
                            spriteBatch.Draw(Pendoku.ScreenManager.Star, starRect, new Color(Color.White,alpha));
                        }

                    }
                }
                Vector2 legendPos = new Vector2(640f, 550f);
                // The legend itself opens from HandleInput.
                string legendMessage = "Hold " + PendokuGame.YButton + " for legend";
                Vector2 legendOrigin = font.MeasureString(legendMessage) / 2;
                drawOutlined(spriteBatch, font, legendMessage, legendPos, legendOrigin, 0.8f, new Color(Color.White, alpha));
                

                spriteBatch.End();
            }


            base.Draw(gameTime);
        }
        #endregion

        #region Handle Input
        /// <summary>
        /// Event handler for when the Back Button is clicked.
        /// </summary>
        protected override void OnCancel()
        {
            // Back leads to the same place as "Return To Title": the main menu, through a loading
            // screen.
            LoadingScreen.Load(ScreenManager, false, new MainMenuScreen());
        }

        /// <summary>
        /// Event handler for when the Difficulty menu entry is selected.
        /// </summary>
        public void difficultyMenuEntrySelected(object sender, EventArgs e)
        {
            // Same cycling as the right handler. With Devious locked, going right from 2 goes to
            // 3, skips to 4, then wraps to 0.
            mDiff++;
            if (mDiff == 3 && !PendokuGame.prefs.DeviousUnlocked)
            {
                mDiff++;
            }
            if (mDiff > 3)
            {
                mDiff = 0;
            }

            SetMenuEntryText();

        }

        private void SetMenuEntryText()
        {
            // The index doubles as an OptionsMenuScreen.Difficulty value, and its enum name is
            // shown as the entry text.
            OptionsMenuScreen.Difficulty diff = (OptionsMenuScreen.Difficulty)mDiff;
            difficultyMenuEntry.Text = diff.ToString();
        }
        public void difficultyMenuEntryLefted(object sender, EventArgs e)
        {
            mDiff--;
            // Wraps left from 0 to the highest reachable difficulty: 3 if Devious is unlocked,
            // otherwise 2.
            if (mDiff < 0)
            {
                if (PendokuGame.prefs.DeviousUnlocked)
                {
                    mDiff = 3;
                }
                else
                {
                    mDiff = 2;
                }
            }
            SetMenuEntryText();
        }
        public void difficultyMenuEntryRighted(object sender, EventArgs e)
        {
            mDiff++;
            if (mDiff == 3 && !PendokuGame.prefs.DeviousUnlocked)
            {
                mDiff++;
            }
            if (mDiff > 3)
            {
                mDiff = 0;
            }
            SetMenuEntryText();
        }

        public void mainMenuEntrySelected(object sender, EventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, new MainMenuScreen());
        }

        public void againMenuEntrySelected(object sender, EventArgs e)
        {
            StartGameMenuScreen newStart = new StartGameMenuScreen();
            // Pushes the start screen on top without removing this one.
            ScreenManager.AddScreen(newStart);
        }

        private static void drawOutlined(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Vector2 origin, float scale, Color color)
        {
            // The two black copies shift the origin by ±0.75, which moves the text 0.75 px
            // diagonally each way, giving a thin outline. The colored copy is drawn last so it
            // sits on top. The outline uses tBlack, so it fades with the alpha from the last
            // Update.
            Vector2 translate = new Vector2(0.75f, 0.75f);
            spriteBatch.DrawString(font, text, position, tBlack, 0, origin - translate, scale, 0, 0);
            spriteBatch.DrawString(font, text, position, tBlack, 0, origin + translate, scale, 0, 0);
            spriteBatch.DrawString(font, text, position, color, 0, origin, scale, 0, 0);
        }
        /// <summary>
        /// Responds to user input, changing the selected entry accordingly.
        /// </summary>
        
        public override void HandleInput(InputState input)
        {
            // The names and textures are paired by index, so both lists must stay in the same
            // order.
            if (input.IsNewButtonPress(Buttons.Y) && !isLegendVisible)
            {
                isLegendVisible = true;
                List<string> names = new List<string>();
                List<Texture2D> textures = new List<Texture2D>();
                names.Add("Highlight Errors Off");
                names.Add("Invisible Mode");
                names.Add("Mirabel Mode");
                names.Add("Symbol Mode");
                names.Add("Puzzle Mode");
                names.Add("Frobnicated");
                names.Add("Fuzzy Mode");
                textures.Add(Pendoku.ScreenManager.HighlightIcon);
                textures.Add(Pendoku.ScreenManager.InvisIcon);
                textures.Add(Pendoku.ScreenManager.HeIcon);
                textures.Add(Pendoku.ScreenManager.SymIcon);
                textures.Add(Pendoku.ScreenManager.PuzzleIcon);
                textures.Add(Pendoku.ScreenManager.FrobIcon);
                textures.Add(Pendoku.ScreenManager.FuzzyIcon);
                LegendScreen newLegend = new LegendScreen(names, textures);
                ScreenManager.AddScreen(newLegend);
            }
            // Reads the raw pad state of the active player to detect Y being released.
            if (input.CurrentGamePadStates[(int)PendokuGame.player].Buttons.Y == ButtonState.Released && isLegendVisible)
            {
                isLegendVisible = false;
            }

            base.HandleInput(input);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Must come after base.Update so the alpha reflects this frame's transition progress.
            alpha = TransitionAlpha;

            tWhite = new Color(255, 255, 255, (int)alpha);
            tSilver = new Color(192, 192, 192, (int)alpha);
            tBlack = new Color(0, 0, 0, (int)alpha);
            // Runs every frame until the unlock succeeds. Once unlocked, the flag stops repeated
            // message boxes and saves.
            if (myHSDiff == OptionsMenuScreen.Difficulty.Difficult &&
                    !PendokuGame.prefs.DeviousUnlocked)
            {
                unlockDevious(tms);
            }
        }

        public void runHighScoreScreen(int timerMS)
        {

            // A new object on each call, so the reference match in Draw marks only this record.
            MyHighScore = new PendokuGame.HighScore();
            MyHighScore.Name = string.Empty;
            MyHighScore.Name = mName;
            MyHighScore.TimeInMS = timerMS;
            MyHighScore.HighlightErrors = !usedHighlight;
            MyHighScore.Frobnicated = PendokuGame.prefs.Frobnicate;
            MyHighScore.Heathered = PendokuGame.prefs.HeatherMode;
            MyHighScore.Invised = PendokuGame.prefs.InvisibleTiles;
            MyHighScore.Symboled = PendokuGame.prefs.SymbolMode;
            MyHighScore.Puzzled = PendokuGame.prefs.PuzzleMode;
            MyHighScore.Fuzzy = PendokuGame.prefs.FuzzyMode;
            // The name is stored as the default before the "Anonymous" fallback, so an empty entry
            // stays empty in preferences.
            PendokuGame.prefs.defaultName = mName;


            if (string.IsNullOrEmpty(MyHighScore.Name))
            {
                MyHighScore.Name = "Anonymous";
            }
            // An out-of-range difficulty adds nothing, but settings are still saved.
            switch (PendokuGame.prefs.Difficulty)
            {
                case 0:
                    addScore(MyHighScore, ref PendokuGame.scores.EasList);
                    break;
                case 1:
                    addScore(MyHighScore, ref PendokuGame.scores.MedList);
                    break;
                case 2:
                    addScore(MyHighScore, ref PendokuGame.scores.DifList);
                    break;
                case 3:
                    addScore(MyHighScore, ref PendokuGame.scores.DevList);
                    break;
                default:
                    break;
            }

            PendokuGame.SaveSettings();
        }

        public void unlockDevious(int time)
        {

            // 300,000 ms is five minutes, so only a finish under five minutes unlocks Devious.
            if (time < 300000)
            {
                PendokuGame.prefs.DeviousUnlocked = true;
                String confirmString = "Press " + PendokuGame.AButton + " to continue";
                MessageBoxScreen congrats = new MessageBoxScreen(new string[]{"Congratulations!","You have unlocked", "Devious difficulty!", confirmString});

                ScreenManager.AddScreen(congrats);
                PendokuGame.SaveSettings();
            }
        }

        #region In-place functions

        /// <summary>
        /// Formats as mm:ss, with hours added only when nonzero. For example, 3,725,000 ms gives
        /// 3725 s, 62 min and 1 h; after the modulo steps that is "01:02:05". 95,000 ms gives
        /// "01:35".
        /// </summary>
        private string makeDisplayTime(int ms)
        {

            string dispTime = "";
            int numSec = ms / 1000;
            int numMin = numSec / 60;
            int numHour = numMin / 60;

            numSec %= 60;
            numMin %= 60;
            if (numHour > 0)
            {
                dispTime += numHour.ToString("00");
                dispTime += ":";
            }
            dispTime += numMin.ToString("00");
            dispTime += ":";
            dispTime += numSec.ToString("00");

            return dispTime;

        }

        /// <summary>
        /// Appends, re-sorts using HighScore's own ordering, then drops entries from the end until
        /// at most 50 remain, so a record sorted past position 50 is discarded at once.
        /// </summary>
        private static void addScore(PendokuGame.HighScore score, ref List<PendokuGame.HighScore> mList)
        {
            mList.Add(score);
            mList.Sort();
            while (mList.Count > 50)
            {
                mList.RemoveAt(mList.Count - 1);
            }
        }

        /// <summary>
        /// Returns menu screen height. (1 menu entrys + room to scroll up and down)
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // One font line scaled by the back-buffer height over 720, which converts the 720-line
            // layout height to window pixels.
            return ((int)(screen.ScreenManager.Font.LineSpacing * Pendoku.ScreenManager.HeightRatio));
        }

        #endregion
        #endregion
    }

}
