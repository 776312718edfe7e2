// Stand-in for the absent DRARAVAN engine's screen event arguments (draw, input, update and menu selection events).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// Arguments of Screen.BeforeDraw and Screen.AfterDraw.
    /// </summary>
    public class DrawEventArgs : EventArgs
    {
        public DrawEventArgs(GraphicsDevice device, GameTime gameTime)
        {
            Device = device;
            GameTime = gameTime;
        }

        public GraphicsDevice Device { get; private set; }

        public GameTime GameTime { get; private set; }
    }

    /// <summary>
    /// Arguments of Screen.ProcessingInput.
    /// </summary>
    public class InputEventArgs : EventArgs
    {
        public InputEventArgs(InputManager inputManager)
        {
            InputManager = inputManager;
        }

        public InputManager InputManager { get; private set; }
    }

    /// <summary>
    /// Arguments of Screen.Updating.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        public UpdateEventArgs(GameTime gameTime)
        {
            GameTime = gameTime;
        }

        public GameTime GameTime { get; private set; }
    }

    /// <summary>
    /// Arguments of MenuScreen.MenuItemSelected: the item chosen.
    /// </summary>
    public class SelectedMenuItemArgs : EventArgs
    {
        public SelectedMenuItemArgs(MenuItemElement menuItem)
        {
            MenuItem = menuItem;
        }

        public MenuItemElement MenuItem { get; private set; }
    }
}
