/*
 * Draws a full-screen themed backdrop behind the other screens and owns the current theme, which
 * other screens reach through static fields. A theme change goes through SetBackground, which only
 * stores the choice and raises updateBG. The next Update on this screen clears the flag and
 * reloads the textures, so the swap happens in this screen's own update rather than inside the
 * menu handler that asked for it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
namespace Pendoku
{
    class BackgroundScreen : GameScreen
    {
		/// <summary>
		/// One tint per BGType, indexed by the enum's integer value, so its seven slots must stay
		/// in step with the enum's order; LegendScreen reads it for its panel color.
		/// </summary>
		public static Color[] BGColor;
        ContentManager content;
		Texture2D backgroundTexture;
		Texture2D blankTexture;
		
		public enum BGType { Fall, Blue, Green, Rose, Sky, Winter, Wolf};
		public static BGType BG;
		
		public static bool updateBG;
		
		public BackgroundScreen()
		{
			BGColor = new Color[7];
			BGColor[(int)BGType.Fall]   = Color.PeachPuff;	
			BGColor[(int)BGType.Blue]   = Color.Aqua;
			BGColor[(int)BGType.Green]  = Color.SpringGreen;
			BGColor[(int)BGType.Rose]   = Color.Plum;
			BGColor[(int)BGType.Sky]    = Color.SkyBlue;
			BGColor[(int)BGType.Winter] = Color.LightGray;
			BGColor[(int)BGType.Wolf]   = Color.Tan;
			
			// The saved preference is cast straight to the enum, so it must hold an index from 0
			// to 6.
			BG = (BGType) PendokuGame.prefs.Background;
			
        	TransitionOnTime = TimeSpan.FromSeconds(0.5);
        	TransitionOffTime = TimeSpan.FromSeconds(0.5);
			updateBG = false;
		}

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

			// The asset name is "BG_" plus the upper-cased theme name; for example, Winter gives
			// "BG_WINTER".
			String bgfile ="BG_"+(BG.ToString()).ToUpper();
			backgroundTexture = content.Load<Texture2D>(bgfile);
			blankTexture = content.Load<Texture2D>("blank");
        }

		public void LoadBackground()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

			// Unloading drops every asset this manager has loaded, which is why the blank texture
			// is loaded again along with the new background.
			content.Unload();
			
			String bgfile ="BG_"+(BG.ToString()).ToUpper();
			backgroundTexture = content.Load<Texture2D>(bgfile);
			blankTexture = content.Load<Texture2D>("blank");
        }

        public static void SetBackground(BGType newBG){
			BG = newBG;
			PendokuGame.prefs.Background = (int) BG;
			updateBG = true;
		}

        public override void UnloadContent()
        {
            content.Unload();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
													   bool coveredByOtherScreen)
        {
			if(updateBG)
			{
				updateBG = false;
				LoadBackground();
			}

			// Always update the background, even if it's covered by a popup.
			base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            byte fade = TransitionAlpha;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // TransitionAlpha scales all three color channels, so the image fades in from black
            // rather than from transparent.
            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));
            // The blank texture is stretched over the whole screen in light gray at quarter
            // opacity, using the non-premultiplied blending chosen above.
            spriteBatch.Draw(blankTexture, fullscreen, new Color(0.75f,0.75f,0.75f,0.25f));
         
			spriteBatch.End();
        }
    }
}
