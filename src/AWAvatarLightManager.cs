/*
 * Adjusts the avatar lighting manager for this game. The constructor sets fixed dim light and
 * ambient colors. When an avatar's Tag holds a Player, the scene comes from that player, and in
 * FPS mode so does the world position. All other avatars fall back to the base lookups.
 */
using Microsoft.Xna.Framework;
using DRARAVAN.Avatars;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Collision;
using DRARAVAN.Collections;

namespace DRARAVAN.AvatarWarfare
{
    public class AWAvatarLightManager : AvatarSceneLightingManager
    {
        BSPTree _collsion;

        public AWAvatarLightManager(BSPTree collsion)
        {
            LightColor = new Color(.2f, .2f, .2f);
            AmbientLightColor = new Color(.3f, .3f, .3f);
            _collsion = collsion;
        }

        protected override Scene GetScene(Avatar avatar)
        {
            // Only a Player tag selects the player's scene. Any other Tag, including null, makes
            // the `is` test fail and defers to the base class.
            if (avatar.Tag is Player)
            {
                Player player = avatar.Tag as Player;
                return player.Scene;
            }
            else
                return base.GetScene(avatar);
        }

        protected override Vector3 GetAvatarWorldPosition(Avatar avatar)
        {
            if (avatar.Tag is Player)
            {
                Player player = avatar.Tag as Player;
                // Outside FPS mode, or for avatars not tagged with a Player, the position comes
                // from the base class instead.
                if(player.FPSMode)
                    return player.WorldPosition;
            }

            return base.GetAvatarWorldPosition(avatar);
        }

        protected override void SetAvatarLighting(Avatar avatar, Vector3 ambientLightColor, Vector3 LightColor, Vector3 LightDirection)
        {
            base.SetAvatarLighting(avatar, ambientLightColor, LightColor, LightDirection);
        }
        
    }
}
