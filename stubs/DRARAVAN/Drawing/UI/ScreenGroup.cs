// Stand-in for the absent DRARAVAN engine's ScreenGroup: a stack of screens that is itself a screen (the game's screen manager is one).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// A stack of screens. Each frame the top screen and, below it, every screen uncovered by
    /// draw-behind screens above it are updated and drawn (bottom first); input goes down from
    /// the top to the first screen that takes it. Screens may be pushed and popped from any
    /// thread (the loader and the wait screen's work run off the game thread).
    /// </summary>
    public class ScreenGroup : Screen
    {
        private readonly List<Screen> _screens = new List<Screen>();

        /// <param name="drawBehind">true: the screens below this group stay updated and drawn under it.</param>
        public ScreenGroup(bool drawBehind)
            : base(true, drawBehind)
        {
        }

        /// <summary>
        /// The top screen, or null when the stack is empty.
        /// </summary>
        public Screen CurrentScreen
        {
            get
            {
                lock (_screens)
                {
                    return _screens.Count == 0 ? null : _screens[_screens.Count - 1];
                }
            }
        }

        public void PushScreen(Screen screen)
        {
            lock (_screens)
            {
                screen.Group = this;
                _screens.Add(screen);
            }
        }

        /// <summary>
        /// Takes the top screen off and returns it (null when the stack is empty).
        /// </summary>
        public Screen PopScreen()
        {
            Screen top;
            lock (_screens)
            {
                if (_screens.Count == 0)
                {
                    return null;
                }
                top = _screens[_screens.Count - 1];
                _screens.RemoveAt(_screens.Count - 1);
                top.Group = null;
            }
            top.OnPoped();
            return top;
        }

        public bool Contains(Screen screen)
        {
            lock (_screens)
            {
                return _screens.Contains(screen);
            }
        }

        /// <summary>
        /// Plays the dialog's open sound and pushes it.
        /// </summary>
        /// <param name="callback">not called: the game passes null, as its dialogs only inform.</param>
        public void ShowDialogScreen(DialogScreen dialog, SuccessCallback callback)
        {
            PlaySound(dialog.OpenSound);
            PushScreen(dialog);
        }

        internal void RemoveScreen(Screen screen)
        {
            lock (_screens)
            {
                if (!_screens.Remove(screen))
                {
                    return;
                }
                screen.Group = null;
            }
            screen.OnPoped();
        }

        /// <summary>
        /// Raises Updating and OnUpdate, then updates the shown screens bottom first. The root
        /// group (the one on no other group) first finishes the wait screens whose work is done.
        /// </summary>
        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            if (Group == null)
            {
                WaitScreen.FinishCompleted();
            }

            base.Update(game, gameTime);

            foreach (Screen screen in ShownScreens())
            {
                // A screen taken off by one updated earlier this frame is skipped.
                if (screen.Group == this)
                {
                    screen.Update(game, gameTime);
                }
            }
        }

        /// <summary>
        /// Offers the input to the screens from the top down; true once one has used it.
        /// </summary>
        public override bool ProcessInput(InputManager inputManager, GameTime gameTime)
        {
            Screen[] screens;
            lock (_screens)
            {
                screens = _screens.ToArray();
            }

            for (int i = screens.Length - 1; i >= 0; i--)
            {
                if (screens[i].Group == this && screens[i].ProcessInput(inputManager, gameTime))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws the shown screens bottom first.
        /// </summary>
        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            foreach (Screen screen in ShownScreens())
            {
                screen.Draw(device, spriteBatch, gameTime);
            }
        }

        /// <summary>
        /// The top screen and the ones below it it draws over, bottom first.
        /// </summary>
        private Screen[] ShownScreens()
        {
            lock (_screens)
            {
                int first = _screens.Count - 1;
                while (first > 0 && _screens[first].DrawBehind)
                {
                    first--;
                }
                if (first < 0)
                {
                    return new Screen[0];
                }
                return _screens.GetRange(first, _screens.Count - first).ToArray();
            }
        }
    }
}
