// Stand-in for the absent DRARAVAN engine's GameController: one player's pad (MonoGame's GamePad, or for player one a keyboard-and-mouse map when no pad is connected).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaButtons = Microsoft.Xna.Framework.Input.Buttons;

namespace DRARAVAN.Input
{
    /// <summary>
    /// One player's controller: this and last frame's GamePadState and the buttons newly pressed.
    /// Player one without a connected pad is played on the keyboard and mouse, turned into a pad
    /// state here, so every reader sees a pad:
    /// WASD left stick, mouse or IJKL right stick, arrow keys D-pad, Space A, Escape/Backspace B,
    /// R X, F Y, Enter Start, Tab Back, Q/E shoulders, right/left mouse button left/right
    /// trigger, Left Shift / V stick clicks.
    /// </summary>
    public class GameController
    {
        /// <summary>
        /// Mouse travel in pixels per frame that gives a full right-stick deflection.
        /// </summary>
        private const float MousePixelsPerFullStick = 12f;

        private static readonly XnaButtons[] ReportedButtons =
        {
            XnaButtons.A, XnaButtons.B, XnaButtons.X, XnaButtons.Back, XnaButtons.Start,
            XnaButtons.LeftShoulder, XnaButtons.RightShoulder,
            XnaButtons.DPadUp, XnaButtons.DPadDown, XnaButtons.DPadLeft, XnaButtons.DPadRight
        };

        private readonly PlayerIndex _playerIndex;
        private bool _mouseCentred;

        internal GameController(PlayerIndex playerIndex)
        {
            _playerIndex = playerIndex;
        }

        /// <summary>
        /// This frame's pad state.
        /// </summary>
        public GamePadState CurrentState { get; private set; }

        /// <summary>
        /// Last frame's pad state.
        /// </summary>
        public GamePadState LastState { get; private set; }

        /// <summary>
        /// Buttons down this frame that were up last frame.
        /// </summary>
        public ControllerButtons PressedButtons { get; private set; }

        /// <summary>
        /// D-pad directions down this frame that were up last frame.
        /// </summary>
        public ControllerDPad PressedDPad { get; private set; }

        internal void Update(KeyboardState keys, MouseState mouse)
        {
            LastState = CurrentState;

            GamePadState pad = GamePad.GetState(_playerIndex);
            if (!pad.IsConnected && _playerIndex == PlayerIndex.One)
            {
                pad = FromKeyboard(keys, mouse);
            }
            else
            {
                _mouseCentred = false;
            }
            CurrentState = pad;

            XnaButtons pressed = 0;
            foreach (XnaButtons button in ReportedButtons)
            {
                if (CurrentState.IsButtonDown(button) && !LastState.IsButtonDown(button))
                {
                    pressed |= button;
                }
            }
            PressedButtons = new ControllerButtons(pressed);
            PressedDPad = new ControllerDPad(pressed);
        }

        private GamePadState FromKeyboard(KeyboardState keys, MouseState mouse)
        {
            Vector2 left = Axis(keys, Keys.A, Keys.D, Keys.S, Keys.W);
            Vector2 right = Axis(keys, Keys.J, Keys.L, Keys.K, Keys.I) + MouseLook(mouse);
            right = Vector2.Clamp(right, -Vector2.One, Vector2.One);

            XnaButtons buttons = 0;
            buttons |= Map(keys, Keys.Space, XnaButtons.A);
            buttons |= Map(keys, Keys.Escape, XnaButtons.B);
            buttons |= Map(keys, Keys.Back, XnaButtons.B);
            buttons |= Map(keys, Keys.R, XnaButtons.X);
            buttons |= Map(keys, Keys.F, XnaButtons.Y);
            buttons |= Map(keys, Keys.Enter, XnaButtons.Start);
            buttons |= Map(keys, Keys.Tab, XnaButtons.Back);
            buttons |= Map(keys, Keys.Q, XnaButtons.LeftShoulder);
            buttons |= Map(keys, Keys.E, XnaButtons.RightShoulder);
            buttons |= Map(keys, Keys.LeftShift, XnaButtons.LeftStick);
            buttons |= Map(keys, Keys.V, XnaButtons.RightStick);
            buttons |= Map(keys, Keys.Up, XnaButtons.DPadUp);
            buttons |= Map(keys, Keys.Down, XnaButtons.DPadDown);
            buttons |= Map(keys, Keys.Left, XnaButtons.DPadLeft);
            buttons |= Map(keys, Keys.Right, XnaButtons.DPadRight);

            float leftTrigger = 0f;
            float rightTrigger = 0f;
            if (mouse.RightButton == ButtonState.Pressed)
            {
                leftTrigger = 1f;
                buttons |= XnaButtons.LeftTrigger;
            }
            if (mouse.LeftButton == ButtonState.Pressed)
            {
                rightTrigger = 1f;
                buttons |= XnaButtons.RightTrigger;
            }

            return new GamePadState(left, right, leftTrigger, rightTrigger, buttons);
        }

        /// <summary>
        /// Mouse travel since last frame as a right-stick deflection. While the game window is
        /// active the pointer is put back in the middle of the window every frame.
        /// </summary>
        private Vector2 MouseLook(MouseState mouse)
        {
            DRARAVANGame game = DRARAVANGame.Instance;
            if (game == null || !game.IsActive)
            {
                _mouseCentred = false;
                return Vector2.Zero;
            }

            Rectangle bounds = game.Window.ClientBounds;
            Point centre = new Point(bounds.Width / 2, bounds.Height / 2);
            Vector2 look = Vector2.Zero;
            if (_mouseCentred)
            {
                look = new Vector2(mouse.X - centre.X, centre.Y - mouse.Y) / MousePixelsPerFullStick;
            }
            Mouse.SetPosition(centre.X, centre.Y);
            _mouseCentred = true;
            return look;
        }

        private static Vector2 Axis(KeyboardState keys, Keys negativeX, Keys positiveX, Keys negativeY, Keys positiveY)
        {
            Vector2 axis = Vector2.Zero;
            if (keys.IsKeyDown(negativeX))
            {
                axis.X -= 1f;
            }
            if (keys.IsKeyDown(positiveX))
            {
                axis.X += 1f;
            }
            if (keys.IsKeyDown(negativeY))
            {
                axis.Y -= 1f;
            }
            if (keys.IsKeyDown(positiveY))
            {
                axis.Y += 1f;
            }
            return axis;
        }

        private static XnaButtons Map(KeyboardState keys, Keys key, XnaButtons button)
        {
            return keys.IsKeyDown(key) ? button : 0;
        }
    }
}
