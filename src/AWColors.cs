/*
 * Shared read-only RGB colors for the menus, the killstreak bar and the HUD, created once as
 * static fields so every caller reads the same values; MenuBlue and MenuLightTurquoise hold the
 * same components (202, 66, 12).
 */
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare
{
    static class AWColors
    {
        public static readonly Color MenuLightTurquoise = new Color(202, 66, 12);
        public static readonly Color MenuDarkTurquoise = new Color(112, 40, 12);
        public static readonly Color MenuBurntOrange = new Color(42, 205, 10);
        public static readonly Color MenuDarkBurntOrange = new Color(22, 105, 6);


        public static readonly Color KillstreakBarDarkGray = new Color(56, 56, 56); 
        public static readonly Color MenuLocalPlayerName = Color.White;
        public static readonly Color HUDBlueGray = new Color(128, 149, 164);
        public static readonly Color HUDDarkTeal = new Color(44, 90, 77);

        public static readonly Color MenuBlue = new Color(202, 66, 12);
    }
}
