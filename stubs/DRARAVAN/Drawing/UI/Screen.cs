// Stand-in for the absent DRARAVAN engine's Screen: one layer of a screen stack that updates, takes the selected player's input and draws, raising an event at each step.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Audio;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// A screen on a ScreenGroup's stack. A screen that takes input consumes the input of the
    /// frame; one that does not lets it through to the screen below. A screen that draws behind
    /// lets the screen below it be updated and drawn first (an overlay); otherwise it hides it.
    /// </summary>
    public class Screen
    {
        // Left-stick deflection a menu counts as a push up or down.
        private const float StickThreshold = 0.25f;

        private readonly bool _acceptsInput;
        private readonly bool _drawBehind;

        /// <param name="acceptsInput">true: gets the input and blocks the screens below.</param>
        /// <param name="drawBehind">true: the screens below stay updated and drawn under this one.</param>
        public Screen(bool acceptsInput, bool drawBehind)
        {
            _acceptsInput = acceptsInput;
            _drawBehind = drawBehind;
        }

        /// <summary>
        /// The player whose controller drives the screens; null before anyone pressed Start.
        /// </summary>
        public static PlayerIndex? SelectedPlayerIndex { get; set; }

        /// <summary>
        /// The gamer signed in on the selected player's controller, or null.
        /// </summary>
        public static SignedInGamer CurrentGamer
        {
            get
            {
                PlayerIndex? player = SelectedPlayerIndex;
                if (!player.HasValue)
                {
                    return null;
                }
                return Gamer.SignedInGamers[player.Value];
            }
        }

        /// <summary>
        /// Cue played when the screen acts on a button (menus: an item chosen, screens: going back).
        /// </summary>
        public string ClickSound { get; set; }

        internal bool DrawBehind
        {
            get { return _drawBehind; }
        }

        /// <summary>
        /// The group this screen is pushed on, or null.
        /// </summary>
        internal ScreenGroup Group { get; set; }

        public event EventHandler<UpdateEventArgs> Updating;
        public event EventHandler<InputEventArgs> ProcessingInput;
        public event EventHandler<DrawEventArgs> BeforeDraw;
        public event EventHandler<DrawEventArgs> AfterDraw;

        /// <summary>
        /// Raises Updating, then OnUpdate.
        /// </summary>
        public virtual void Update(DRARAVANGame game, GameTime gameTime)
        {
            EventHandler<UpdateEventArgs> updating = Updating;
            if (updating != null)
            {
                updating(this, new UpdateEventArgs(gameTime));
            }
            OnUpdate(game, gameTime);
        }

        protected virtual void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
        }

        /// <summary>
        /// For a screen that takes input: raises ProcessingInput, then OnPlayerInput with the
        /// selected player's controller (player one when none is selected); returns true, the
        /// input is used. Otherwise returns false so the screen below gets it.
        /// </summary>
        public virtual bool ProcessInput(InputManager inputManager, GameTime gameTime)
        {
            if (!_acceptsInput)
            {
                return false;
            }

            EventHandler<InputEventArgs> processingInput = ProcessingInput;
            if (processingInput != null)
            {
                processingInput(this, new InputEventArgs(inputManager));
            }

            PlayerIndex player = SelectedPlayerIndex ?? PlayerIndex.One;
            OnPlayerInput(inputManager, inputManager.Controllers[(int)player], inputManager.Keyboard, gameTime);
            return true;
        }

        protected virtual void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
        }

        /// <summary>
        /// Raises BeforeDraw, calls OnDraw, raises AfterDraw.
        /// </summary>
        public virtual void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            EventHandler<DrawEventArgs> beforeDraw = BeforeDraw;
            if (beforeDraw != null)
            {
                beforeDraw(this, new DrawEventArgs(device, gameTime));
            }

            OnDraw(device, spriteBatch, gameTime);

            EventHandler<DrawEventArgs> afterDraw = AfterDraw;
            if (afterDraw != null)
            {
                afterDraw(this, new DrawEventArgs(device, gameTime));
            }
        }

        protected virtual void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
        }

        /// <summary>
        /// Takes this screen off its group, wherever it is on the stack.
        /// </summary>
        public void PopMe()
        {
            ScreenGroup group = Group;
            if (group != null)
            {
                group.RemoveScreen(this);
            }
        }

        /// <summary>
        /// Called after the screen was taken off its group.
        /// </summary>
        public virtual void OnPoped()
        {
        }

        /// <summary>
        /// True when the left stick crossed the threshold this frame in the given vertical
        /// direction (1 up, -1 down), so holding it moves one step.
        /// </summary>
        internal static bool StickPushed(GameController controller, float direction)
        {
            float now = controller.CurrentState.ThumbSticks.Left.Y * direction;
            float last = controller.LastState.ThumbSticks.Left.Y * direction;
            return now > StickThreshold && last <= StickThreshold;
        }

        /// <summary>
        /// Plays the named cue; null or empty plays nothing.
        /// </summary>
        internal static void PlaySound(string cueName)
        {
            if (!string.IsNullOrEmpty(cueName))
            {
                SoundManager.Instance.PlayInstance(cueName);
            }
        }
    }
}
