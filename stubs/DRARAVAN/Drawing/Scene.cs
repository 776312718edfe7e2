// Stand-in for the absent DRARAVAN engine's Scene: the root entity of a scene graph, with its per-frame collision pass and light list.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.Lights;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// The root of a scene graph. Each update it resolves the collisions of its colliders against
    /// its collidees, updates its tree, then calls OnAfterFrame on every entity.
    /// </summary>
    /// <remarks>
    /// The collision pass runs before the tree's physics move: colliders such as the player turn
    /// their velocity (set by this frame's input) into one that stays clear of the collidees, and
    /// the move then applies it.
    /// </remarks>
    public class Scene : Entity
    {
        private readonly LightCollection _lights = new LightCollection();
        private readonly List<Entity> _colliders = new List<Entity>();
        private readonly List<Entity> _collidees = new List<Entity>();
        private readonly List<Entity> _all = new List<Entity>();

        public Scene()
        {
            RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// The lights in the visible part of the scene graph (gathered once a frame).
        /// </summary>
        public LightCollection Lights
        {
            get { return _lights; }
        }

        /// <summary>
        /// The rasterizer state entities are drawn with unless they have their own.
        /// </summary>
        public RasterizerState RasterizerState { get; set; }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            GatherLights();
            ResolveCollisions(gameTime);

            base.Update(game, gameTime);

            _all.Clear();
            Collect(this, _all, false);
            for (int i = 0; i < _all.Count; i++)
            {
                if (_all[i].Scene == this)
                {
                    _all[i].OnAfterFrame();
                }
            }
            _all.Clear();
        }

        private void ResolveCollisions(GameTime gameTime)
        {
            _all.Clear();
            Collect(this, _all, false);
            _colliders.Clear();
            _collidees.Clear();
            for (int i = 0; i < _all.Count; i++)
            {
                if (_all[i].Collider)
                {
                    _colliders.Add(_all[i]);
                }
                if (_all[i].Collidee)
                {
                    _collidees.Add(_all[i]);
                }
            }
            _all.Clear();

            for (int i = 0; i < _colliders.Count; i++)
            {
                // A collider taken out of the scene by an earlier one's response is skipped.
                if (_colliders[i].Scene == this)
                {
                    _colliders[i].ResolveCollsions(_collidees, gameTime);
                }
            }
        }

        private void GatherLights()
        {
            _lights.Items.Clear();
            _all.Clear();
            Collect(this, _all, true);
            for (int i = 0; i < _all.Count; i++)
            {
                Light light = _all[i] as Light;
                if (light != null)
                {
                    _lights.Items.Add(light);
                }
            }
            _all.Clear();
        }

        /// <summary>
        /// Adds every entity below e to the list, parents before children; visibleOnly leaves out
        /// the hidden ones and everything below them.
        /// </summary>
        private static void Collect(Entity e, List<Entity> list, bool visibleOnly)
        {
            for (int i = 0; i < e.Children.Count; i++)
            {
                Entity child = e.Children[i];
                if (child.Visible || !visibleOnly)
                {
                    list.Add(child);
                    Collect(child, list, visibleOnly);
                }
            }
        }
    }

    /// <summary>
    /// The lights of a scene.
    /// </summary>
    public class LightCollection
    {
        internal readonly List<Light> Items = new List<Light>();

        public int Count
        {
            get { return Items.Count; }
        }

        public Light this[int index]
        {
            get { return Items[index]; }
        }
    }
}
