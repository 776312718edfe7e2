using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Net;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.AvatarWarfare.UI;

namespace DRARAVAN.AvatarWarfare.Killstreaks
{
    /// <summary>
    /// The local player's tagstreaks. Tags in a row (counted per life) earn the streaks chosen in
    /// PlayerStats.KillstreaksList; an earned streak waits until the player uses it. It also
    /// applies the streak messages every machine receives (radar, jamming, micro-gravity, team
    /// armour, teleports).
    /// </summary>
    public class KillStreakManager
    {
        /// <summary>
        /// How long the timed streaks last.
        /// </summary>
        private static readonly TimeSpan OpticCamoTime = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ShieldTime = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ReflectShotsTime = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Armour absorbs this much damage (a full health bar is 1) before health is touched.
        /// </summary>
        public const float ArmorAmount = 1f;

        /// <summary>
        /// Gravity while micro-gravity runs, as a fraction of the normal one.
        /// </summary>
        private const float MicroGravityScale = 0.2f;

        private readonly AvatarWarfareGame _game;
        private readonly InGameHUD _hud;

        private int _killsThisLife;
        private readonly List<KillStreaks> _available = new List<KillStreaks>();
        private float _armor;

        private readonly OneShotTimer _opticCamoTimer = new OneShotTimer(OpticCamoTime);
        private readonly OneShotTimer _shieldTimer = new OneShotTimer(ShieldTime);
        private readonly OneShotTimer _reflectShotsTimer = new OneShotTimer(ReflectShotsTime);

        public KillStreakManager(AvatarWarfareGame game, InGameHUD hud)
        {
            _game = game;
            _hud = hud;

            // The timers start out run down: no streak is active.
            _opticCamoTimer.Update(OpticCamoTime);
            _shieldTimer.Update(ShieldTime);
            _reflectShotsTimer.Update(ReflectShotsTime);
        }

        /// <summary>
        /// Tags since the local player last spawned.
        /// </summary>
        public int KillsThisLife
        {
            get { return _killsThisLife; }
        }

        /// <summary>
        /// The streak the killstreak button uses next (the one earned last), or null.
        /// </summary>
        public KillStreaks? NextKillStreak
        {
            get
            {
                if (_available.Count == 0)
                {
                    return null;
                }
                return _available[_available.Count - 1];
            }
        }

        /// <summary>
        /// How many earned streaks are waiting.
        /// </summary>
        public int AvailableCount
        {
            get { return _available.Count; }
        }

        /// <summary>
        /// Reflect Shots is running: the local player's shots bounce.
        /// </summary>
        public bool ReflectShotsActive
        {
            get { return !_reflectShotsTimer.Expired; }
        }

        /// <summary>
        /// Armour left (0 when none).
        /// </summary>
        public float Armor
        {
            get { return _armor; }
        }

        /// <summary>
        /// Tags in a row a streak needs: the killstreak menu's count, one fewer with Hardline.
        /// </summary>
        private int KillsRequired(KillStreaks killStreak)
        {
            int kills = KillStreaksMenu.KillsRequired[(int)killStreak];
            if (_game.PlayerStats.Perk == Perks.Hardline)
            {
                kills--;
            }
            return Math.Max(1, kills);
        }

        /// <summary>
        /// The local player tagged someone: counts it and earns every chosen streak whose count
        /// it reaches.
        /// </summary>
        public void AddKill()
        {
            _killsThisLife++;
            if (_killsThisLife > _game.PlayerStats.HighestKillStreak)
            {
                _game.PlayerStats.HighestKillStreak = _killsThisLife;
            }

            List<KillStreaks> chosen = _game.PlayerStats.KillstreaksList;
            for (int i = 0; i < chosen.Count; i++)
            {
                if (KillsRequired(chosen[i]) == _killsThisLife)
                {
                    _available.Remove(chosen[i]);
                    _available.Add(chosen[i]);
                    _hud.ShowMessage(KillStreaksMenu.KillStreakName(chosen[i]) + " Ready");
                    SoundManager.Instance.PlayInstance("KillStreak");
                }
            }
        }

