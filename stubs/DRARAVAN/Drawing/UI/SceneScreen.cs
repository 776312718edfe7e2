// Stand-in for the absent DRARAVAN engine's SceneScreen (with SceneList and ViewList): a screen that updates its scenes and draws its views.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// A screen showing 3D scenes: each update it updates its scenes, and it draws its views in
    /// the order they were added (then raises AfterDraw, with the back buffer set).
    /// </summary>
    public class SceneScreen : Screen
    {
        private readonly SceneList _scenes = new SceneList();
        private readonly ViewList _views = new ViewList();

        public SceneScreen(bool acceptsInput, bool drawBehind)
            : base(acceptsInput, drawBehind)
        {
        }

        public SceneList Scenes
        {
            get { return _scenes; }
        }

        public ViewList Views
        {
            get { return _views; }
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            base.OnUpdate(game, gameTime);
            for (int i = 0; i < _scenes.Items.Count; i++)
            {
                _scenes.Items[i].Update(game, gameTime);
            }
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.OnDraw(device, spriteBatch, gameTime);
            for (int i = 0; i < _views.Items.Count; i++)
            {
                _views.Items[i].Draw(device, spriteBatch, gameTime);
            }
        }
    }

    /// <summary>
    /// The scenes of a SceneScreen.
    /// </summary>
    public class SceneList
    {
        internal readonly List<Scene> Items = new List<Scene>();

        public void Add(Scene scene)
        {
            Items.Add(scene);
        }
    }

    /// <summary>
    /// The views of a SceneScreen, in drawing order.
    /// </summary>
    public class ViewList
    {
        internal readonly List<View> Items = new List<View>();

        public void Add(View view)
        {
            Items.Add(view);
        }
    }
}
