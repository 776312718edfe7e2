// Stand-in for the absent DRARAVAN engine's ControllerButtonBinding: one pad button of a controller mapping, read as held, pressed or released.
using Microsoft.Xna.Framework.Input;

namespace DRARAVAN.Input
{
    /// <summary>
    /// A pad button (trigger, stick click and D-pad included) bound to an action of a
    /// FPSControllerMapping; read from the mapping's controller this frame.
    /// </summary>
    public class ControllerButtonBinding
    {
        private readonly FPSControllerMapping _mapping;
        private readonly Buttons _button;

        internal ControllerButtonBinding(FPSControllerMapping mapping, Buttons button)
        {
            _mapping = mapping;
            _button = button;
        }

        /// <summary>
        /// Down this frame.
        /// </summary>
        public bool Held
        {
            get
            {
                GameController controller = _mapping.Controller;
                return controller != null && controller.CurrentState.IsButtonDown(_button);
            }
        }

        /// <summary>
        /// Down this frame and up last frame.
        /// </summary>
        public bool Pressed
        {
            get
            {
                GameController controller = _mapping.Controller;
                return controller != null && controller.CurrentState.IsButtonDown(_button)
                    && !controller.LastState.IsButtonDown(_button);
            }
        }

        /// <summary>
        /// Up this frame and down last frame.
        /// </summary>
        public bool Released
        {
            get
            {
                GameController controller = _mapping.Controller;
                return controller != null && !controller.CurrentState.IsButtonDown(_button)
                    && controller.LastState.IsButtonDown(_button);
            }
        }
    }
}
