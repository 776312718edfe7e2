using DRARAVAN.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// The game's controls on the pad (and so on the keyboard that stands in for it): the left
    /// stick moves, the right stick looks and A jumps, as the engine's first-person mapping and rig
    /// read them, and each action below is one pad button.
    /// </summary>
    public class AWControllerMapping : FPSControllerMapping
    {
        /// <summary>
        /// Fire the gun (right trigger).
        /// </summary>
        public readonly ControllerButtonBinding Shoot;

        /// <summary>
        /// Aim down the sights while held (left trigger).
        /// </summary>
        public readonly ControllerButtonBinding Shoulder;

        /// <summary>
        /// Reload the gun (X).
        /// </summary>
        public readonly ControllerButtonBinding Reload;

        /// <summary>
        /// Switch between sidearm and primary (Y).
        /// </summary>
        public readonly ControllerButtonBinding SwitchGun;

        /// <summary>
        /// Sprint (left stick click).
        /// </summary>
        public readonly ControllerButtonBinding Sprint;

        /// <summary>
        /// Melee attack (right stick click).
        /// </summary>
        public readonly ControllerButtonBinding Melee;

        /// <summary>
        /// Cook while held and throw on release the lethal grenade (right shoulder).
        /// </summary>
        public readonly ControllerButtonBinding LethalGrenade;

        /// <summary>
        /// Cook while held and throw on release the tactical grenade (left shoulder).
        /// </summary>
        public readonly ControllerButtonBinding TacticalGrenade;

        /// <summary>
        /// Use the available killstreak (D-pad up).
        /// </summary>
        public readonly ControllerButtonBinding KillStreak;

        /// <summary>
        /// Open the in-game menu (Start).
        /// </summary>
        public readonly ControllerButtonBinding Pause;

        /// <summary>
        /// Show the scoreboard (Back).
        /// </summary>
        public readonly ControllerButtonBinding Scoreboard;

        public AWControllerMapping()
        {
            Shoot = Bind(Buttons.RightTrigger);
            Shoulder = Bind(Buttons.LeftTrigger);
            Reload = Bind(Buttons.X);
            SwitchGun = Bind(Buttons.Y);
            Sprint = Bind(Buttons.LeftStick);
            Melee = Bind(Buttons.RightStick);
            LethalGrenade = Bind(Buttons.RightShoulder);
            TacticalGrenade = Bind(Buttons.LeftShoulder);
            KillStreak = Bind(Buttons.DPadUp);
            Pause = Bind(Buttons.Start);
            Scoreboard = Bind(Buttons.Back);
        }

        /// <summary>
        /// The right stick scaled by the player's controller sensitivity, its vertical axis
        /// flipped when the player inverts the Y axis.
        /// </summary>
        public override Vector2 Aiming
        {
            get
            {
                Vector2 aiming = base.Aiming;
                AWPlayerStats stats = AvatarWarfareGame.Instance.PlayerStats;
                if (stats.InvertYAxis)
                {
                    aiming.Y = -aiming.Y;
                }
                return aiming * stats.controllerSensitivity;
            }
        }
    }
}
