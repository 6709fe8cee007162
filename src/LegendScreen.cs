/*
 * Shows a popup of text lines, each beside its icon, on a theme-colored panel centered over a
 * dimmed screen. It stays open only while the gamepad's Y button is held, because every input pass
 * with Y up calls ExitScreen. The panel's size comes from measuring the strings, and the icon
 * column's width comes from their average line height.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Pendoku
{
    class LegendScreen : GameScreen
    {
        Texture2D gradientTexture;
		
		List<String> msgTxt = new List<string>();
        List<Texture2D> msgIcons = new List<Texture2D>(); 
		
        /// <summary>
        /// The caller's lists are kept as given, not copied. msgIcons needs at least as many
        /// entries as msgs, because Draw indexes both lists by the same row.
        /// </summary>
        public LegendScreen(List<string> msgs, List<Texture2D> icons){
        	IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            msgTxt = msgs;
            msgIcons = icons;
        }
		
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("message_bg");
        }
        public override void HandleInput(InputState input)
        {
            // Check for exit conditions.
            PlayerIndex playerIndex = PendokuGame.player;
        	GamePadState gamePadState = input.CurrentGamePadStates[(int) playerIndex];
			
            if (gamePadState.Buttons.Y != ButtonState.Pressed) 
                ExitScreen();
            base.HandleInput(input);
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
        	SpriteFont sf = ScreenManager.Font;

            // Darkens the screens underneath by up to a third of full black as the popup
            // transitions in.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 maxsize = Vector2.Zero;
            for (int i = 0; i < msgTxt.Count; i++){
                if ((sf.MeasureString(msgTxt[i])).X > maxsize.X)
                    maxsize.X = (sf.MeasureString(msgTxt[i])).X;
				maxsize.Y += (sf.MeasureString(msgTxt[i])).Y;
            }
			// For three lines each 20 high and at most 200 wide, maxsize is (200, 60) and the
			// average height is 20, so the width becomes 240 and the panel is 304 by 92, centered
			// with 32- and 16-pixel margins.
			maxsize.X += 2*(maxsize.Y/msgTxt.Count);  		//  A little room for the icons
			Vector2 msgpos = (viewportSize - maxsize)/2;
            Rectangle rect = new Rectangle((int)msgpos.X - 32, (int)msgpos.Y - 16,
                                          (int)maxsize.X + 64, (int)maxsize.Y + 32);
			maxsize.X -= (maxsize.Y/msgTxt.Count);  //  Corrects for added size earlier
			msgpos = (viewportSize - maxsize)/2;
			
			// The panel takes the current theme's tint from BackgroundScreen, faded with the
			// transition.
			Color bgColor = new Color(BackgroundScreen.BGColor[(int)BackgroundScreen.BG],TransitionAlpha);
            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, rect, bgColor);
            
			Color textColor = new Color((byte)255,(byte)255,(byte)255,TransitionAlpha);
			Color shadowColor = new Color((byte)0,(byte)0,(byte)0,TransitionAlpha);
			
			Vector2 pivot = Vector2.Zero;
			Vector2 shadow = new Vector2(0.75f,0.75f);
			
			Vector2 step = new Vector2(maxsize.X,maxsize.Y/msgTxt.Count);
			msgpos.X = step.Y;
			for (int i = 0; i < msgTxt.Count; i++){
				// Each icon is a square one average line height on a side, stacked from 16 pixels
				// below the panel top; with 20-pixel rows, the third icon starts at rect.Y + 56.
				Rectangle iconRect = new Rectangle(rect.X + 32, (int)(rect.Y + step.Y*i + 16), (int)step.Y, (int)step.Y);
				spriteBatch.Draw(msgIcons[i], iconRect, textColor);
				
				Vector2 textPosition = new Vector2(rect.X + rect.Width - 32, iconRect.Y);
                // Setting the origin's X to the string's width right-aligns each line, so it ends
                // 32 pixels inside the panel's right edge.
                pivot.X = sf.MeasureString(msgTxt[i]).X;
                // Two black copies offset by 0.75 pixel in opposite directions give the white text
                // a thin dark edge.
                spriteBatch.DrawString(sf, msgTxt[i], textPosition, shadowColor, 0, pivot - shadow, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(sf, msgTxt[i], textPosition, shadowColor, 0, pivot + shadow, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(sf, msgTxt[i], textPosition, textColor, 0, pivot, 1, SpriteEffects.None, 0);
				
                msgpos.Y += sf.MeasureString(msgTxt[i]).Y;
                if (i + 1 < msgTxt.Count)
                    msgpos.X = (viewportSize.X - sf.MeasureString(msgTxt[i+1]).X)/2;
			}
			
            spriteBatch.End();
        }
    }
}
