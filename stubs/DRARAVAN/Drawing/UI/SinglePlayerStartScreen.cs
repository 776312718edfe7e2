// Stand-in for the absent DRARAVAN engine's SinglePlayerStartScreen: the "Press Start" screen that picks the player whose controller pressed Start.
using System;
using Microsoft.Xna.Framework;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// Waits for Start on any controller: that controller's player becomes
    /// Screen.SelectedPlayerIndex, ClickSound plays and OnStartPressed is raised. B on any
    /// controller goes back (pops the screen).
    /// </summary>
    public class SinglePlayerStartScreen : Screen
    {
        /// <param name="drawBehind">true: the screens below stay drawn under this one.</param>
        public SinglePlayerStartScreen(bool drawBehind)
            : base(true, drawBehind)
        {
        }

        public event EventHandler OnStartPressed;

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            GameController[] controllers = inputManager.Controllers;
            for (int i = 0; i < controllers.Length; i++)
            {
                if (controllers[i].PressedButtons.Start)
                {
                    SelectedPlayerIndex = (PlayerIndex)i;
                    PlaySound(ClickSound);
                    EventHandler startPressed = OnStartPressed;
                    if (startPressed != null)
                    {
                        startPressed(this, EventArgs.Empty);
                    }
                    return;
                }
            }

            if (inputManager.ButtonsPressed.B)
            {
                PlaySound(ClickSound);
                PopMe();
            }
        }
    }
}