        /// <summary>
        /// Uses the streak earned last, if any.
        /// </summary>
        public void UseKillStreak()
        {
            KillStreaks? next = NextKillStreak;
            if (!next.HasValue)
            {
                return;
            }
            _available.RemoveAt(_available.Count - 1);
            Perform(next.Value);
        }

        private void Perform(KillStreaks killStreak)
        {
            Player player = _game.LocalPlayer;
            LocalNetworkGamer gamer = (LocalNetworkGamer)player.Gamer;

            switch (killStreak)
            {
                case KillStreaks.Ammo:
                    _hud.RefillAmmo();
                    break;
                case KillStreaks.TeamAmmo:
                    // No message carries ammo to the team, so it refills the local player.
                    _hud.RefillAmmo();
                    _game.PlayerStats.TeamKillstreaksDeployed++;
                    break;
                case KillStreaks.UAV:
                    ActivateUAVMessage.Send(gamer);
                    break;
                case KillStreaks.CounterUAV:
                    ActivateCounterUAVMessage.Send(gamer);
                    break;
                case KillStreaks.AdvancedUAV:
                    ActivateAdvRadarMessage.Send(gamer);
                    break;
                case KillStreaks.RunFaster:
                    player.RunFasterActivated = true;
                    break;
                case KillStreaks.Teleport:
                    Teleport(player, gamer);
                    break;
                case KillStreaks.Armor:
                    _armor = ArmorAmount;
                    break;
                case KillStreaks.TeamArmor:
                    TeamArmorMessage.Send(gamer);
                    _game.PlayerStats.TeamKillstreaksDeployed++;
                    break;
                case KillStreaks.OpticCamo:
                    player.OpticCamoActivated = true;
                    _opticCamoTimer.Reset();
                    _game.PlayerStats.OpticCamosUsed++;
                    break;
                case KillStreaks.Shield:
                    player.Shielded = true;
                    _shieldTimer.Reset();
                    _game.PlayerStats.ShieldsDeployed++;
                    _game.SendStateMessage = true;
                    break;
                case KillStreaks.ReflectShots:
                    _reflectShotsTimer.Reset();
                    break;
                case KillStreaks.RPG:
                    _hud.GiveRocketLauncher();
                    break;
            }

            _hud.ShowMessage(KillStreaksMenu.KillStreakName(killStreak));
        }

        /// <summary>
        /// Moves the local player to the spawn point farthest from the enemy and shows the effect
        /// at both ends on every machine.
        /// </summary>
        private void Teleport(Player player, LocalNetworkGamer gamer)
        {
            SpawnPoint spawnPoint = _game.GameScreen.GetFarthestSpawnPoint();
            Vector3 start = player.LocalPosition;

            player.LocalPosition = spawnPoint.Position;
            player.LocalRotation = spawnPoint.Rotation;
            player.PlayerPhysics.WorldVelocity = Vector3.Zero;

            PlayerTeleportedMessage.Send(gamer, start, spawnPoint.Position);
        }

        /// <summary>
        /// Runs the timed streaks down and ends them.
        /// </summary>
        public void Update(TimeSpan elapsed)
        {
            Player player = _game.LocalPlayer;

            if (!_opticCamoTimer.Expired)
            {
                _opticCamoTimer.Update(elapsed);
                if (_opticCamoTimer.Expired)
                {
                    player.OpticCamoActivated = false;
                }
            }

            if (!_shieldTimer.Expired)
            {
                _shieldTimer.Update(elapsed);
                if (_shieldTimer.Expired && player.Shielded)
                {
                    player.Shielded = false;
                    _game.SendStateMessage = true;
                }
            }

            if (!_reflectShotsTimer.Expired)
            {
                _reflectShotsTimer.Update(elapsed);
            }
        }

