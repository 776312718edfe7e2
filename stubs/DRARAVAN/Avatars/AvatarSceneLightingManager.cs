// Stand-in for the absent DRARAVAN engine's AvatarSceneLightingManager: lights an avatar from the lights of its scene.
using DRARAVAN.Drawing;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Avatars
{
    /// <summary>
    /// Gives an avatar its lighting each update, through hooks a subclass can change: the scene
    /// and position it is lit from, and what is done with the lighting. The avatar renderer
    /// stand-in draws nothing, so the scene's lights are not mixed in: the avatar gets the ambient
    /// and light colours as set, with the light straight down, and nothing keeps them.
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
        /// Gets or sets the directional light the avatar gets.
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
        /// Gives the avatar its lighting: the renderer stand-in draws nothing, so nothing is kept.
        /// </summary>
        protected virtual void SetAvatarLighting(Avatar avatar, Vector3 ambientLightColor, Vector3 lightColor, Vector3 lightDirection)
        {
        }

        /// <summary>
        /// Asks for the avatar's scene and position and sets its lighting (called by the avatar
        /// each update).
        /// </summary>
        internal void UpdateLighting(Avatar avatar)
        {
            GetScene(avatar);
            GetAvatarWorldPosition(avatar);
            SetAvatarLighting(avatar, AmbientLightColor.ToVector3(), LightColor.ToVector3(), Vector3.Down);
        }
    }
}
