// Stand-in for the absent DRARAVAN engine's ModelEntity (with Bone and BoneCollection): an entity that draws a MonoGame Model with its effects.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.Animation;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// Draws a Model at the entity's world transform. Each mesh's effects get their parameters
    /// from SetEffectParams (matrices for IEffectMatrices, EntityColor as a tint of BasicEffect's
    /// material colour, the Technique by name), then DrawMesh draws the mesh's parts.
    /// </summary>
    public class ModelEntity : Entity
    {
        // The material colour and alpha each BasicEffect was loaded with (effects are shared by
        // every entity of a model, so the tint is applied from these on every draw).
        private static readonly Dictionary<BasicEffect, Vector4> _materials = new Dictionary<BasicEffect, Vector4>();

        private readonly Model _model;
        private readonly Matrix[] _boneTransforms;
        private readonly Matrix[] _worldBoneTransforms;
        private readonly BoneCollection _skeleton;
        private readonly Dictionary<Effect, EffectTechnique> _defaultTechniques = new Dictionary<Effect, EffectTechnique>();
        private readonly List<ModelMesh> _meshOrder = new List<ModelMesh>();
        private readonly List<float> _meshDepths = new List<float>();

        private RasterizerState _rasterizerState;

        public ModelEntity(Model model)
        {
            _model = model;
            BlendState = BlendState.Opaque;
            DepthStencilState = DepthStencilState.Default;

            int boneCount = model != null ? model.Bones.Count : 0;
            _boneTransforms = new Matrix[boneCount];
            _worldBoneTransforms = new Matrix[boneCount];
            if (model != null)
            {
                model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
            }
            _skeleton = new BoneCollection(this);
        }

        /// <summary>
        /// The model given to the constructor.
        /// </summary>
        public Model Model
        {
            get { return _model; }
        }

        public BlendState BlendState { get; set; }

        public DepthStencilState DepthStencilState { get; set; }

        /// <summary>
        /// The rasterizer state for this model (null = the scene's).
        /// </summary>
        public RasterizerState RasterizerState
        {
            get { return _rasterizerState; }
            set { _rasterizerState = value; }
        }

        /// <summary>
        /// Draw the meshes back to front (for see-through models).
        /// </summary>
        public bool AlphaSort { get; set; }

        /// <summary>
        /// The name of the technique to draw with (null = each effect's own).
        /// </summary>
        public string Technique { get; set; }

        #region Bones and clips

        /// <summary>
        /// The model's bones by name; each bone's Transform is its pose in model space.
        /// </summary>
        public BoneCollection Skeleton
        {
            get { return _skeleton; }
        }

        /// <summary>
        /// The pose of every bone in world space, indexed by Bone.Index.
        /// </summary>
        public Matrix[] WorldBoneTransforms
        {
            get
            {
                Matrix localToWorld = LocalToWorld;
                for (int i = 0; i < _boneTransforms.Length; i++)
                {
                    _worldBoneTransforms[i] = _boneTransforms[i] * localToWorld;
                }
                return _worldBoneTransforms;
            }
        }

        internal Matrix GetBoneTransform(int index)
        {
            return _boneTransforms[index];
        }

        /// <summary>
        /// Plays one of the model's animation clips (kept in Model.Tag by name). The clips carry
        /// no bone tracks, so the pose stays the bind pose; a name the model lacks throws.
        /// </summary>
        public void PlayClip(string clipName, bool loop, TimeSpan blendTime)
        {
            IDictionary<string, AnimationClip> clips = _model != null ? _model.Tag as IDictionary<string, AnimationClip> : null;
            if (clips == null || !clips.ContainsKey(clipName))
            {
                throw new KeyNotFoundException("The model has no animation clip named \"" + clipName + "\".");
            }
        }

        /// <summary>
        /// A sphere around every mesh of the model, in the entity's own space.
        /// </summary>
        public BoundingSphere GetLocalBoundingSphere()
        {
            BoundingSphere result = new BoundingSphere();
            bool first = true;
            if (_model != null)
            {
                foreach (ModelMesh mesh in _model.Meshes)
                {
                    BoundingSphere sphere = mesh.BoundingSphere.Transform(_boneTransforms[mesh.ParentBone.Index]);
                    result = first ? sphere : BoundingSphere.CreateMerged(result, sphere);
                    first = false;
                }
            }
            return result;
        }

        #endregion

        #region Lighting

        /// <summary>
        /// Turns on the standard three-light rig of the model's lit effects.
        /// </summary>
        public void EnableDefaultLighting()
        {
            foreach (Effect effect in ModelEffects())
            {
                IEffectLights lights = effect as IEffectLights;
                if (lights != null)
                {
                    lights.EnableDefaultLighting();
                }
            }
        }

        /// <summary>
        /// Asks the model's BasicEffects for per-pixel lighting.
        /// </summary>
        public void EnablePerPixelLighting()
        {
            foreach (Effect effect in ModelEffects())
            {
                BasicEffect basic = effect as BasicEffect;
                if (basic != null)
                {
                    basic.PreferPerPixelLighting = true;
                }
            }
        }

        /// <summary>
        /// Lights the model's lit effects with an ambient colour and one directional light.
        /// </summary>
        public void SetLighting(Vector3 ambient, Vector3 direction, Vector3 diffuse, Vector3 specular)
        {
            foreach (Effect effect in ModelEffects())
            {
                IEffectLights lights = effect as IEffectLights;
                if (lights == null)
                {
                    continue;
                }
                lights.LightingEnabled = true;
                lights.AmbientLightColor = ambient;
                lights.DirectionalLight0.Enabled = true;
                lights.DirectionalLight0.Direction = Vector3.Normalize(direction);
                lights.DirectionalLight0.DiffuseColor = diffuse;
                lights.DirectionalLight0.SpecularColor = specular;
                lights.DirectionalLight1.Enabled = false;
                lights.DirectionalLight2.Enabled = false;
            }
        }

        private IEnumerable<Effect> ModelEffects()
        {
            if (_model == null)
            {
                yield break;
            }
            foreach (ModelMesh mesh in _model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    yield return effect;
                }
            }
        }

        #endregion

        #region Drawing

        public override void Draw(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection)
        {
            DrawModel(device, gameTime, view, projection);
            base.Draw(device, gameTime, view, projection);
        }

        /// <summary>
        /// Draws the model itself (not the children).
        /// </summary>
        internal virtual void DrawModel(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection)
        {
            if (_model == null)
            {
                return;
            }

            device.BlendState = BlendState;
            device.DepthStencilState = DepthStencilState;
            device.RasterizerState = _rasterizerState ?? SceneRasterizerState ?? RasterizerState.CullCounterClockwise;

            Matrix localToWorld = LocalToWorld;
            OrderMeshes(localToWorld, view);

            for (int i = 0; i < _meshOrder.Count; i++)
            {
                ModelMesh mesh = _meshOrder[i];
                Matrix world = _boneTransforms[mesh.ParentBone.Index] * localToWorld;

                bool draw = true;
                foreach (Effect effect in mesh.Effects)
                {
                    if (!SetEffectParams(mesh, effect, gameTime, world, view, projection))
                    {
                        draw = false;
                    }
                }
                if (draw)
                {
                    DrawMesh(device, mesh);
                }
            }
            _meshOrder.Clear();
        }

        private void OrderMeshes(Matrix localToWorld, Matrix view)
        {
            _meshOrder.Clear();
            _meshDepths.Clear();
            foreach (ModelMesh mesh in _model.Meshes)
            {
                if (!AlphaSort)
                {
                    _meshOrder.Add(mesh);
                    continue;
                }

                // Farthest first: view space looks down -Z, so the smallest Z is the farthest.
                Vector3 center = Vector3.Transform(mesh.BoundingSphere.Center,
                    _boneTransforms[mesh.ParentBone.Index] * localToWorld * view);
                int at = _meshOrder.Count;
                while (at > 0 && _meshDepths[at - 1] > center.Z)
                {
                    at--;
                }
                _meshOrder.Insert(at, mesh);
                _meshDepths.Insert(at, center.Z);
            }
        }

        /// <summary>
        /// Sets an effect up for drawing one mesh; false leaves the mesh undrawn.
        /// </summary>
        protected virtual bool SetEffectParams(ModelMesh mesh, Effect effect, GameTime gameTime,
                                               Matrix world, Matrix view, Matrix projection)
        {
            IEffectMatrices matrices = effect as IEffectMatrices;
            if (matrices != null)
            {
                matrices.World = world;
                matrices.View = view;
                matrices.Projection = projection;
            }

            BasicEffect basic = effect as BasicEffect;
            if (basic != null)
            {
                Vector4 material;
                if (!_materials.TryGetValue(basic, out material))
                {
                    material = new Vector4(basic.DiffuseColor, basic.Alpha);
                    _materials.Add(basic, material);
                }
                Vector4 tint = EntityColor.ToVector4();
                basic.DiffuseColor = new Vector3(material.X, material.Y, material.Z) * new Vector3(tint.X, tint.Y, tint.Z);
                basic.Alpha = material.W * tint.W;
            }

            ApplyTechnique(effect);
            return true;
        }

        private void ApplyTechnique(Effect effect)
        {
            if (Technique != null)
            {
                EffectTechnique technique = effect.Techniques[Technique];
                if (technique != null && technique != effect.CurrentTechnique)
                {
                    if (!_defaultTechniques.ContainsKey(effect))
                    {
                        _defaultTechniques.Add(effect, effect.CurrentTechnique);
                    }
                    effect.CurrentTechnique = technique;
                }
            }
            else
            {
                EffectTechnique original;
                if (_defaultTechniques.TryGetValue(effect, out original))
                {
                    effect.CurrentTechnique = original;
                    _defaultTechniques.Remove(effect);
                }
            }
        }

        /// <summary>
        /// Draws the parts of a mesh whose effect takes matrices (IEffectMatrices); other parts
        /// are left out.
        /// </summary>
        protected virtual void DrawMesh(GraphicsDevice device, ModelMesh mesh)
        {
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                if (part.PrimitiveCount == 0 || !(part.Effect is IEffectMatrices))
                {
                    continue;
                }

                device.SetVertexBuffer(part.VertexBuffer);
                device.Indices = part.IndexBuffer;
                foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A bone of a ModelEntity's model.
    /// </summary>
    public class Bone
    {
        private readonly ModelEntity _owner;

        internal Bone(ModelEntity owner, int index)
        {
            _owner = owner;
            Index = index;
        }

        /// <summary>
        /// The bone's index in the model (and in ModelEntity.WorldBoneTransforms).
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// The bone's current pose in model space.
        /// </summary>
        public Matrix Transform
        {
            get { return _owner.GetBoneTransform(Index); }
        }
    }

    /// <summary>
    /// The bones of a ModelEntity by name.
    /// </summary>
    public class BoneCollection
    {
        private readonly Dictionary<string, Bone> _bones = new Dictionary<string, Bone>();

        internal BoneCollection(ModelEntity owner)
        {
            if (owner.Model == null)
            {
                return;
            }
            foreach (ModelBone bone in owner.Model.Bones)
            {
                if (bone.Name != null && !_bones.ContainsKey(bone.Name))
                {
                    _bones.Add(bone.Name, new Bone(owner, bone.Index));
                }
            }
        }

        public Bone this[string name]
        {
            get
            {
                Bone bone;
                if (!_bones.TryGetValue(name, out bone))
                {
                    throw new KeyNotFoundException("The model has no bone named \"" + name + "\".");
                }
                return bone;
            }
        }
    }
}
