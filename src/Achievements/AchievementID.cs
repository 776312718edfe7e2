/*
 * Numbers each achievement from 0 upward in declaration order, so every member can serve as an
 * index.
 */
namespace DRARAVAN.AvatarWarfare.Achievements
{
    public enum AchievementID
    {
        PlayTime1 = 0,
        PlayTime10,
        PlayTime100,
        TotalKills1,
        TotalKills10,
        TotalKills100,
        TotalKills1000,
        GrenadeKills1,
        SingleGrenadeKills3,
        MeleeInaRow5,
        MeleeKills1,
        MeleeKills10,
        MeleeKills100,
        Killstreak3,
        Killstreak5,
        Killstreak10,
        Headshots10,
        Headshots100,
        GamesWon10,
        GamesWon100,
        PlaceTop3,
        PlaceFirst1,
        PlaceFirst10,
        PlaceFirst100,
        ECMTakeDownShield,
        FlashOpponent1,
        FlashOpponent5,
        UseSpawnPoint,
        StunnedOpponentTags,
        TagWhileUsingOpticCamo,
        TagWhileUsingShield,
        TagWithReflectedShot,
        DeployShield,
        OpticCamoUsed,
        TeamKillstreakDeployed,

        /// <summary>
        /// This member follows the last achievement, so its value is 35, the number of achievements
        /// declared above it.
        /// </summary>
        AchievementCount
    }
}
