using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pendoku
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    internal class MenuEntry
    {
        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        public string text;
        /// <summary>
        /// Text and the public text field share one store, so setting either one changes what Draw
        /// measures and renders.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        private float selectionFade;

        /// <summary>
        /// The location at which the entry is drawn. This is set by the MenuScreen
        /// each frame in Update.
        /// </summary>
        public Vector2 position;
        /// <summary>
        /// Row of the entry in the menu. Draw places it at y = 150 + 50 * index, so row 0 sits at
        /// 150 and row 3 at 300.
        /// </summary>
        public int index;

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<EventArgs> Selected;
        /// <summary>
        /// Raised by OnRightEntry and OnLeftEntry. Nothing in this class subscribes to them.
        /// </summary>
        public event EventHandler<EventArgs> Righted;
        public event EventHandler<EventArgs> Lefted;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry()
        {
            // The null check skips raising the event when no handler is attached, because invoking
            // a null delegate would throw.
            if (Selected != null)
                Selected(this, EventArgs.Empty);
        }
        protected internal virtual void OnRightEntry()
        {
            if (Righted != null)
                Righted(this, EventArgs.Empty);
        }
        protected internal virtual void OnLeftEntry()
        {
            if (Lefted != null)
                Lefted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }
        /// <summary>
        /// The one-argument constructor leaves index at 0 and position at zero until the first
        /// Draw.
        /// </summary>
        public MenuEntry(string text, int index)
        {
            this.text = text;
            // Draw recomputes position every frame, so this value only holds until the entry is
            // first drawn.
            this.position = new Vector2(PendokuGame.ScreenWidth / 2, 150 + (50 * index));
            this.index = index;
        }

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 4 units per second, a full fade from 0 to 1 takes a quarter second. The value is
            // clamped to the range 0 to 1 either way.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            Color color = BackgroundScreen.BGColor[(int)BackgroundScreen.BG];
            double time = gameTime.TotalGameTime.TotalSeconds;

            // pulsate runs from 0 to 2 with a period of 2π/6, about 1.05 seconds. Halving it gives
            // the 0 to 1 blend used by Lerp.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            float scale = 1;

            // Alpha comes from the screen's transition, so entries fade in and out with the screen
            // itself.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);
            Color cBlack = Color.Black;

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

            // For example, index 2 gives (640, 250).
            position = new Vector2(640, 150 + (50 * index));
            // Using half the measured text size as origin centres the text on position. Scaling
            // happens around this origin, so the 1.25 selected scale keeps it centred.
            Vector2 origin = font.MeasureString(text) / 2;
            Vector2 offset = new Vector2(.75f, .75f);

            if (isSelected)
            {
                // The box is 1.5 times the text width and one text height, centred on position.
                // For text measuring 100x30 the origin is (50,15) and the box is (565, 135 +
                // 50*index, 150, 30).
                Rectangle box = new Rectangle(
                    (int)(position.X - origin.X * 1.5f),
                    (int)(position.Y - origin.Y),
                    (int)(origin.X * 3),
                    (int)(origin.Y * 2)
                );
                // The box is submitted before the text, so the text lands over it.
                spriteBatch.Draw(ScreenManager.SelectionBox, box, new Color(BackgroundScreen.BGColor[(int)BackgroundScreen.BG], 1f));
                // Selected text blends between white and the background colour as pulsate swings.
                color = Color.Lerp(Color.White, BackgroundScreen.BGColor[(int)BackgroundScreen.BG], pulsate / 2);
                scale = 1.25f;
            }

            // Two black copies shifted 0.75 pixels each way sit behind the coloured copy drawn
            // last, outlining it.
            spriteBatch.DrawString(font, text, position, cBlack, 0,
                origin - offset, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, cBlack, 0,
                origin + offset, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0,
                origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Height is the font line spacing scaled by the screen's height ratio.
            return (int)(screen.ScreenManager.Font.LineSpacing * ScreenManager.HeightRatio);

        }

        /// <summary>
        /// Queries how wide the entry is, used for centering on the screen.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen)
        {
            return (int)(screen.ScreenManager.Font.MeasureString(text).X * ScreenManager.WidthRatio);
        }
    }


    /// <summary>
    /// An entry that also draws a volume bar beside its text while selected. level sets how much of
    /// the bar is filled.
    /// </summary>
    internal class VolumeMenuEntry : MenuEntry
    {
        public float level;

        public VolumeMenuEntry(string text, float newLevel)
            : base(text)
        {
            level = newLevel;
        }

        public VolumeMenuEntry(string text, int index, float newLevel)
            : base(text, index)
        {
            level = newLevel;
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {

            Color color = BackgroundScreen.BGColor[(int)BackgroundScreen.BG];
            double time = gameTime.TotalGameTime.TotalSeconds;

            float pulsate = (float)Math.Sin(time * 6) + 1;

            float scale = 1;

            if (isSelected)
            {
                color = Color.Lerp(Color.White, BackgroundScreen.BGColor[(int)BackgroundScreen.BG], pulsate / 2);
                scale = 1.25f;
            }
            // Alpha is applied after the pulse colour here, so the selected text still fades with
            // the screen.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);
            Color cBlack = Color.Black;

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

            position = new Vector2(640, 150 + (50 * index));
            Vector2 origin = font.MeasureString(text) / 2;
            Vector2 offset = new Vector2(.75f, .75f);

            if (isSelected)
            {
                Rectangle box = new Rectangle(
                    (int)(position.X - origin.X * 1.5f),
                    (int)(position.Y - origin.Y),
                    (int)(origin.X * 3),
                    (int)(origin.Y * 2)
                );
                spriteBatch.Draw(ScreenManager.SelectionBox, box, new Color(BackgroundScreen.BGColor[(int)BackgroundScreen.BG], 1f));
            }

            spriteBatch.DrawString(font, text, position, cBlack, 0,
                origin - offset, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, cBlack, 0,
                origin + offset, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color, 0,
                origin, scale, SpriteEffects.None, 0);

            Vector2 sliderPosition;
            Rectangle sliderBG;
            Rectangle slider;
            Rectangle area;

            if (isSelected)
            {
                // The bar starts right of the text, at 640 + half the width + 1.5 text heights.
                // Its y is 128 + 50*index, which is 22 pixels above the text's centre line; index
                // 1 gives y = 178.
                sliderPosition = new Vector2(640 + origin.X + origin.Y * 3, 128 + (50 * index));
                // Everything is sized from the text height. With a height of 30, the background is
                // 180 wide and the fill is level * 90 wide.
                sliderBG = new Rectangle((int)sliderPosition.X, (int)sliderPosition.Y,
                 6 * (int)font.MeasureString(text).Y, (int)font.MeasureString(text).Y);
                slider = new Rectangle((int)sliderPosition.X, (int)sliderPosition.Y,
                 (int)(level * (3 * font.MeasureString(text).Y)), (int)font.MeasureString(text).Y);
                // The source rectangle crops VolumeFull to level * 200 by 100, so the texture is
                // cut rather than squashed as the level drops.
                area = new Rectangle(0, 0, (int)(level * 200), 100);

                color = Color.Lerp(Color.White, BackgroundScreen.BGColor[(int)BackgroundScreen.BG], pulsate / 2);
                scale = 1.25f;

                // The empty background is drawn first so the fill lies on top of it.
                spriteBatch.Draw(ScreenManager.VolumeEmpty, sliderBG, default(Rectangle?), new Color(Color.White, screen.TransitionAlpha));
                spriteBatch.Draw(ScreenManager.VolumeFull, slider, area, new Color(BackgroundScreen.BGColor[(int)BackgroundScreen.BG], screen.TransitionAlpha));
            }
        }
    }

}
