/*
 * Holds one player's settings, loadout, per-weapon shot, hit, kill and death counters and a set of
 * achievement counters, and moves them to and from a binary stream. SaveData and LoadData go
 * through the fields in the same order with the same widths, and the stream carries no field
 * names. Any field that is added, removed or moved must change in both methods alike. LoadData is
 * given a version number and uses it to decide what happens to the trailing HighScoresListPoints
 * value. TotalKills sums the kill counters for the kill achievements, and CompareByScore sorts
 * instances for a high score list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRARAVAN.AvatarWarfare.Weapons;
using Grenades = DRARAVAN.AvatarWarfare.Weapons.Grenades;

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// All state is in public mutable fields, and other code changes them directly. For example,
    /// the grenade code increments GrenadeDeaths on the local stats when a blast kills the player.
    /// </summary>
    public class AWPlayerStats : PlayerStats
    {
        //save and load data
        #region Save/Load
        public bool InvertYAxis = false;
        public float musicVolume = 1f;
        public float controllerSensitivity = 1f;
        /// <summary>
        /// brightness has no initializer, so a new instance starts at 0, while musicVolume and
        /// controllerSensitivity start at 1.
        /// </summary>
        public float brightness;
        /// <summary>
        /// This value goes into the stream as a float count of minutes, not as ticks.
        /// </summary>
        public TimeSpan PlayTime = TimeSpan.Zero;

        public GunID PrimaryWeapon = GunID.M16;
        public GunID Sidearm = GunID.Colt;
        /// <summary>
        /// The declaration order here does not fix the stream order. The stream writes
        /// LethalGrenade before TacticalGrenade.
        /// </summary>
        public Grenades.GrenadeTypes TacticalGrenade = Grenades.GrenadeTypes.Flash;
        public Grenades.GrenadeTypes LethalGrenade = Grenades.GrenadeTypes.Normal;
        public Perks Perk = Perks.None;

        /// <summary>
        /// This list goes into the stream as a 16-bit count followed by one byte per entry.
        /// </summary>
        public List<KillStreaks> KillstreaksList = new List<KillStreaks>();

        /// <summary>
        /// These fifteen counters set the weapon order. The hit, kill and death blocks repeat the
        /// same order, and the stream keeps it too.
        /// </summary>
        public int Ak47ShotsFired;
        public int M16ShotsFired;
        public int M294ShotsFired;
        public int L86ShotsFired;
        public int ASPShotsFired;
        public int Mag44ShotsFired;
        public int MSC870ShotsFired;
        public int OlympiaShotsFired;
        public int PSG1ShotsFired;
        public int FNP90ShotsFired;
        public int MP5kShotsFired;
        public int MK11ShotsFired;
        public int RPGShotsFired;
        public int GrenadesThrown;
        public int Melees;

        public int Ak47PlayerHits;
        public int M16PlayerHits;
        public int M294PlayerHits;
        public int L86PlayerHits;
        public int ASPPlayerHits;
        public int Mag44PlayerHits;
        public int MSC870PlayerHits;
        public int OlympiaPlayerHits;
        public int PSG1PlayerHits;
        public int FNP90PlayerHits;
        public int MP5kPlayerHits;
        public int MK11PlayerHits;
        public int RPGPlayerHits;
        public int GrenadePlayerHits;
        public int MeleeHits;

        public int Ak47Kills;
        public int M16Kills;
        public int M294Kills;
        public int L86Kills;
        public int ASPKills;
        public int Mag44Kills;
        public int MSC870Kills;
        public int OlympiaKills;
        public int PSG1Kills;
        public int FNP90Kills;
        public int MP5kKills;
        public int MK11Kills;
        public int RPGKills;
        public int GrenadeKills;
        public int MeleeKills;
        /// <summary>
        /// KillAssists is written inside the kill block, but TotalKills does not add it.
        /// </summary>
        public int KillAssists;

        public int Ak47Deaths;
        public int M16Deaths;
        public int M294Deaths;
        public int L86Deaths;
        public int ASPDeaths;
        public int Mag44Deaths;
        public int MSC870Deaths;
        public int OlympiaDeaths;
        public int PSG1Deaths;
        public int FNP90Deaths;
        public int MP5kDeaths;
        public int MK11Deaths;
        public int RPGDeaths;
        public int GrenadeDeaths;
        public int MeleeDeaths;

        public int GamesWon;
        public int GamesLost;
        public int GamesPLayed;
        public int TotalGamePoints;
        public int HighestMatchPoints;

        public int SingleGrenadeKills;
        public int MeleeKillsInARow;
        public int HighestKillStreak;
        public int Headshots;
        /// <summary>
        /// PlaceTop3 is a bool, so it takes a single byte in the stream, between 4-byte ints.
        /// </summary>
        public bool PlaceTop3;
        public int PlacedFirst;
        public int ShieldsTakenDownWithECMGrenade;
        public int OpponentsFlashedAtOnce;
        public int SpawnPointsUsed;
        public int TagsInMicroGrav;
        public int StunnedOpponentTags;
        public int TagsWhileUsingOpticCamo;
        public int TagsWhileUsingShield;
        public int TagsWithReflectedShot;
        public int ShieldsDeployed;
        public int OpticCamosUsed;
        public int TeamKillstreaksDeployed;

        /// <summary>
        /// The current data layout number. LoadData checks its version argument against 2 and 3.
        /// </summary>
        public override int Version
        {
            get { return 3; }
        }

        /// <summary>
        /// The reader must be positioned at the start of a block that SaveData wrote. Values are
        /// read in order with no checks, so a short stream makes BinaryReader throw
        /// EndOfStreamException partway through, with some fields already overwritten.
        /// </summary>
        protected override void LoadData(BinaryReader reader, int version)
        {
            
            // Both sides put brightness before musicVolume, and the two must stay matched.
            InvertYAxis = reader.ReadBoolean();
            brightness = reader.ReadSingle();
            musicVolume = reader.ReadSingle();
            controllerSensitivity = reader.ReadSingle();


            // Each counter is a 4-byte little-endian int, read in the weapon order of the field
            // declarations.
            Ak47ShotsFired = reader.ReadInt32();
            M16ShotsFired = reader.ReadInt32();
            M294ShotsFired = reader.ReadInt32();
            L86ShotsFired = reader.ReadInt32();
            ASPShotsFired = reader.ReadInt32();
            Mag44ShotsFired = reader.ReadInt32();
            MSC870ShotsFired = reader.ReadInt32();
            OlympiaShotsFired = reader.ReadInt32();
            PSG1ShotsFired = reader.ReadInt32();
            FNP90ShotsFired = reader.ReadInt32();
            MP5kShotsFired = reader.ReadInt32();
            MK11ShotsFired = reader.ReadInt32();
            RPGShotsFired = reader.ReadInt32();
            GrenadesThrown = reader.ReadInt32();
            Melees = reader.ReadInt32();

            Ak47PlayerHits = reader.ReadInt32();
            M16PlayerHits = reader.ReadInt32();
            M294PlayerHits = reader.ReadInt32();
            L86PlayerHits = reader.ReadInt32();
            ASPPlayerHits = reader.ReadInt32();
            Mag44PlayerHits = reader.ReadInt32();
            MSC870PlayerHits = reader.ReadInt32();
            OlympiaPlayerHits = reader.ReadInt32();
            PSG1PlayerHits = reader.ReadInt32();
            FNP90PlayerHits = reader.ReadInt32();
            MP5kPlayerHits = reader.ReadInt32();
            MK11PlayerHits = reader.ReadInt32();
            RPGPlayerHits = reader.ReadInt32();
            GrenadePlayerHits = reader.ReadInt32();
            MeleeHits = reader.ReadInt32();

            
            Ak47Kills = reader.ReadInt32();
            M16Kills = reader.ReadInt32();
            M294Kills = reader.ReadInt32();
            L86Kills = reader.ReadInt32();
            ASPKills = reader.ReadInt32();
            Mag44Kills = reader.ReadInt32();
            MSC870Kills = reader.ReadInt32();
            OlympiaKills = reader.ReadInt32();
            PSG1Kills = reader.ReadInt32();
            FNP90Kills = reader.ReadInt32();
            MP5kKills = reader.ReadInt32();
            MK11Kills = reader.ReadInt32();
            RPGKills = reader.ReadInt32();
            GrenadeKills = reader.ReadInt32();
            MeleeKills = reader.ReadInt32();
            KillAssists = reader.ReadInt32();

           
            Ak47Deaths = reader.ReadInt32();
            M16Deaths = reader.ReadInt32();
            M294Deaths = reader.ReadInt32();
            L86Deaths = reader.ReadInt32();
            ASPDeaths = reader.ReadInt32();
            Mag44Deaths = reader.ReadInt32();
            MSC870Deaths = reader.ReadInt32();
            OlympiaDeaths = reader.ReadInt32();
            PSG1Deaths = reader.ReadInt32();
            FNP90Deaths = reader.ReadInt32();
            MP5kDeaths = reader.ReadInt32();
            MK11Deaths = reader.ReadInt32();
            RPGDeaths = reader.ReadInt32();
            GrenadeDeaths = reader.ReadInt32();
            MeleeDeaths = reader.ReadInt32();
            
            GamesWon = reader.ReadInt32();
            GamesLost = reader.ReadInt32();
            GamesPLayed = reader.ReadInt32();
            TotalGamePoints = reader.ReadInt32();
            HighestMatchPoints = reader.ReadInt32();
            // This turns the stored float minutes back into a TimeSpan. For example, 90.5 becomes
            // 1 hour 30 minutes 30 seconds.
            PlayTime = TimeSpan.FromMinutes((double)reader.ReadSingle());

            SingleGrenadeKills = reader.ReadInt32();
            MeleeKillsInARow = reader.ReadInt32();
            HighestKillStreak = reader.ReadInt32();
            Headshots = reader.ReadInt32();
            // BinaryReader reads a bool as one byte, matching what writer.Write(bool) produces.
            PlaceTop3 = reader.ReadBoolean();
            PlacedFirst = reader.ReadInt32();
            ShieldsTakenDownWithECMGrenade = reader.ReadInt32();
            OpponentsFlashedAtOnce = reader.ReadInt32();
            SpawnPointsUsed = reader.ReadInt32();
            TagsInMicroGrav = reader.ReadInt32();
            StunnedOpponentTags = reader.ReadInt32();
            TagsWhileUsingOpticCamo = reader.ReadInt32();
            TagsWhileUsingShield = reader.ReadInt32();
            TagsWithReflectedShot = reader.ReadInt32();
            ShieldsDeployed = reader.ReadInt32();
            OpticCamosUsed = reader.ReadInt32();
            TeamKillstreaksDeployed = reader.ReadInt32();

            // Each enum is read from a single byte. The cast does not check that the value is a
            // defined member of the enum.
            PrimaryWeapon = (GunID)reader.ReadByte();
            Sidearm = (GunID)reader.ReadByte();
            LethalGrenade = (Grenades.GrenadeTypes)reader.ReadByte();
            TacticalGrenade = (Grenades.GrenadeTypes)reader.ReadByte();
            Perk = (Perks)reader.ReadByte();

            // The kill streak list carries a 16-bit count; loading replaces the existing list.
            KillstreaksList.Clear();
            // A count of zero or less skips the loop and leaves the list empty.
            short count = reader.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                KillstreaksList.Add((KillStreaks)reader.ReadByte());
            }

            // A version-1 stream has nothing more to read, so HighScoresListPoints keeps its
            // current value. A version-2 stream holds the value, and it must still be read to use
            // up the bytes. It is then set to 0 for any version below 3. For example, version 2
            // holding 500 loads as 0, while version 3 holding 500 loads as 500.
            if (version >= 2)
            {
                HighScoresListPoints = reader.ReadInt32();
                if (version < 3)
                    HighScoresListPoints = 0;
            }
        }

        /// <summary>
        /// Writes the same layout LoadData reads. HighScoresListPoints is always appended last, so
        /// this output matches the version-3 branch in LoadData.
        /// </summary>
        protected override void SaveData(BinaryWriter writer)
        {
            //write stuff down
            writer.Write(InvertYAxis);
            // brightness is written before musicVolume, in the same slot order LoadData reads
            // them.
            writer.Write(brightness);
            writer.Write(musicVolume);
            writer.Write(controllerSensitivity);

            writer.Write(Ak47ShotsFired);
            writer.Write(M16ShotsFired);
            writer.Write(M294ShotsFired);
            writer.Write(L86ShotsFired);
            writer.Write(ASPShotsFired);
            writer.Write(Mag44ShotsFired);
            writer.Write(MSC870ShotsFired);
            writer.Write(OlympiaShotsFired);
            writer.Write(PSG1ShotsFired);
            writer.Write(FNP90ShotsFired);
            writer.Write(MP5kShotsFired);
            writer.Write(MK11ShotsFired);
            writer.Write(RPGShotsFired);
            writer.Write(GrenadesThrown);
            writer.Write(Melees);

            writer.Write(Ak47PlayerHits);
            writer.Write(M16PlayerHits);
            writer.Write(M294PlayerHits);
            writer.Write(L86PlayerHits);
            writer.Write(ASPPlayerHits);
            writer.Write(Mag44PlayerHits);
            writer.Write(MSC870PlayerHits);
            writer.Write(OlympiaPlayerHits);
            writer.Write(PSG1PlayerHits);
            writer.Write(FNP90PlayerHits);
            writer.Write(MP5kPlayerHits);
            writer.Write(MK11PlayerHits);
            writer.Write(RPGPlayerHits);
            writer.Write(GrenadePlayerHits);
            writer.Write(MeleeHits);

            writer.Write(Ak47Kills);
            writer.Write(M16Kills);
            writer.Write(M294Kills);
            writer.Write(L86Kills);
            writer.Write(ASPKills);
            writer.Write(Mag44Kills);
            writer.Write(MSC870Kills);
            writer.Write(OlympiaKills);
            writer.Write(PSG1Kills);
            writer.Write(FNP90Kills);
            writer.Write(MP5kKills);
            writer.Write(MK11Kills);
            writer.Write(RPGKills);
            writer.Write(GrenadeKills);
            writer.Write(MeleeKills);
            writer.Write(KillAssists);

            writer.Write(Ak47Deaths);
            writer.Write(M16Deaths);
            writer.Write(M294Deaths);
            writer.Write(L86Deaths);
            writer.Write(ASPDeaths);
            writer.Write(Mag44Deaths);
            writer.Write(MSC870Deaths);
            writer.Write(OlympiaDeaths);
            writer.Write(PSG1Deaths);
            writer.Write(FNP90Deaths);
            writer.Write(MP5kDeaths);
            writer.Write(MK11Deaths);
            writer.Write(RPGDeaths);
            writer.Write(GrenadeDeaths);
            writer.Write(MeleeDeaths);

            writer.Write(GamesWon);
            writer.Write(GamesLost);
            writer.Write(GamesPLayed);
            writer.Write(TotalGamePoints);
            writer.Write(HighestMatchPoints);
            // The play time is written as float minutes. For example, 2 hours 15 minutes is
            // written as 135.0.
            writer.Write((float)PlayTime.TotalMinutes);

            writer.Write(SingleGrenadeKills);
            writer.Write(MeleeKillsInARow);
            writer.Write(HighestKillStreak);
            writer.Write(Headshots);
            writer.Write(PlaceTop3);
            writer.Write(PlacedFirst);
            writer.Write(ShieldsTakenDownWithECMGrenade);
            writer.Write(OpponentsFlashedAtOnce);
            writer.Write(SpawnPointsUsed);
            writer.Write(TagsInMicroGrav);
            writer.Write(StunnedOpponentTags);
            writer.Write(TagsWhileUsingOpticCamo);
            writer.Write(TagsWhileUsingShield);
            writer.Write(TagsWithReflectedShot);
            writer.Write(ShieldsDeployed);
            writer.Write(OpticCamosUsed);
            writer.Write(TeamKillstreaksDeployed);

            // Each enum is narrowed to one byte, so only values 0 to 255 survive a round trip
            // unchanged.
            writer.Write((byte)PrimaryWeapon);
            writer.Write((byte)Sidearm);
            writer.Write((byte)LethalGrenade);
            writer.Write((byte)TacticalGrenade);
            writer.Write((byte)Perk);

            // The count is written as a 16-bit short, which matches the ReadInt16 in LoadData.
            writer.Write((short)KillstreaksList.Count);
            for (int i = 0; i < KillstreaksList.Count; i++)
            {
                writer.Write((byte)KillstreaksList[i]);
            }

            // This is declared away from the other saved fields but always written at the end of
            // the stream.
            writer.Write(HighScoresListPoints);
        }
        #endregion
        
        /// <summary>
        /// Adds the fifteen per-weapon, grenade and melee kill counters; KillAssists is not
        /// included. For example, 10 Ak47 kills, 3 grenade kills and 2 melee kills give 15. The sum
        /// is recomputed on every read.
        /// </summary>
        public int TotalKills
        {
            get { return Ak47Kills + M16Kills + M294Kills + L86Kills + ASPKills + Mag44Kills + MSC870Kills + OlympiaKills + PSG1Kills + FNP90Kills + MP5kKills + MK11Kills + GrenadeKills + MeleeKills + RPGKills; }
        }

        /// <summary>
        /// This is the score that CompareByScore orders by. It is the last value in the saved
        /// stream.
        /// </summary>
        public int HighScoresListPoints;

        /// <summary>
        /// Sorts in descending order because b is compared to a. For example, with a at 10 and b at
        /// 20, the result is positive, so a sorts after b. The signature fits List.Sort with a
        /// Comparison delegate.
        /// </summary>
        public static int CompareByScore(AWPlayerStats a, AWPlayerStats b)
        {
            return b.HighScoresListPoints.CompareTo(a.HighScoresListPoints);
        }
    }
}
