// Stand-in for the absent DRARAVAN engine's FPSControllerMapping: the selected player's sticks as movement and aiming, and button bindings for subclasses.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.Input
{
    /// <summary>
    /// First-person controls read from the selected player's controller (player one when none is
    /// selected): the left stick moves, the right stick aims, and subclasses bind their actions
    /// to pad buttons with Bind.
    /// </summary>
    public class FPSControllerMapping
    {
        /// <summary>
        /// Left stick: X strafes right, Y walks forward, each -1..1.
        /// </summary>
        public Vector2 Movement
        {
            get
            {
                GameController controller = Controller;
                return controller == null ? Vector2.Zero : controller.CurrentState.ThumbSticks.Left;
            }
        }

        /// <summary>
        /// Right stick: X turns right, Y looks up, each -1..1.
        /// </summary>
        public virtual Vector2 Aiming
        {
            get
            {
                GameController controller = Controller;
                return controller == null ? Vector2.Zero : controller.CurrentState.ThumbSticks.Right;
            }
        }

        /// <summary>
        /// A binding that reads the given pad button (Buttons.RightTrigger, Buttons.X, ...).
        /// </summary>
        protected ControllerButtonBinding Bind(Buttons button)
        {
            return new ControllerButtonBinding(this, button);
        }

        internal GameController Controller
        {
            get
            {
                DRARAVANGame game = DRARAVANGame.Instance;
                if (game == null)
                {
                    return null;
                }
                PlayerIndex player = Screen.SelectedPlayerIndex ?? PlayerIndex.One;
                return game.InputManager.Controllers[(int)player];
            }
        }
    }
}
