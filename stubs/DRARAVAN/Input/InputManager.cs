// Stand-in for the absent DRARAVAN engine's InputManager: polls the four players' controllers and the keyboard once per frame.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DRARAVAN.Input
{
    /// <summary>
    /// Every player's GameController, polled once per frame by Update.
    /// </summary>
    public class InputManager
    {
        private readonly GameController[] _controllers = new GameController[4];
        private readonly KeyboardInput _keyboard = new KeyboardInput();

        public InputManager()
        {
            for (int i = 0; i < _controllers.Length; i++)
            {
                _controllers[i] = new GameController((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Each player's controller, indexed by (int)PlayerIndex.
        /// </summary>
        public GameController[] Controllers
        {
            get { return _controllers; }
        }

        /// <summary>
        /// The chat-pad stand-in, handed to Screen.OnPlayerInput.
        /// </summary>
        public KeyboardInput Keyboard
        {
            get { return _keyboard; }
        }

        /// <summary>
        /// Buttons newly pressed this frame on any controller.
        /// </summary>
        public ControllerButtons ButtonsPressed { get; private set; }

        /// <summary>
        /// Reads the keyboard, mouse and pads once for this frame.
        /// </summary>
        public void Update()
        {
            KeyboardState keys = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            MouseState mouse = Mouse.GetState();

            Buttons pressed = 0;
            foreach (GameController controller in _controllers)
            {
                controller.Update(keys, mouse);
                pressed |= controller.PressedButtons.Mask;
            }
            ButtonsPressed = new ControllerButtons(pressed);
        }
    }
}
