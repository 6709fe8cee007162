using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Pendoku
{
    /// <summary>
    /// Helper class handles input from all sources
    /// </summary>
    public class InputState
    {
        #region Input States

        /// <summary>
        /// Maximum number of input states to track
        /// (Could be equal to the maximum number of gamer inputs)
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// Gets or sets the keyboard states
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;

        /// <summary>
        /// Gets or sets the gamer pad states
        /// </summary>
        public readonly GamePadState[] CurrentGamePadStates;

        /// <summary>
        /// Gets or sets the past keyboard states
        /// </summary>
        public readonly KeyboardState[] LastKeyboardStates;

        /// <summary>
        /// Gets or sets the gamer pad states
        /// </summary>
        public readonly GamePadState[] LastGamePadStates;

        #endregion

        #region Constructor

        /// <summary>
        /// Reserves storage for tracking the past and present states
        /// </summary>
        public InputState()
        {
            // One slot per PlayerIndex, One through Four; casting a PlayerIndex to int gives the
            // array slot.
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
        }
        #endregion

        #region Check for Input

        public bool MenuUp
        {
            get
            {
                // These menu properties read only PendokuGame.player's slot, through the
                // single-argument helpers.
                return IsNewKeyPress(Keys.Up) ||
                IsNewButtonPress(Buttons.DPadUp) || IsNewButtonPress(Buttons.RightThumbstickUp) ||
                IsNewButtonPress(Buttons.LeftThumbstickUp);
            }
        }

        public bool MenuLeft
        {
            get
            {
                // The left shoulder also counts as left, and MenuRight likewise accepts the right
                // shoulder.
                return IsNewKeyPress(Keys.Left) ||
                         IsNewButtonPress(Buttons.DPadLeft) || IsNewButtonPress(Buttons.RightThumbstickLeft) ||
                         IsNewButtonPress(Buttons.LeftThumbstickLeft) || IsNewButtonPress(Buttons.LeftShoulder);
            }
        }

        public bool MenuRight
        {
            get
            {
                return IsNewKeyPress(Keys.Right) ||
                         IsNewButtonPress(Buttons.DPadRight) || IsNewButtonPress(Buttons.RightThumbstickRight) ||
                         IsNewButtonPress(Buttons.LeftThumbstickRight) || IsNewButtonPress(Buttons.RightShoulder);
            }
        }

        public bool MenuDown
        {
            get
            {
                return IsNewKeyPress(Keys.Down) ||
                         IsNewButtonPress(Buttons.DPadDown) || IsNewButtonPress(Buttons.RightThumbstickDown) ||
                         IsNewButtonPress(Buttons.LeftThumbstickDown);
            }
        }

        public bool MenuSelect
        {
            get
            {
                // Start and A both select, and Space or Enter do the same on the keyboard.
                return IsNewKeyPress(Keys.Space) || IsNewKeyPress(Keys.Enter) ||
                         IsNewButtonPress(Buttons.Start) || IsNewButtonPress(Buttons.A);
            }
        }

        public bool MenuCancel
        {
            get
            {
                return IsNewKeyPress(Keys.Escape) ||
                      IsNewButtonPress(Buttons.Back) || IsNewButtonPress(Buttons.B);
            }
        }

        public bool PauseGame
        {
            get
            {
                // PauseGame shares Escape and Back with MenuCancel and Start with MenuSelect, so
                // one press can satisfy both checks.
                return IsNewKeyPress(Keys.Escape) ||
                         IsNewButtonPress(Buttons.Back) || IsNewButtonPress(Buttons.Start);
            }
        }

        #endregion
        #region Update

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // The previous frame is saved before reading the new one. Without this a held key
                // would register as a fresh press every frame.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                // The circular dead zone treats small stick movement in any direction as centred.
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.Circular);
            }
            // The flag is recomputed every update from the current player's pad alone, so
            // reconnecting clears it on the next update.
            PendokuGame.ControllerUnplugged = false;

            if (!GamePad.GetState(PendokuGame.player).IsConnected)
            {
                PendokuGame.ControllerUnplugged = true;
            }
        }


        /// <summary>
        /// Helper for checking if a key was newly pressed during this update
        /// by the current player.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            // Checks only PendokuGame.player; inputs from other pads are ignored here.
            if (IsNewKeyPress(key, PendokuGame.player))
            {
                    return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Helper for checking if a key was newly pressed during this update.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex playerIndex)
        {
                    // True only in the frame the key goes from up to down. Holding it returns
                    // false after that first frame.
                    return (CurrentKeyboardStates[(int)playerIndex].IsKeyDown(key) &&
                            LastKeyboardStates[(int)playerIndex].IsKeyUp(key));
            }


        /// <summary>
        /// Helper for checking if a button was newly pressed during this update
        /// by the current player.
        /// </summary>
        public bool IsNewButtonPress(Buttons button)
        {
            if (IsNewButtonPress(button, PendokuGame.player))
            {
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex playerIndex)
        {
                    // Same edge rule as for keys: a held button counts once, in the frame it goes
                    // down.
                    return (CurrentGamePadStates[(int)playerIndex].IsButtonDown(button) &&
                            LastGamePadStates[(int)playerIndex].IsButtonUp(button));
            }


        /// <summary>
        /// Checks for a "menu select" input action.
        /// The playerIndex parameter specifies which player to read input for.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex playerIndex)
        {
            // Same inputs as MenuSelect, but for any given player rather than only the current
            // one.
            return IsNewKeyPress(Keys.Space, playerIndex) ||
                   IsNewKeyPress(Keys.Enter, playerIndex) ||
                   IsNewButtonPress(Buttons.A, playerIndex) ||
                   IsNewButtonPress(Buttons.Start, playerIndex);
        }


        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The playerIndex parameter specifies which player to read input for.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex playerIndex)
        {
            // Same inputs as MenuCancel, but for a given player.
            return IsNewKeyPress(Keys.Escape, playerIndex) ||
                   IsNewButtonPress(Buttons.B, playerIndex) ||
                   IsNewButtonPress(Buttons.Back, playerIndex);
        }
        #endregion
    }
}
