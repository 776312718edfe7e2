/*
 * Builds the killstreak loadout screen: a scrolling list of every killstreak, each row showing its
 * required tag count and name, and whether it is highlighted, equipped and unlocked. Input moves
 * the cursor, leaves the screen, or toggles the highlighted streak in or out of
 * PlayerStats.KillstreaksList. A locked streak shows a notice naming its unlock rank instead.
 * KillsRequired, UnlockRanks and Names are parallel arrays indexed by the KillStreaks value, so a
 * new streak needs an entry in all three.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// Lets the player toggle unlocked killstreaks in and out of PlayerStats.KillstreaksList.
    /// </summary>
    class KillStreaksMenu : Screen
    {
        /// <summary>
        /// Tags in a row needed for each killstreak, indexed by KillStreaks; the stronger the
        /// streak, the more tags. The HUD's killstreak manager reads the same counts.
        /// </summary>
        public static readonly int[] KillsRequired = { 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 9, 10 };

        /// <summary>
        /// Rank at which each killstreak unlocks, indexed by KillStreaks.
        /// </summary>
        private static readonly RankLevels[] UnlockRanks =
        {
            RankLevels.Private, RankLevels.Corporal, RankLevels.Sergeant, RankLevels.SergeantFirstClass,
            RankLevels.FirstSergeant, RankLevels.CommandSergeantMajor, RankLevels.FirstLieutenant, RankLevels.Captain2,
            RankLevels.Major2, RankLevels.Colonel, RankLevels.BrigadierGeneral2, RankLevels.LieutenantGeneral, RankLevels.General2
        };

        /// <summary>
        /// Display names, also indexed by KillStreaks; Draw and KillStreakName read it directly, so
        /// it needs an entry for every value below KillStreaks.Count.
        /// </summary>
        static readonly string[] Names =
        {
            "Ammo", "UAV", "Run Faster", "Teleport", "Armor", "Team Ammo", "Optic Camo",
            "Counter UAV", "Shield", "Team Armor", "Reflect Shots", "Advanced UAV", "RPG"
        };

        AvatarWarfareGame _game;
        /// <summary>
        /// Cursor row; EquipScreen.Scroll moves it with KillStreaks.Count as the row count, and it
        /// is cast straight to KillStreaks when toggling.
        /// </summary>
        int selectedIndex = 0;

        public KillStreaksMenu(AvatarWarfareGame game)
            : base(true, true)
        {
            _game = game;
        }

        public static string KillStreakName(KillStreaks killStreak)
        {
            return Names[(int)killStreak];
        }

        /// <summary>
        /// Whether the killstreak can be chosen: by rank, or by the all-killstreaks or unlock-all
        /// codes.
        /// </summary>
        public bool KillStreakUnlocked(KillStreaks killStreak)
        {
            if (_game.FrontEnd.PromoCodes[(int)PromoCodeIds.UnlockAll].Redeemed || _game.FrontEnd.PromoCodes[(int)PromoCodeIds.AllKillstreaks].Redeemed)
                return true;

            // The comparison depends on RankLevels being declared from lowest to highest, so any
            // rank at or above the unlock rank qualifies.
            return RankManager.LocalPlayerRank >= UnlockRanks[(int)killStreak];
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            EquipScreen.Scroll(controller, ref selectedIndex, (int)KillStreaks.Count);

            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            if (controller.PressedButtons.A || controller.PressedButtons.Start)
            {
                ToggleKillStreak((KillStreaks)selectedIndex);
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        private void ToggleKillStreak(KillStreaks killStreak)
        {
            if (KillStreakUnlocked(killStreak))
            {
                // List.Remove returns false when the streak was absent, so this one call removes
                // an equipped streak or else adds a missing one, and never adds a duplicate.
                if (!_game.PlayerStats.KillstreaksList.Remove(killStreak))
                    _game.PlayerStats.KillstreaksList.Add(killStreak);
                SoundManager.Instance.PlayInstance("Click");
            }
            else
            {
                // The rank number is shown one-based: a rank whose enum value is 4 appears as 5,
                // followed by its display name.
                EquipScreen.ShowLocked(_game, "The " + KillStreakName(killStreak) + " Tagstreak Is Locked.\nUnlock At: " +
                    ((int)UnlockRanks[(int)killStreak] + 1) + " - " + RankManager.RankString(UnlockRanks[(int)killStreak]));
            }
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            const string title = "Select Tagstreaks";
            // Centres the title in the title-safe area: with a centre of 640 and a title 300 wide,
            // x is 640 - 150 = 490; y is fixed at 130.
            Vector2 position = new Vector2(titleSafeArea.Center.X - _game._largeSpaceFont.MeasureString(title).X / 2, 130);

            spriteBatch.Begin();
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, title, position, AWColors.MenuLightTurquoise, Color.Black, 1);

            position = new Vector2(500, 165);
            for (int i = 0; i < (int)KillStreaks.Count; i++)
            {
                KillStreaks killStreak = (KillStreaks)i;
                // DrawRow takes position by ref so each row can move it on for the next one; the
                // label joins the tag count and name with two spaces, so the first row reads "3
                // Ammo".
                EquipScreen.DrawRow(spriteBatch, _game, KillsRequired[i] + "  " + Names[i], ref position, selectedIndex == i,
                    _game.PlayerStats.KillstreaksList.Contains(killStreak), KillStreakUnlocked(killStreak));
            }
            spriteBatch.End();

            base.Draw(device, spriteBatch, gameTime);
        }
    }
}
