// Stand-in for the absent DRARAVAN engine's lights (FallOffType, Light, PointLight, QuickFlash): light data carried by entities, listed in Scene.Lights.
using System;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Lights
{
    /// <summary>
    /// How a point light fades between its inner and outer radius.
    /// </summary>
    public enum FallOffType
    {
        Curved = 0,
        Linear = 1,
        Exponential = 2,
        Silly = 3
    }

    /// <summary>
    /// A light placed in the scene graph. Lights are data: the scene lists them (Scene.Lights) and
    /// the effects that light things read them.
    /// </summary>
    public class Light : Entity
    {
        public Light()
        {
            LightColor = Color.White;
        }

        public Color LightColor { get; set; }

        /// <summary>
        /// Full brightness up to this distance.
        /// </summary>
        public float InnerRadius { get; set; }

        /// <summary>
        /// No light beyond this distance.
        /// </summary>
        public float OuterRadius { get; set; }
    }

    /// <summary>
    /// A light shining in every direction from its position.
    /// </summary>
    public class PointLight : Light
    {
        public PointLight()
        {
            FallOff = FallOffType.Linear;
            InnerRadius = 1f;
            OuterRadius = 5f;
        }

        public FallOffType FallOff { get; set; }
    }

    /// <summary>
    /// A point light that fades from its colour to black over its duration, then removes itself.
    /// </summary>
    public class QuickFlash : PointLight
    {
        private readonly Color _color;
        private readonly TimeSpan _duration;
        private TimeSpan _elapsed;

        public QuickFlash(Color color, TimeSpan duration)
        {
            _color = color;
            _duration = duration;
            LightColor = color;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            _elapsed += gameTime.ElapsedGameTime;
            if (_elapsed >= _duration)
            {
                LightColor = Color.Black;
                RemoveFromParent();
            }
            else
            {
                float left = 1f - (float)(_elapsed.TotalSeconds / _duration.TotalSeconds);
                LightColor = Color.Lerp(Color.Black, _color, left);
            }
            base.OnUpdate(gameTime);
        }
    }
}
