// Stand-in for the absent DRARAVAN engine's AvatarSceneLightingManager: lights an avatar from the lights of its scene.
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Lights;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Avatars
{
    /// <summary>
    /// Works out an avatar's lighting each update from the lights of its scene: the ambient colour
    /// as set; the light colour as set, plus each directional light's colour and each point light's
    /// colour faded by its distance (full within InnerRadius, none beyond OuterRadius); the light
    /// direction as the brightness-weighted mean of theirs (straight down when none reaches it).
    /// </summary>
    public class AvatarSceneLightingManager
    {
        public AvatarSceneLightingManager()
        {
            AmbientLightColor = new Color(0.4f, 0.4f, 0.4f);
            LightColor = new Color(0.6f, 0.6f, 0.6f);
        }

        /// <summary>
        /// Gets or sets the light that reaches every side of the avatar.
        /// </summary>
        public Color AmbientLightColor { get; set; }

        /// <summary>
        /// Gets or sets the directional light the avatar gets before the scene's lights are added.
        /// </summary>
        public Color LightColor { get; set; }

        /// <summary>
        /// The scene whose lights reach the avatar (by default the one it is in).
        /// </summary>
        protected virtual Scene GetScene(Avatar avatar)
        {
            return avatar.Scene;
        }

        /// <summary>
        /// Where the avatar is lit from (by default its world position).
        /// </summary>
        protected virtual Vector3 GetAvatarWorldPosition(Avatar avatar)
        {
            return avatar.WorldPosition;
        }

        /// <summary>
        /// Gives the avatar the lighting worked out for it.
        /// </summary>
        protected virtual void SetAvatarLighting(Avatar avatar, Vector3 ambientLightColor, Vector3 lightColor, Vector3 lightDirection)
        {
            avatar.SetLighting(ambientLightColor, lightColor, lightDirection);
        }

        /// <summary>
        /// Works out and sets the avatar's lighting (called by the avatar each update).
        /// </summary>
        internal void UpdateLighting(Avatar avatar)
        {
            Vector3 lightColor = LightColor.ToVector3();
            Vector3 weightedDirection = Vector3.Zero;

            Scene scene = GetScene(avatar);
            if (scene != null)
            {
                Vector3 position = GetAvatarWorldPosition(avatar);
                for (int i = 0; i < scene.Lights.Count; i++)
                {
                    Light light = scene.Lights[i];
                    Vector3 color = light.LightColor.ToVector3();
                    if (light is DirectionalLight)
                    {
                        lightColor += color;
                        weightedDirection += Vector3.Normalize(light.LocalToWorld.Forward) * color.Length();
                        continue;
                    }

                    Vector3 offset = position - light.WorldPosition;
                    float distance = offset.Length();
                    float weight;
                    if (distance <= light.InnerRadius)
                    {
                        weight = 1;
                    }
                    else if (distance >= light.OuterRadius)
                    {
                        weight = 0;
                    }
                    else
                    {
                        weight = (light.OuterRadius - distance) / (light.OuterRadius - light.InnerRadius);
                    }
                    if (weight > 0)
                    {
                        lightColor += color * weight;
                        if (distance > 0)
                        {
                            weightedDirection += offset / distance * (color.Length() * weight);
                        }
                    }
                }
            }

            Vector3 direction = weightedDirection.LengthSquared() > 0 ? Vector3.Normalize(weightedDirection) : Vector3.Down;
            SetAvatarLighting(avatar, AmbientLightColor.ToVector3(), lightColor, direction);
        }
    }
}
