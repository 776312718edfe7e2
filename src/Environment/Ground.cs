/*
 * Draws the arena ground model with an effect that lights it with up to 16 scene lights and passes
 * water and camera values to the shader. The constructor wraps every mesh part's effect in a
 * LightEffect. OnUpdate gathers the frame's lights into the Ground arrays. SetEffectParams hands
 * those arrays to each LightEffect, sets the water constants and picks a technique, and
 * LightEffect.OnApply uploads it all. OnUpdate must run before drawing for the lights to match the
 * current frame.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Lights;

namespace DRARAVAN.AvatarWarfare.Environment
{
    public class Ground : ModelEntity
    {
        /// <summary>
        /// Slot count for every light array here; lights beyond the sixteenth accepted one are
        /// dropped.
        /// </summary>
        const int MaxLights = 16;

        World _world;

        Vector3[] LightPos = new Vector3[MaxLights];
        Vector3[] LightColor = new Vector3[MaxLights];
        float[] LightInnerRadius = new float[MaxLights];
        /// <summary>
        /// Holds 1 / (outer radius - inner radius) per light; for example, inner 0.1 and outer 2
        /// give about 0.526.
        /// </summary>
        float[] InvEdgeRadius = new float[MaxLights];
        int _activeLights;

        /// <summary>
        /// Wraps an existing effect and looks up the light parameters once, so each apply only
        /// copies the current arrays and count into them.
        /// </summary>
        private class LightEffect : DRARAVAN.Drawing.Effects.DRARAVANEffect
        {
            EffectParameter LightPosParam;
            EffectParameter LightColorParam;
            EffectParameter LightInnerRadiusParam;
            EffectParameter InvEdgeRadiusParam;
            EffectParameter ActiveLightsParam;
            public int ActiveLights;
            public Vector3[] LightPos = new Vector3[MaxLights];
            public Vector3[] LightColor = new Vector3[MaxLights];
            public float[] LightInnerRadius = new float[MaxLights];
            public float[] InvEdgeRadius = new float[MaxLights];

            public LightEffect(DRARAVAN.Drawing.Effects.DRARAVANEffect effect) : base(effect)
            {
                this.LightPosParam = this.Parameters["LightPos"];
                this.LightColorParam = this.Parameters["LightColor"];
                this.LightInnerRadiusParam = this.Parameters["LightInnerRadius"];
                this.InvEdgeRadiusParam = this.Parameters["InvEdgeRadius"];
                this.ActiveLightsParam = this.Parameters["LightCount"];

            }

            protected override void OnApply()
            {
                this.LightPosParam.SetValue(LightPos);
                this.LightColorParam.SetValue(LightColor);
                this.LightInnerRadiusParam.SetValue(LightInnerRadius);
                this.InvEdgeRadiusParam.SetValue(InvEdgeRadius);
                this.ActiveLightsParam.SetValue(ActiveLights);
                base.OnApply();
            }

        }

        public Ground(World world)
            : base(world.arenaVisual)
        {
            _world = world;

            foreach (ModelMesh mesh in world.arenaVisual.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Replaces the effect on the world's arena model itself, so every draw of that
                    // model uses the light-aware wrapper.
                    meshPart.Effect = new LightEffect(meshPart.Effect as DRARAVAN.Drawing.Effects.DRARAVANEffect);
                }
            }
        }

        protected override void OnUpdate (GameTime gameTime)
	    {
		    Scene scene = Scene;

            _activeLights = 0;
		    // Fills slots from 0 in scene order and stops once 16 are used; lights parented
		    // directly to the World are skipped and take no slot.
		    for (int i = 0; i < scene.Lights.Count && _activeLights < MaxLights; i++)
		    {
			    Light light = scene.Lights[i];
			    if (light.Parent is World)
				    continue;

                LightPos[_activeLights] = light.WorldPosition;
                LightColor[_activeLights] = light.LightColor.ToVector3();
                LightInnerRadius[_activeLights] = light.InnerRadius;
                InvEdgeRadius[_activeLights] = 1 / (light.OuterRadius - light.InnerRadius);
                _activeLights++;
		    }

		    // Slots past the active count keep their old position and radius values but get a
		    // black color.
		    for (int i = _activeLights; i < MaxLights; i++)
		    {
                LightColor[i] = Vector3.Zero;
		    }

		    base.OnUpdate (gameTime);
	    }

        public override void Draw(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection)
        {          
            base.Draw(device, gameTime, view, projection);
        }

        protected override bool SetEffectParams(ModelMesh mesh, Effect effect, GameTime gameTime,
                                                Matrix world, Matrix view, Matrix projection)
        {
            // The camera position is the translation of the inverted view matrix.
            Matrix inverseView = Matrix.Invert(view);
            Vector3 eyePos = inverseView.Translation;

            LightEffect lightEffect = effect as LightEffect;
            if (lightEffect != null)
            {
                // Arrays are assigned by reference, so every LightEffect reads the same arrays
                // that OnUpdate writes into.
                lightEffect.LightPos = this.LightPos;
                lightEffect.LightColor = this.LightColor;
                lightEffect.LightInnerRadius = this.LightInnerRadius;
                lightEffect.InvEdgeRadius = this.InvEdgeRadius;
                lightEffect.ActiveLights = this._activeLights;
            }

            effect.Parameters["WaterLevel"].SetValue(_world.WaterLevel);
            effect.Parameters["LightDirection"].SetValue(_world._waterPlane.VectorToSun);
            // Z starts as the eye's depth below the water level. At or below the water, e.g. level
            // 10 and eye at 4, this gives (6, 100000, 6); above it, e.g. eye at 15, it gives (0,
            // 1, 5).
            Vector3 eyeWaterCtt = new Vector3();
            eyeWaterCtt.Z = _world.WaterLevel - eyePos.Y;
            if (eyeWaterCtt.Z >= 0.0f)
            {
                eyeWaterCtt.X = eyeWaterCtt.Z;
                eyeWaterCtt.Y = 100000.0f;
            }
            else
            {
                eyeWaterCtt.X = 0.0f;
                eyeWaterCtt.Y = 1.0f;
                eyeWaterCtt.Z = -eyeWaterCtt.Z;
            }
            effect.Parameters["EyeWaterConstants"].SetValue(eyeWaterCtt);
            // Index 1 is used while the reflection pass draws and index 0 otherwise, so each
            // effect needs at least two techniques.
            if (AvatarWarfareGame.Instance.DrawingReflection)
            {
                this.Technique = effect.Techniques[1].Name;
            }
            else
            {
                this.Technique = effect.Techniques[0].Name;
            }
            return base.SetEffectParams(mesh, effect, gameTime, world, view, projection);
        }
    }
}
