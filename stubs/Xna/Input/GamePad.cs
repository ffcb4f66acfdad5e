// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Input): GamePad and its state, driven by the frame's
// console key. Pad One: arrows = left stick at full tilt and D-pad, Space = A, Backspace = B, X = X, Enter = Start,
// Escape = Back. Pad Two: W/A/S/D = left stick, F = A, G = B, T = Start, R = Back. Pads Three and Four are not
// connected. Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
        LeftThumbstickLeft = 2097152,
        LeftThumbstickUp = 268435456,
        LeftThumbstickDown = 536870912,
        LeftThumbstickRight = 1073741824,
    }

    public enum ButtonState
    {
        Released = 0,
        Pressed = 1,
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            // Pads One and Two read the same single frame key, so they cannot both act in one
            // frame, and the stick is only ever at rest or at full tilt, never in between as on
            // real hardware.
            Keys key = Keyboard.FrameKey;
            Vector2 stick = Vector2.Zero;
            Buttons buttons = 0;
            if (playerIndex == PlayerIndex.One)
            {
                switch (key)
                {
                    case Keys.Up: stick = new Vector2(0, 1); buttons = Buttons.DPadUp; break;
                    case Keys.Down: stick = new Vector2(0, -1); buttons = Buttons.DPadDown; break;
                    case Keys.Left: stick = new Vector2(-1, 0); buttons = Buttons.DPadLeft; break;
                    case Keys.Right: stick = new Vector2(1, 0); buttons = Buttons.DPadRight; break;
                    case Keys.Space: buttons = Buttons.A; break;
                    case Keys.Back: buttons = Buttons.B; break;
                    case Keys.X: buttons = Buttons.X; break;
                    case Keys.Enter: buttons = Buttons.Start; break;
                    case Keys.Escape: buttons = Buttons.Back; break;
                }
            }
            else if (playerIndex == PlayerIndex.Two)
            {
                switch (key)
                {
                    case Keys.W: stick = new Vector2(0, 1); break;
                    case Keys.S: stick = new Vector2(0, -1); break;
                    case Keys.A: stick = new Vector2(-1, 0); break;
                    case Keys.D: stick = new Vector2(1, 0); break;
                    case Keys.F: buttons = Buttons.A; break;
                    case Keys.G: buttons = Buttons.B; break;
                    case Keys.T: buttons = Buttons.Start; break;
                    case Keys.R: buttons = Buttons.Back; break;
                }
            }
            else
            {
                return new GamePadState();
            }
            return new GamePadState(stick, buttons);
        }

        /// <summary>
        /// Nothing vibrates, and the result is always true, even for pads Three and Four, which
        /// report IsConnected false; XNA returns false for a pad that is not connected.
        /// </summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return true;
        }
    }

    public struct GamePadState
    {
        readonly bool connected;
        readonly Vector2 leftStick;
        readonly Buttons buttons;

        // As in XNA, the LeftThumbstick buttons follow the stick.
        internal GamePadState(Vector2 leftStick, Buttons buttons)
        {
            connected = true;
            this.leftStick = leftStick;
            if (leftStick.Y > 0.5f)
            {
                buttons |= Input.Buttons.LeftThumbstickUp;
            }
            if (leftStick.Y < -0.5f)
            {
                buttons |= Input.Buttons.LeftThumbstickDown;
            }
            if (leftStick.X < -0.5f)
            {
                buttons |= Input.Buttons.LeftThumbstickLeft;
            }
            if (leftStick.X > 0.5f)
            {
                buttons |= Input.Buttons.LeftThumbstickRight;
            }
            this.buttons = buttons;
        }

        public bool IsConnected
        {
            get { return connected; }
        }

        public GamePadButtons Buttons
        {
            get { return new GamePadButtons(buttons); }
        }

        public GamePadThumbSticks ThumbSticks
        {
            get { return new GamePadThumbSticks(leftStick); }
        }

        public bool IsButtonDown(Buttons button)
        {
            return button != 0 && (buttons & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return !IsButtonDown(button);
        }
    }

    public struct GamePadButtons
    {
        readonly Buttons buttons;

        internal GamePadButtons(Buttons buttons)
        {
            this.buttons = buttons;
        }

        /// <summary>
        /// Only Start is exposed here; XNA's GamePadButtons also has A, B, X, Y, Back, the shoulder
        /// buttons and the stick presses.
        /// </summary>
        public ButtonState Start { get { return State(Input.Buttons.Start); } }

        ButtonState State(Buttons button)
        {
            return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    public struct GamePadThumbSticks
    {
        readonly Vector2 left;

        internal GamePadThumbSticks(Vector2 left)
        {
            this.left = left;
        }

        public Vector2 Left { get { return left; } }
    }
}
