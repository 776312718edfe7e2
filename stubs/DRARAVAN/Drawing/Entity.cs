// Stand-in for the absent DRARAVAN engine's Entity: a scene-graph node with transforms, update, draw and collision hooks.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// A node of the scene graph. Its transform is kept relative to its parent; children are
    /// updated after it and drawn in DrawPriority order.
    /// </summary>
    public class Entity
    {
        // What the camera being drawn asks of every entity (set by Camera.Draw for one draw).
        internal static FilterCallback<Entity> DrawFilter;
        internal static RasterizerState SceneRasterizerState;

        private Vector3 _localPosition = Vector3.Zero;
        private Quaternion _localRotation = Quaternion.Identity;
        private Vector3 _localScale = Vector3.One;
        private Matrix _localToParent = Matrix.Identity;
        private bool _matrixDirty;

        private readonly EntityCollection _children;
        private readonly List<Entity> _updateList = new List<Entity>();
        private readonly List<Entity> _drawList = new List<Entity>();

        public Entity()
        {
            _children = new EntityCollection(this);
            Visible = true;
            EntityColor = Color.White;
        }

        #region Tree

        /// <summary>
        /// The entity this one is attached to, or null when detached.
        /// </summary>
        public Entity Parent { get; internal set; }

        /// <summary>
        /// The attached child entities; adding one makes this entity its parent.
        /// </summary>
        public EntityCollection Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The scene at the root of this entity's tree, or null when the tree is not a scene.
        /// </summary>
        public Scene Scene
        {
            get
            {
                Entity e = this;
                while (e.Parent != null)
                {
                    e = e.Parent;
                }
                return e as Scene;
            }
        }

        public object Tag { get; set; }

        /// <summary>
        /// Detaches this entity from its parent (nothing happens when it has none).
        /// </summary>
        public void RemoveFromParent()
        {
            if (Parent != null)
            {
                Parent.Children.Remove(this);
            }
        }

        /// <summary>
        /// Called when the entity is attached to, or detached from (newParent null), a parent.
        /// </summary>
        protected virtual void OnParentChanged(Entity oldParent, Entity newParent)
        {
        }

        internal void RaiseParentChanged(Entity oldParent, Entity newParent)
        {
            OnParentChanged(oldParent, newParent);
        }

        #endregion

        #region Transforms

        public Vector3 LocalPosition
        {
            get { return _localPosition; }
            set
            {
                _localPosition = value;
                _matrixDirty = true;
            }
        }

        public Quaternion LocalRotation
        {
            get { return _localRotation; }
            set
            {
                _localRotation = value;
                _matrixDirty = true;
            }
        }

        public Vector3 LocalScale
        {
            get { return _localScale; }
            set
            {
                _localScale = value;
                _matrixDirty = true;
            }
        }

        /// <summary>
        /// Scale, then rotation, then translation relative to the parent. Setting it keeps the
        /// matrix as given and decomposes it back into LocalPosition, LocalRotation and LocalScale.
        /// </summary>
        public Matrix LocalToParent
        {
            get
            {
                if (_matrixDirty)
                {
                    _localToParent = Matrix.CreateScale(_localScale) *
                        Matrix.CreateFromQuaternion(Quaternion.Normalize(_localRotation)) *
                        Matrix.CreateTranslation(_localPosition);
                    _matrixDirty = false;
                }
                return _localToParent;
            }
            set
            {
                _localToParent = value;
                _matrixDirty = false;

                Vector3 scale, translation;
                Quaternion rotation;
                if (value.Decompose(out scale, out rotation, out translation))
                {
                    _localScale = scale;
                    _localRotation = rotation;
                }
                _localPosition = translation;
            }
        }

        public Matrix LocalToWorld
        {
            get
            {
                Matrix m = LocalToParent;
                for (Entity p = Parent; p != null; p = p.Parent)
                {
                    m = m * p.LocalToParent;
                }
                return m;
            }
        }

        public Matrix WorldToLocal
        {
            get { return Matrix.Invert(LocalToWorld); }
        }

        public Vector3 WorldPosition
        {
            get { return LocalToWorld.Translation; }
        }

        /// <summary>
        /// The orientation of this entity in the world (rotations of the parent chain).
        /// </summary>
        internal Quaternion WorldRotation
        {
            get
            {
                Quaternion q = _localRotation;
                for (Entity p = Parent; p != null; p = p.Parent)
                {
                    q = p._localRotation * q;
                }
                return Quaternion.Normalize(q);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Moves the entity by its physics (null for none) each update.
        /// </summary>
        public Physics Physics { get; set; }

        /// <summary>
        /// OnUpdate, then the physics move, then the children attached at the start of the update.
        /// </summary>
        public virtual void Update(DRARAVANGame game, GameTime gameTime)
        {
            OnUpdate(gameTime);

            if (Physics != null)
            {
                Physics.Move(gameTime.ElapsedGameTime);
            }

            _updateList.Clear();
            _children.CopyTo(_updateList);
            for (int i = 0; i < _updateList.Count; i++)
            {
                Entity child = _updateList[i];
                if (child.Parent == this)
                {
                    child.Update(game, gameTime);
                }
            }
            _updateList.Clear();
        }

        protected virtual void OnUpdate(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called on every entity of a scene once the frame's update and collisions are done.
        /// </summary>
        public virtual void OnAfterFrame()
        {
        }

        #endregion

        #region Draw

        public bool Visible { get; set; }

        /// <summary>
        /// Siblings draw in ascending order (equal priorities in the order they were added).
        /// </summary>
        public int DrawPriority { get; set; }

        /// <summary>
        /// Tint applied to what the entity draws.
        /// </summary>
        public Color EntityColor { get; set; }

        /// <summary>
        /// Draws the visible children (that pass the drawing camera's filter) by DrawPriority.
        /// </summary>
        public virtual void Draw(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection)
        {
            _drawList.Clear();
            for (int i = 0; i < _children.Count; i++)
            {
                Entity child = _children[i];
                if (!child.Visible || (DrawFilter != null && !DrawFilter(child)))
                {
                    continue;
                }

                // Stable insertion by priority.
                int at = _drawList.Count;
                while (at > 0 && _drawList[at - 1].DrawPriority > child.DrawPriority)
                {
                    at--;
                }
                _drawList.Insert(at, child);
            }

            for (int i = 0; i < _drawList.Count; i++)
            {
                _drawList[i].Draw(device, gameTime, view, projection);
            }
            _drawList.Clear();
        }

        #endregion

        #region Collision

        /// <summary>
        /// Set to have ResolveCollsions called in the scene's collision pass.
        /// </summary>
        public bool Collider { get; set; }

        /// <summary>
        /// Set to be in the list every collider is tested against.
        /// </summary>
        public bool Collidee { get; set; }

        /// <summary>
        /// Whether this entity may collide with e: not with itself nor with its own parent chain.
        /// </summary>
        public bool CollidesAgainist(Entity e)
        {
            if (e == null || e == this)
            {
                return false;
            }
            for (Entity p = Parent; p != null; p = p.Parent)
            {
                if (p == e)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tests this collider against every collidee it may hit and reports each hit to
        /// OnCollisionWith.
        /// </summary>
        public virtual void ResolveCollsions(List<Entity> collidees, GameTime gameTime)
        {
            for (int i = 0; i < collidees.Count; i++)
            {
                Entity e = collidees[i];
                if (!CollidesAgainist(e))
                {
                    continue;
                }

                Plane plane;
                if (ResolveCollsion(e, out plane, gameTime))
                {
                    OnCollisionWith(e, plane);
                }
            }
        }

        /// <summary>
        /// Tests one collidee; true with the contact plane on a hit. The base entity hits nothing.
        /// </summary>
        public virtual bool ResolveCollsion(Entity e, out Plane collsionPlane, GameTime gameTime)
        {
            collsionPlane = new Plane();
            return false;
        }

        public virtual void OnCollisionWith(Entity e, Plane collsionPlane)
        {
        }

        #endregion
    }

    /// <summary>
    /// The children of an entity. Adding sets the child's Parent; an entity has one parent at a
    /// time, so it must be removed from its old parent before it is added elsewhere.
    /// </summary>
    public class EntityCollection
    {
        private readonly Entity _owner;
        private readonly List<Entity> _items = new List<Entity>();

        internal EntityCollection(Entity owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public Entity this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(Entity entity)
        {
            if (entity.Parent != null)
            {
                throw new InvalidOperationException("The entity already has a parent; remove it from that parent first.");
            }
            _items.Add(entity);
            entity.Parent = _owner;
            entity.RaiseParentChanged(null, _owner);
        }

        public bool Contains(Entity entity)
        {
            return _items.Contains(entity);
        }

        public void Clear()
        {
            Entity[] removed = _items.ToArray();
            _items.Clear();
            foreach (Entity e in removed)
            {
                e.Parent = null;
                e.RaiseParentChanged(_owner, null);
            }
        }

        internal bool Remove(Entity entity)
        {
            if (!_items.Remove(entity))
            {
                return false;
            }
            entity.Parent = null;
            entity.RaiseParentChanged(_owner, null);
            return true;
        }

        internal void CopyTo(List<Entity> list)
        {
            list.AddRange(_items);
        }
    }
}