        /// <summary>
        /// Takes damage out of the armour first; returns what is left for health.
        /// </summary>
        public float AbsorbDamage(float damage)
        {
            float absorbed = Math.Min(_armor, damage);
            _armor -= absorbed;
            return damage - absorbed;
        }

        /// <summary>
        /// The local player died: the tag count starts over and what lasts a life ends. Earned
        /// streaks that were not used are kept.
        /// </summary>
        public void EndLife()
        {
            Player player = _game.LocalPlayer;

            _killsThisLife = 0;
            _armor = 0f;
            player.RunFasterActivated = false;
            player.OpticCamoActivated = false;
            _opticCamoTimer.Update(OpticCamoTime);
            _shieldTimer.Update(ShieldTime);
            _reflectShotsTimer.Update(ReflectShotsTime);
            if (player.Shielded)
            {
                player.Shielded = false;
            }
        }

        /// <summary>
        /// A new round: nothing earned, nothing running.
        /// </summary>
        public void Reset()
        {
            EndLife();
            _available.Clear();
        }

        /// <summary>
        /// Applies a streak message from any machine (the sender's own included): radar for the
        /// sender's team, jamming against the other team, micro-gravity for everybody, team armour,
        /// and the teleport effect at both ends of a teleport.
        /// </summary>
        public void ProcessMessage(Message message)
        {
            Player sender = message.Sender == null ? null : message.Sender.Tag as Player;
            Player local = _game.LocalPlayer;
            if (sender == null || local == null || _game.GameScreen == null)
            {
                return;
            }
            bool sendersTeam = sender.Team == local.Team;

            if (message is ActivateUAVMessage)
            {
                if (sendersTeam)
                {
                    _hud.UAVTimer.Reset();
                    SoundManager.Instance.PlayInstance("RadarBeep");
                }
            }
            else if (message is ActivateAdvRadarMessage)
            {
                if (sendersTeam)
                {
                    _hud.AdvRadarTimer.Reset();
                    SoundManager.Instance.PlayInstance("RadarBeep");
                }
            }
            else if (message is ActivateCounterUAVMessage)
            {
                // The sender's whole team (in free-for-all, the sender alone) drops off the other
                // players' radar.
                ForEachPlayer(delegate(Player player)
                {
                    if (player == sender || (player.Team == sender.Team && _game.GameMode != GameMode.FreeForAll))
                    {
                        player.UAVJammerTimer.Reset();
                    }
                });
            }
            else if (message is MicroGravityActivatedMessage)
            {
                _game.GameScreen.MicroGravTimer.Reset();
                ForEachPlayer(delegate(Player player)
                {
                    player.Gravity = BasicPhysics.Gravity * MicroGravityScale;
                });
                SoundManager.Instance.PlayInstance("PowerDown");
            }
            else if (message is TeamArmorMessage)
            {
                if (sendersTeam)
                {
                    _armor = ArmorAmount;
                    if (sender != local)
                    {
                        _hud.ShowMessage(KillStreaksMenu.KillStreakName(KillStreaks.TeamArmor));
                    }
                }
            }
            else if (message is PlayerTeleportedMessage)
            {
                PlayerTeleportedMessage teleported = (PlayerTeleportedMessage)message;
                Scene scene = _game.GameScreen.mainScene;
                scene.Children.Add(new TeleportEffect(teleported.StartLocation));
                scene.Children.Add(new TeleportEffect(teleported.EndLocation));
            }
        }

        private void ForEachPlayer(Action<Player> action)
        {
            NetworkSession session = _game.CurrentNetworkSession;
            if (session == null)
            {
                return;
            }
            for (int i = 0; i < session.AllGamers.Count; i++)
            {
                Player player = session.AllGamers[i].Tag as Player;
                if (player != null)
                {
                    action(player);
                }
            }
        }
    }
}
