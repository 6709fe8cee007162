using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Pendoku
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D gradientTexture;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization

        List<string> msgTxt = new List<string>();

        /// <summary>
        /// Each argument is one centred line; at least one is needed, since Draw reads msgTxt[0].
        /// </summary>
        public MessageBoxScreen(params string[] msgs)
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            for (int i = 0; i < msgs.Length; i++)
            {
                msgTxt.Add(msgs[i]);
            }
        }

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            if (includeUsageText)
            {
                this.message = message + "\nA button, Space, Enter = ok" +
                                   "\nB button, Esc = cancel";
            }

            else
            {
                this.message = message;
            }
            // Draw centres one line at a time, so each line of the message is one entry.
            msgTxt.AddRange(this.message.Split('\n'));

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("message_bg");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Select wins if both are pressed in the same frame; each exits the box after raising
            // its event.
            if (input.MenuSelect)
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                {
                    Accepted(this, EventArgs.Empty);
                }

                ExitScreen();
            }
            else if (input.MenuCancel)
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                {
                    Cancelled(this, EventArgs.Empty);
                }

                ExitScreen();
            }
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = Vector2.Zero;
            // Box width is the widest line and height the sum of line heights, e.g. lines 300 and
            // 200 wide, each 30 high, give 300x60.
            for (int i = 0; i < msgTxt.Count; i++)
            {
                if (font.MeasureString(msgTxt[i]).X > textSize.X)
                {
                    textSize.X = font.MeasureString(msgTxt[i]).X;
                }

                textSize.Y += font.MeasureString(msgTxt[i]).Y;
            }
            Vector2 textPosition = (viewportSize - textSize) / 2;


            // The background includes a border somewhat larger than the text itself.
            int hPad = 32;
            int vPad = 16;

            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);

            // Tints the box with the colour of the current background so it matches the theme.
            Color gradientColor = new Color(BackgroundScreen.BGColor[(int)BackgroundScreen.BG], TransitionAlpha);

            spriteBatch.Begin();

            // Draw the background rectangle.
            spriteBatch.Draw(gradientTexture, backgroundRectangle, gradientColor);
            // Draw the message box text.

            Color white = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);
            Color black = new Color((byte)0, (byte)0, (byte)0, TransitionAlpha);
            Vector2 origin = Vector2.Zero;
            Vector2 shadow = new Vector2(0.75f, 0.75f);
            // Each line is centred separately, so X is recomputed per line while Y only advances.
            textPosition.X = (viewportSize.X - font.MeasureString(msgTxt[0]).X) / 2;

            for (int i = 0; i < msgTxt.Count; i++)
            {
                // Two black copies offset by -0.75 and +0.75 pixels outline the white text.
                spriteBatch.DrawString(font, msgTxt[i], textPosition, black, 0, origin - shadow, 1, SpriteEffects.None, 0);

                spriteBatch.DrawString(font, msgTxt[i], textPosition, black, 0, origin + shadow, 1, SpriteEffects.None, 0);

                spriteBatch.DrawString(font, msgTxt[i], textPosition, white, 0, origin, 1, SpriteEffects.None, 0);

                textPosition.Y += font.MeasureString(msgTxt[i]).Y;

                if (i + 1 < msgTxt.Count)
                {
                    textPosition.X = (viewportSize.X - font.MeasureString(msgTxt[i + 1]).X) / 2;
                }
            }

            spriteBatch.End();
        }
        #endregion
    }
}
