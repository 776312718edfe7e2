// Stand-in for the absent DRARAVAN engine's ControllerButtons: a set of pad buttons (newly pressed) read as bools.
using Microsoft.Xna.Framework.Input;

namespace DRARAVAN.Input
{
    /// <summary>
    /// The A, B, X, shoulder, Start and Back buttons of one frame, as bools.
    /// </summary>
    public struct ControllerButtons
    {
        private readonly Buttons _buttons;

        internal ControllerButtons(Buttons buttons)
        {
            _buttons = buttons;
        }

        internal Buttons Mask
        {
            get { return _buttons; }
        }

        public bool A
        {
            get { return (_buttons & Buttons.A) != 0; }
        }

        public bool B
        {
            get { return (_buttons & Buttons.B) != 0; }
        }

        public bool X
        {
            get { return (_buttons & Buttons.X) != 0; }
        }

        public bool Back
        {
            get { return (_buttons & Buttons.Back) != 0; }
        }

        public bool Start
        {
            get { return (_buttons & Buttons.Start) != 0; }
        }

        public bool LeftShoulder
        {
            get { return (_buttons & Buttons.LeftShoulder) != 0; }
        }

        public bool RightShoulder
        {
            get { return (_buttons & Buttons.RightShoulder) != 0; }
        }
    }

    /// <summary>
    /// The D-pad directions of one frame, as bools.
    /// </summary>
    public struct ControllerDPad
    {
        private readonly Buttons _buttons;

        internal ControllerDPad(Buttons buttons)
        {
            _buttons = buttons;
        }

        public bool Up
        {
            get { return (_buttons & Buttons.DPadUp) != 0; }
        }

        public bool Down
        {
            get { return (_buttons & Buttons.DPadDown) != 0; }
        }

        public bool Left
        {
            get { return (_buttons & Buttons.DPadLeft) != 0; }
        }

        public bool Right
        {
            get { return (_buttons & Buttons.DPadRight) != 0; }
        }
    }
}
