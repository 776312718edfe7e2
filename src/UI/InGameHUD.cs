using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Input;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Achievements;
using DRARAVAN.AvatarWarfare.Killstreaks;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// The local player's match: the bottom screen of the game's UI group. While it is the top
    /// screen it turns the controller into moving, looking, shooting, switching guns, sprinting,
    /// melee, grenades and tagstreaks; it keeps the player's guns, health, grenades, points and
    /// radar, runs deaths, respawns and rounds, and draws all of it over the world.
    /// </summary>
    public class InGameHUD : Screen
    {
        #region Constants
        /// <summary>
        /// How long the UAV and the advanced UAV show the enemy (GameScreen fades the advanced
        /// one's blips over its last 3 seconds, from 42 to 45).
        /// </summary>
        private static readonly TimeSpan UAVTime = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan AdvRadarTime = TimeSpan.FromSeconds(45);

        private const float MeleeRange = 1.75f;
        // Cosine of the 45° half-angle in front of the player that a melee reaches.
        private const float MeleeCone = 0.7071f;
        private const float MaxShotDistance = 500f;

        private static readonly TimeSpan HealthRegenDelay = TimeSpan.FromSeconds(5);
        // Health per second once the delay has passed.
        private const float HealthRegenRate = 0.2f;

        private const int GrenadesPerLife = 1;
        private const int GrenadesPerLifeWithPerk = 3;

        private static readonly TimeSpan MessageTime = TimeSpan.FromSeconds(3);
        private static readonly TimeSpan PopupTime = TimeSpan.FromSeconds(1.5);
        private static readonly TimeSpan HitIndicatorTime = TimeSpan.FromSeconds(0.3);
        private static readonly TimeSpan DamageIndicatorTime = TimeSpan.FromSeconds(1);
        #endregion

        #region Fields
        private readonly AvatarWarfareGame _game;
        private readonly Random _random = new Random();

        private readonly GunClass[] _playersGuns = new GunClass[2];
        // The guns the player carries this life: PlayersGuns as they were at the spawn.
        private readonly GunClass[] _carriedGuns = new GunClass[2];
        private int _activeGunIndex = 1;
        private readonly GunClass _rocketLauncher;
        private bool _rocketActive;
        private bool _rocketPending;

        private float _playerHealth = 1f;
        private TimeSpan _timeSinceDamage;
        private readonly List<byte> _hitFromGamerIds = new List<byte>();
        private AllWeaponTypes _killedByWeapon = AllWeaponTypes.Grenade;
        private bool _hitByReflectedShot;

        private int _lethalGrenades;
        private int _tacticalGrenades;
        private bool _isThrowingLethalGrenade;

        private float _innaccuracyMultiplier;
        private float _crosshairSizeMultiplier = 1f;
        private float _moveAmount;

        private bool _inputThisFrame;
        private int _lastStateFlags = -1;

        private readonly OneShotTimer _hitIndicatorTimer = new OneShotTimer(HitIndicatorTime);
        private readonly OneShotTimer _damageIndicatorTimer = new OneShotTimer(DamageIndicatorTime);
        private Vector3 _damageSource;

        private readonly List<TimedText> _popups = new List<TimedText>();
        private readonly List<TimedText> _messages = new List<TimedText>();

        private class TimedText
        {
            public string Text;
            public Color Color;
            public OneShotTimer Timer;

            public TimedText(string text, Color color, TimeSpan time)
            {
                Text = text;
                Color = color;
                Timer = new OneShotTimer(time);
            }
        }
        #endregion

        public InGameHUD(AvatarWarfareGame game)
            : base(true, false)
        {
            _game = game;
            Instance = this;

            _playersGuns[0] = GunClass.GetGunType(game.PlayerStats.Sidearm);
            _playersGuns[1] = GunClass.GetGunType(game.PlayerStats.PrimaryWeapon);
            _rocketLauncher = GunClass.GetGunType(GunID.RPG);

            // The radar and jammer timers start out run down: nothing is active.
            UAVTimer = new OneShotTimer(UAVTime);
            UAVTimer.Update(UAVTime);
            AdvRadarTimer = new OneShotTimer(AdvRadarTime);
            AdvRadarTimer.Update(AdvRadarTime);
            ECMGrenadeTimer = new OneShotTimer(TimeSpan.Zero);
            _hitIndicatorTimer.Update(HitIndicatorTime);
            _damageIndicatorTimer.Update(DamageIndicatorTime);

            killStreakManager = new KillStreakManager(game, this);

            _carriedGuns[0] = _playersGuns[0];
            _carriedGuns[1] = _playersGuns[1];
            RefillAmmo();
            game.LocalPlayer.PutItemInHand(ActiveGun.ID);
        }

        #region Properties
        /// <summary>
        /// The HUD of the match being played (null before the first one).
        /// </summary>
        public static InGameHUD Instance { get; private set; }

        /// <summary>
        /// The local player's tagstreaks.
        /// </summary>
        public KillStreakManager killStreakManager { get; private set; }

        public Player LocalPlayer
        {
            get { return _game.LocalPlayer; }
        }

        /// <summary>
        /// The loadout's guns: [0] the sidearm, [1] the primary. The loadout screens replace them;
        /// the player carries the new ones from its next spawn.
        /// </summary>
        public GunClass[] PlayersGuns
        {
            get { return _playersGuns; }
        }

        /// <summary>
        /// The gun in the player's hands: one of the guns it spawned with, or the RPG of the
        /// tagstreak.
        /// </summary>
        public GunClass ActiveGun
        {
            get { return _rocketActive ? _rocketLauncher : _carriedGuns[_activeGunIndex]; }
        }

        /// <summary>
        /// The local player's health, 0 (dead) to 1 (full).
        /// </summary>
        public float PlayerHealth
        {
            get { return _playerHealth; }
            set { _playerHealth = MathHelper.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// Spread blend of the active gun, from its minimum (0) to its maximum (1). Every shot sets
        /// it to 1; it settles back to what moving or being in the air leaves.
        /// </summary>
        public float InnaccuracyMultiplier
        {
            get { return _innaccuracyMultiplier; }
            set { _innaccuracyMultiplier = value; }
        }

        /// <summary>
        /// Scale of the hip-fire spread: smaller with the SteadyAim perk, larger in the air.
        /// </summary>
        public float CrosshairSizeMultiplier
        {
            get { return _crosshairSizeMultiplier; }
        }

        /// <summary>
        /// The Reflect Shots tagstreak is running: shots bounce.
        /// </summary>
        public bool UsingReflectShots
        {
            get { return killStreakManager.ReflectShotsActive; }
        }

        /// <summary>
        /// The grenade being cooked is the lethal one (else the tactical one).
        /// </summary>
        public bool IsThrowingLethalGrenade
        {
            get { return _isThrowingLethalGrenade; }
        }

        public OneShotTimer UAVTimer { get; private set; }
        public OneShotTimer AdvRadarTimer { get; private set; }

        /// <summary>
        /// An enemy ECM grenade's jamming: the radar is blank while it runs.
        /// </summary>
        public OneShotTimer ECMGrenadeTimer { get; set; }

        /// <summary>
        /// The team's UAV shows the enemy on the radar as pulsing blips.
        /// </summary>
        public bool UAVenabled
        {
            get { return !UAVTimer.Expired; }
        }

        /// <summary>
        /// The team's advanced UAV shows the enemy with their headings.
        /// </summary>
        public bool AdvRadarEnabled
        {
            get { return !AdvRadarTimer.Expired; }
        }

        /// <summary>
        /// Melee tags in a row (a tag with anything else ends the run).
        /// </summary>
        public int MeleeInARowKills { get; set; }

        /// <summary>
        /// Tags made by the lethal grenade in flight (cleared when it explodes).
        /// </summary>
        public int SingleGrenadeKills { get; set; }

        /// <summary>
        /// Opponents blinded by the flash grenade in flight (cleared when it explodes).
        /// </summary>
        public int OpponentsFlashedAtOnce { get; set; }

        /// <summary>
        /// Set when one of the local player's shots or grenades hit someone: the crosshair shows
        /// the hit marker for a moment.
        /// </summary>
        public bool drawHitIndicator
        {
            set
            {
                if (value)
                {
                    _hitIndicatorTimer.Reset();
                    SoundManager.Instance.PlayInstance("HitMarker");
                }
            }
        }

        /// <summary>
        /// The shot that hit the local player last had bounced (told to the killer's machine).
        /// </summary>
        public bool HitByReflectedShot
        {
            set { _hitByReflectedShot = value; }
        }
        #endregion

        #region Guns
        /// <summary>
        /// Called by the player when the old gun is down: the other gun comes up (the RPG when the
        /// tagstreak just gave it, the previous gun when the RPG is put away).
        /// </summary>
        public void SwitchGuns()
        {
            if (_rocketPending)
            {
                _rocketPending = false;
                _rocketActive = true;
            }
            else if (_rocketActive)
            {
                _rocketActive = false;
            }
            else
            {
                _activeGunIndex = 1 - _activeGunIndex;
            }
            LocalPlayer.Equip(ActiveGun);
        }

        private void StartSwitchingGuns()
        {
            LocalPlayer.SwitchGuns = true;
            LocalPlayer.Shouldering = false;
            _game.SendStateMessage = true;
        }

        /// <summary>
        /// Fills the reserve of both guns carried (twice as much with the Ammo perk).
        /// </summary>
        public void RefillReserveAmmo()
        {
            for (int i = 0; i < _carriedGuns.Length; i++)
            {
                GunClass gun = _carriedGuns[i];
                gun.AmmoCount = LocalPlayer.Perk == Perks.Ammo ? gun.ReserveCapacity * 2 : gun.ReserveCapacity;
            }
        }

        /// <summary>
        /// Fills the clips and reserves of both guns carried, as at a spawn.
        /// </summary>
        internal void RefillAmmo()
        {
            _carriedGuns[0].RechargeAmmo();
            _carriedGuns[1].RechargeAmmo();
        }

        /// <summary>
        /// The RPG tagstreak: the player puts the gun away and takes up a loaded RPG, kept until
        /// its rockets are spent, it is put away or the player dies.
        /// </summary>
        internal void GiveRocketLauncher()
        {
            _rocketLauncher.RechargeAmmo();
            if (_rocketActive)
            {
                return;
            }
            _rocketPending = true;
            if (!LocalPlayer.SwitchGuns)
            {
                StartSwitchingGuns();
            }
        }
        #endregion

        #region Aim
        /// <summary>
        /// The world point a shot goes to: the first-person camera's line of sight turned by a
        /// random angle of up to the inaccuracy, up to the first thing it meets in the arena or
        /// on another player; the far end of the line when it meets nothing.
        /// </summary>
        public Vector3 GetShootingTarget(Angle inaccuracy)
        {
            Matrix camera = LocalPlayer.FPSCamera.LocalToWorld;
            Vector3 origin = camera.Translation;
            Vector3 forward = Vector3.Normalize(camera.Forward);

            float roll = (float)(_random.NextDouble() * MathHelper.TwoPi);
            float deviation = (float)(_random.NextDouble() * inaccuracy.Radians);
            Vector3 axis = Vector3.Normalize(camera.Right * (float)Math.Cos(roll) + camera.Up * (float)Math.Sin(roll));
            Vector3 direction = Vector3.Transform(forward, Quaternion.CreateFromAxisAngle(axis, deviation));

            Vector3 far = origin + direction * MaxShotDistance;
            LineF3D line = new LineF3D(origin, far);
            float? nearest = _game.GameScreen._environment.arenaCollsion.CollidesWith(line);

            NetworkSession session = _game.CurrentNetworkSession;
            if (session != null)
            {
                for (int i = 0; i < session.AllGamers.Count; i++)
                {
                    Player player = session.AllGamers[i].Tag as Player;
                    if (player == null || player == LocalPlayer || player.Dead || !player.Visible)
                    {
                        continue;
                    }
                    float? enter, leave;
                    if (line.Intersects(player.PlayerCapsule, out enter, out leave) > 0 && enter.HasValue &&
                        (!nearest.HasValue || enter.Value < nearest.Value))
                    {
                        nearest = enter;
                    }
                }
            }

            return nearest.HasValue ? line.GetValue(nearest.Value) : far;
        }

        /// <summary>
        /// The spread the active gun would fire with now (the rule of GunClass.Shoot).
        /// </summary>
        private Angle CurrentSpread()
        {
            GunClass gun = ActiveGun;
            if (LocalPlayer.Shouldering)
            {
                return gun.ShoulderedMinAccuracy + _innaccuracyMultiplier * (gun.ShoulderedMaxAccuracy - gun.ShoulderedMinAccuracy);
            }
            return gun.MinInnaccuracy * _crosshairSizeMultiplier +
                _innaccuracyMultiplier * (gun.MaxInnaccuracy * _crosshairSizeMultiplier - gun.MinInnaccuracy * _crosshairSizeMultiplier);
        }
        #endregion

        #region Grenades
        /// <summary>
        /// The type of the grenade being cooked: the loadout's lethal or tactical grenade.
        /// </summary>
        public GrenadeTypes GrenadeToThrow()
        {
            return _isThrowingLethalGrenade ? _game.PlayerStats.LethalGrenade : _game.PlayerStats.TacticalGrenade;
        }

        /// <summary>
        /// Starts cooking a grenade; the player throws it once ReadyToThrowGrenade is set (button
        /// let go, or a lethal one cooked for 4 seconds).
        /// </summary>
        private void StartGrenade(bool lethal)
        {
            Player player = LocalPlayer;

            _isThrowingLethalGrenade = lethal;
            if (lethal)
            {
                _lethalGrenades--;
            }
            else
            {
                _tacticalGrenades--;
            }

            player.grenadeCookTime = TimeSpan.Zero;
            player.ReadyToThrowGrenade = false;
            player.PlayGrenadeAnim = true;
            player.Shouldering = false;
            _game.SendStateMessage = true;
        }

        private int GrenadesPerLifeCount
        {
            get { return LocalPlayer.Perk == Perks.Grenades ? GrenadesPerLifeWithPerk : GrenadesPerLife; }
        }
        #endregion

        #region Melee
        /// <summary>
        /// Swings; the nearest living enemy in reach in front of the player, with nothing of the
        /// arena between, is told it was hit.
        /// </summary>
        private void Melee()
        {
            Player player = LocalPlayer;
            player.PlayMeleeAnim = true;
            _game.PlayerStats.Melees++;
            _game.SendStateMessage = true;

            Player target = FindMeleeTarget(player);
            if (target != null)
            {
                PlayerHitMeleeMessage.Send((LocalNetworkGamer)player.Gamer, target.Gamer);
                SoundManager.Instance.PlayInstance("Hit", player.SoundEmitter);
            }
        }

        private Player FindMeleeTarget(Player player)
        {
            NetworkSession session = _game.CurrentNetworkSession;
            if (session == null)
            {
                return null;
            }

            Vector3 forward = player.LocalToWorld.Forward;
            forward.Y = 0f;
            if (forward.LengthSquared() < 0.0001f)
            {
                return null;
            }
            forward.Normalize();

            Player nearest = null;
            float nearestDistance = MeleeRange;
            for (int i = 0; i < session.AllGamers.Count; i++)
            {
                Player other = session.AllGamers[i].Tag as Player;
                if (other == null || other == player || other.Dead || !other.Visible || other.Team == player.Team)
                {
                    continue;
                }

                Vector3 offset = other.LocalPosition - player.LocalPosition;
                if (Math.Abs(offset.Y) > 1.5f)
                {
                    continue;
                }
                offset.Y = 0f;
                float distance = offset.Length();
                if (distance > nearestDistance)
                {
                    continue;
                }
                if (distance > 0.01f && Vector3.Dot(offset / distance, forward) < MeleeCone)
                {
                    continue;
                }
                LineF3D sight = new LineF3D(player.LocalPosition + Vector3.UnitY, other.LocalPosition + Vector3.UnitY);
                if (_game.GameScreen._environment.arenaCollsion.CollidesWith(sight).HasValue)
                {
                    continue;
                }

                nearest = other;
                nearestDistance = distance;
            }
            return nearest;
        }
        #endregion

        #region Health and life
        /// <summary>
        /// Damage to the local player from another (or itself): halved while shielded, taken from
        /// the armour first. The attacker is remembered for the tag and the assists. Returns true
        /// when it killed the player.
        /// </summary>
        public bool ApplyDamage(float damage, byte attackerGamerId, Vector3 attackerPosition)
        {
            Player player = LocalPlayer;
            if (player == null || player.Dead || damage <= 0f)
            {
                return false;
            }

            if (player.Shielded)
            {
                damage *= 0.5f;
                SoundManager.Instance.PlayInstance("ShieldHit", player.SoundEmitter);
            }
            damage = killStreakManager.AbsorbDamage(damage);

            // The last in the list made the tag; the others assisted.
            _hitFromGamerIds.Remove(attackerGamerId);
            _hitFromGamerIds.Add(attackerGamerId);

            _damageSource = attackerPosition;
            _damageIndicatorTimer.Reset();
            _timeSinceDamage = TimeSpan.Zero;

            PlayerHealth = _playerHealth - damage;
            if (_playerHealth <= 0f)
            {
                KillPlayer();
                return true;
            }
            SoundManager.Instance.PlayInstance("Hurt");
            return false;
        }

        /// <summary>
        /// The next damage comes from this gun's shot.
        /// </summary>
        public void HitByGun(GunClass gun)
        {
            _killedByWeapon = (AllWeaponTypes)gun.ID;
            _hitByReflectedShot = false;
        }

        public void HitByMelee()
        {
            _killedByWeapon = AllWeaponTypes.Melee;
            _hitByReflectedShot = false;
        }

        public void HitByGrenade()
        {
            _killedByWeapon = AllWeaponTypes.Grenade;
            _hitByReflectedShot = false;
        }

        /// <summary>
        /// The local player dies: everyone is told who hit it and with what, it drops out of
        /// sight, and the scoreboard comes up until it respawns.
        /// </summary>
        public void KillPlayer()
        {
            Player player = LocalPlayer;
            if (player.Dead)
            {
                return;
            }
            PlayerHealth = 0f;

            PlayerKilledMessage.Send((LocalNetworkGamer)player.Gamer, new List<byte>(_hitFromGamerIds), _killedByWeapon, _hitByReflectedShot);

            player.Deaths++;
            _game.SendPointsMessage = true;
            SoundManager.Instance.PlayInstance("Death");

            EndLife();

            _game.CurrentGameState = GameState.ReadyToRespawn;
            _game.GameScreen.ShowSummaryScreen();
        }

        private void EndLife()
        {
            Player player = LocalPlayer;

            player.Dead = true;
            player.Visible = false;
            player.Avatar.Visible = false;
            player.PlayGrenadeAnim = false;
            player.PlayMeleeAnim = false;
            player.ReadyToThrowGrenade = false;
            player.Shouldering = false;
            player.UsingGun = false;
            player.Reloading = false;
            player.Sprint = false;

            killStreakManager.EndLife();
            MeleeInARowKills = 0;
            _rocketActive = false;
            _rocketPending = false;
            _hitFromGamerIds.Clear();

            _game.SendStateMessage = true;
        }

        /// <summary>
        /// Brings the local player back: at its spawn beacon when one is ready, else at a spawn
        /// point away from the enemy; full health, full guns (the loadout's, primary in hand),
        /// full grenades.
        /// </summary>
        public void RespawnPlayer()
        {
            Player player = LocalPlayer;

            Vector3 position;
            Quaternion rotation;
            FindSpawn(player, out position, out rotation);
            player.LocalPosition = position;
            player.LocalRotation = rotation;
            player.PlayerPhysics.WorldVelocity = Vector3.Zero;

            PlayerHealth = 1f;
            _timeSinceDamage = HealthRegenDelay;
            _hitFromGamerIds.Clear();
            _innaccuracyMultiplier = 0f;

            _rocketActive = false;
            _rocketPending = false;
            _carriedGuns[0] = _playersGuns[0];
            _carriedGuns[1] = _playersGuns[1];
            _activeGunIndex = 1;
            RefillAmmo();

            _lethalGrenades = GrenadesPerLifeCount;
            _tacticalGrenades = GrenadesPerLifeCount;

            player.Dead = false;
            player.Visible = true;
            player.Avatar.Visible = true;
            player.Equip(ActiveGun);

            _game.CurrentGameState = GameState.Playing;
            _game.SendStateMessage = true;
            _game.SendPointsMessage = true;
        }

        private void FindSpawn(Player player, out Vector3 position, out Quaternion rotation)
        {
            for (int i = 0; i < player.Grenades.Count; i++)
            {
                SpawnPointGrenade beacon = player.Grenades[i] as SpawnPointGrenade;
                if (beacon != null && beacon.SpawnPointReady && beacon.Parent != null)
                {
                    position = beacon.LocalPosition;
                    rotation = player.LocalRotation;
                    _game.PlayerStats.SpawnPointsUsed++;
                    // The beacon is used up.
                    beacon.SendExplodeMessage();
                    return;
                }
            }

            SpawnPoint spawnPoint = _game.GameScreen.GetRandomSpawnPoint();
            if (EnemyNear(spawnPoint.Position, 10f))
            {
                spawnPoint = _game.GameScreen.GetFarthestSpawnPoint();
            }
            position = spawnPoint.Position;
            rotation = spawnPoint.Rotation;
        }

        private bool EnemyNear(Vector3 position, float distance)
        {
            NetworkSession session = _game.CurrentNetworkSession;
            if (session == null)
            {
                return false;
            }
            for (int i = 0; i < session.AllGamers.Count; i++)
            {
                Player player = session.AllGamers[i].Tag as Player;
                if (player != null && !player.IsLocal && !player.Dead && player.Team != LocalPlayer.Team &&
                    Vector3.Distance(player.LocalPosition, position) < distance)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Points and rounds
        /// <summary>
        /// Points for the local player: added to the round's score and to the stats' game and
        /// high-score points, shown as a pop-up; a promotion is announced.
        /// </summary>
        public void PointsEarned(int points, string text)
        {
            RankLevels previousRank = RankManager.LocalPlayerRank;

            LocalPlayer.Points += points;
            _game.PlayerStats.TotalGamePoints += points;
            _game.PlayerStats.HighScoresListPoints += points;
            _game.SendPointsMessage = true;

            string popup = "+" + points;
            if (!string.IsNullOrEmpty(text))
            {
                popup = text + " " + popup;
            }
            _popups.Add(new TimedText(popup, Color.White, PopupTime));

            if (RankManager.LocalPlayerRank != previousRank)
            {
                UnlockedNextRank();
            }
        }

        /// <summary>
        /// The local player reached a new rank.
        /// </summary>
        public void UnlockedNextRank()
        {
            ShowMessage("Promoted: " + RankManager.RankString(RankManager.LocalPlayerRank), AWColors.MenuBurntOrange);
            SoundManager.Instance.PlayInstance("RankUp");
            // The rank goes out with the points.
            _game.SendPointsMessage = true;
        }

        /// <summary>
        /// An award was unlocked.
        /// </summary>
        public void DisplayAcheivement(AchievementManager<AWPlayerStats>.Achievement achievement)
        {
            string text = "Award: " + achievement.Name;
            AWAchievement award = achievement as AWAchievement;
            if (award != null)
            {
                text += " +" + award.Points;
            }
            ShowMessage(text, AWColors.MenuBurntOrange);
            SoundManager.Instance.PlayInstance("Achievement");
        }

        /// <summary>
        /// A round begins: the round's score and counters start from nothing.
        /// </summary>
        public void StartRound()
        {
            Player player = LocalPlayer;
            player.Points = 0;
            player.Kills = 0;
            player.Deaths = 0;
            player.Assists = 0;

            MeleeInARowKills = 0;
            SingleGrenadeKills = 0;
            OpponentsFlashedAtOnce = 0;
            killStreakManager.Reset();

            UAVTimer.Update(UAVTime);
            AdvRadarTimer.Update(AdvRadarTime);
            ECMGrenadeTimer = new OneShotTimer(TimeSpan.Zero);

            _hitFromGamerIds.Clear();
            _popups.Clear();
            _messages.Clear();

            _game.SendPointsMessage = true;
        }

        /// <summary>
        /// The round is over: the review begins, the match goes into the stats (played, won or
        /// lost, placing, best score), the scoreboard comes up and the stats are saved.
        /// </summary>
        public void EndRound()
        {
            _game.CurrentGameState = GameState.Review;

            Player local = LocalPlayer;
            AWPlayerStats stats = _game.PlayerStats;

            int place = 1;
            int teamPoints = 0;
            int otherTeamPoints = 0;
            NetworkSession session = _game.CurrentNetworkSession;
            if (session != null)
            {
                for (int i = 0; i < session.AllGamers.Count; i++)
                {
                    Player player = session.AllGamers[i].Tag as Player;
                    if (player == null)
                    {
                        continue;
                    }
                    if (player != local && player.Points > local.Points)
                    {
                        place++;
                    }
                    if (player.Team == local.Team)
                    {
                        teamPoints += player.Points;
                    }
                    else
                    {
                        otherTeamPoints += player.Points;
                    }
                }
            }

            stats.GamesPLayed++;
            bool won = _game.GameMode == GameMode.TeamDeathmatch ? teamPoints > otherTeamPoints : place == 1;
            if (won)
            {
                stats.GamesWon++;
            }
            else
            {
                stats.GamesLost++;
            }
            if (place == 1)
            {
                stats.PlacedFirst++;
            }
            if (place <= 3)
            {
                stats.PlaceTop3 = true;
            }
            if (local.Points > stats.HighestMatchPoints)
            {
                stats.HighestMatchPoints = local.Points;
            }

            if (!local.Dead)
            {
                EndLife();
            }

            _game.GameScreen.ShowSummaryScreen();
            _game.SaveData();
        }
        #endregion

        #region Radar
        /// <summary>
        /// Runs the UAV, advanced UAV and ECM jamming timers.
        /// </summary>
        public void UpdateRadar(TimeSpan elapsed)
        {
            if (!UAVTimer.Expired)
            {
                UAVTimer.Update(elapsed);
            }
            if (!AdvRadarTimer.Expired)
            {
                AdvRadarTimer.Update(elapsed);
            }
            if (!ECMGrenadeTimer.Expired)
            {
                ECMGrenadeTimer.Update(elapsed);
            }
        }
        #endregion

        #region Messages
        /// <summary>
        /// Shows a line of news (award, promotion, tagstreak) at the top of the screen.
        /// </summary>
        internal void ShowMessage(string text)
        {
            ShowMessage(text, Color.White);
        }

        private void ShowMessage(string text, Color color)
        {
            _messages.Add(new TimedText(text, color, MessageTime));
        }
        #endregion

        #region Input and update
        /// <summary>
        /// The HUD is the top screen: the controller plays the match.
        /// </summary>
        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            AWControllerMapping mapping = _game._controllerMapping;
            Player player = LocalPlayer;
            _inputThisFrame = true;

            if (mapping.Pause.Pressed)
            {
                StopPlayer();
                _game.GameScreen.ShowInGameMenu();
                return;
            }
            if (mapping.Scoreboard.Pressed)
            {
                _game.GameScreen.ShowSummaryScreen();
            }

            if (player.Dead)
            {
                // Only runs the death animation.
                player.ProcessInput(mapping, gameTime);
                return;
            }
            if (_game.CurrentGameState != GameState.Playing)
            {
                StopPlayer();
                return;
            }

            _moveAmount = Math.Min(1f, mapping.Movement.Length());

            if (mapping.Sprint.Pressed && mapping.Movement.Y > 0.5f && !player.Shouldering)
            {
                player.Sprint = true;
            }
            // Looking, moving and jumping.
            player.ProcessInput(mapping, gameTime);

            bool busy = player.PlayGrenadeAnim || player.PlayMeleeAnim;
            if (!busy)
            {
                // Shooting, reloading, shouldering, the bolt.
                ActiveGun.ProcessInput(this, mapping);
            }
            else
            {
                player.Shouldering = false;
                player.UsingGun = false;
            }
            if (player.UsingGun || player.Shouldering)
            {
                player.Sprint = false;
            }

            if (mapping.SwitchGun.Pressed && !player.SwitchGuns && !busy)
            {
                StartSwitchingGuns();
            }

            if (!busy && !player.SwitchGuns)
            {
                if (mapping.Melee.Pressed)
                {
                    Melee();
                }
                else if (mapping.LethalGrenade.Pressed && _lethalGrenades > 0)
                {
                    StartGrenade(true);
                }
                else if (mapping.TacticalGrenade.Pressed && _tacticalGrenades > 0)
                {
                    StartGrenade(false);
                }
            }

            // Letting go of the grenade's button throws it.
            if (player.PlayGrenadeAnim && !player.ReadyToThrowGrenade)
            {
                ControllerButtonBinding button = _isThrowingLethalGrenade ? mapping.LethalGrenade : mapping.TacticalGrenade;
                if (!button.Held)
                {
                    player.ReadyToThrowGrenade = true;
                    _game.SendStateMessage = true;
                }
            }

            if (mapping.KillStreak.Pressed)
            {
                killStreakManager.UseKillStreak();
            }
        }

        /// <summary>
        /// No input reaches the living player this frame (a screen is over the HUD): it stands
        /// still with its gun down.
        /// </summary>
        private void StopPlayer()
        {
            Player player = LocalPlayer;
            if (player.Dead)
            {
                return;
            }
            player.Shouldering = false;
            player.UsingGun = false;
            player.Sprint = false;
            _moveAmount = 0f;
            player.UpdateAnimation(0f, 0f, player.TorsoPitch, player._playerMode);
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            Player player = LocalPlayer;
            TimeSpan elapsed = gameTime.ElapsedGameTime;
            float seconds = (float)elapsed.TotalSeconds;

            if (!_inputThisFrame)
            {
                if (player.Dead)
                {
                    player.ProcessInput(_game._controllerMapping, gameTime);
                }
                else
                {
                    StopPlayer();
                }
            }
            _inputThisFrame = false;

            UpdateRadar(elapsed);
            killStreakManager.Update(elapsed);
            ActiveGun.Update(gameTime);

            if (_game.CurrentGameState == GameState.Playing || _game.CurrentGameState == GameState.ReadyToRespawn)
            {
                _game.PlayerStats.PlayTime += elapsed;
            }

            if (!player.Dead)
            {
                // Health comes back a while after the last hit.
                if (_timeSinceDamage < HealthRegenDelay)
                {
                    _timeSinceDamage += elapsed;
                }
                else if (_playerHealth < 1f)
                {
                    PlayerHealth = _playerHealth + HealthRegenRate * seconds;
                }

                // The spread settles toward what moving (or being in the air) leaves.
                float target = player.InContact ? 0.5f * _moveAmount : 1f;
                _innaccuracyMultiplier = target + (_innaccuracyMultiplier - target) * (float)Math.Exp(-ActiveGun.InnaccuracySpeed * seconds);
                _crosshairSizeMultiplier = (player.Perk == Perks.SteadyAim ? 0.65f : 1f) * (player.InContact ? 1f : 1.5f);

                // A thrown grenade is no longer waiting to be thrown.
                if (!player.PlayGrenadeAnim && player.ReadyToThrowGrenade)
                {
                    player.ReadyToThrowGrenade = false;
                }

                // The RPG is put away once its rockets are spent.
                if (_rocketActive && !player.SwitchGuns && !player.Reloading &&
                    _rocketLauncher.RoundsInClip == 0 && _rocketLauncher.AmmoCount == 0)
                {
                    StartSwitchingGuns();
                }
            }

            SendStateOnChange(player);

            _hitIndicatorTimer.Update(elapsed);
            _damageIndicatorTimer.Update(elapsed);
            for (int i = _popups.Count - 1; i >= 0; i--)
            {
                _popups[i].Timer.Update(elapsed);
                if (_popups[i].Timer.Expired)
                {
                    _popups.RemoveAt(i);
                }
            }
            if (_messages.Count > 0)
            {
                _messages[0].Timer.Update(elapsed);
                if (_messages[0].Timer.Expired)
                {
                    _messages.RemoveAt(0);
                }
            }

            base.OnUpdate(game, gameTime);
        }

        /// <summary>
        /// The other machines see the local player's state flags (animations, switching,
        /// reloading, shield, visibility) through a state message whenever one of them changes,
        /// including when the player's animations clear them.
        /// </summary>
        private void SendStateOnChange(Player player)
        {
            int flags = 0;
            if (player.Visible) flags |= 1;
            if (player.PlayGrenadeAnim) flags |= 1 << 1;
            if (player.PlayMeleeAnim) flags |= 1 << 2;
            if (player.SwitchGuns) flags |= 1 << 3;
            if (player.Reloading) flags |= 1 << 4;
            if (player.Shielded) flags |= 1 << 5;
            if (player.ReadyToThrowGrenade) flags |= 1 << 6;
            if (player.BoltGun) flags |= 1 << 7;

            if (flags != _lastStateFlags)
            {
                _lastStateFlags = flags;
                _game.SendStateMessage = true;
            }
        }
        #endregion

        #region Draw
        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Viewport viewport = device.Viewport;
            Rectangle safe = viewport.TitleSafeArea;
            Vector2 center = new Vector2(viewport.Width / 2f, viewport.Height / 2f);
            Player player = LocalPlayer;
            bool alive = !player.Dead;

            spriteBatch.Begin();

            if (alive)
            {
                if (player.ShoulderedAnimationPlaying && ActiveGun is Sniper)
                {
                    DrawScope(spriteBatch, viewport);
                }
                else if (!player.Shouldering)
                {
                    DrawCrosshair(spriteBatch, viewport, center);
                }
                DrawHitIndicator(spriteBatch, center);
                DrawDamageIndicator(spriteBatch, player, center);
            }

            DrawRadar(spriteBatch, safe);
            DrawScore(spriteBatch, safe);

            if (alive)
            {
                DrawHealth(spriteBatch, player, safe);
                DrawAmmoAndGrenades(spriteBatch, safe);
            }

            DrawKillStreaks(spriteBatch, safe);
            DrawPopups(spriteBatch, center);
            DrawMessages(spriteBatch, safe);

            spriteBatch.End();

            base.OnDraw(device, spriteBatch, gameTime);
        }

        private void DrawRectangle(SpriteBatch spriteBatch, Rectangle rectangle, Color color)
        {
            spriteBatch.Draw(_game.DummyTexture, rectangle, color);
        }

        private void DrawText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color)
        {
            DrawingTools.DrawOutlinedText(spriteBatch, font, text, position, color, Color.Black * (color.A / 255f), 1);
        }

        private void DrawCentredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color)
        {
            Vector2 size = font.MeasureString(text);
            DrawText(spriteBatch, font, text, position - new Vector2(size.X / 2f, 0f), color);
        }

        /// <summary>
        /// Four ticks around the centre, as far out as the spread the next shot would have.
        /// </summary>
        private void DrawCrosshair(SpriteBatch spriteBatch, Viewport viewport, Vector2 center)
        {
            float fieldOfView = LocalPlayer.FPSCamera.FieldOfView.Radians;
            float radius = (float)(Math.Tan(CurrentSpread().Radians) / Math.Tan(fieldOfView / 2f) * viewport.Height / 2f);
            radius = MathHelper.Clamp(radius, 4f, 200f);

            const int length = 10;
            const int width = 2;
            int x = (int)center.X;
            int y = (int)center.Y;
            int r = (int)radius;
            Color color = Color.White * 0.8f;

            DrawRectangle(spriteBatch, new Rectangle(x - r - length, y - width / 2, length, width), color);
            DrawRectangle(spriteBatch, new Rectangle(x + r, y - width / 2, length, width), color);
            DrawRectangle(spriteBatch, new Rectangle(x - width / 2, y - r - length, width, length), color);
            DrawRectangle(spriteBatch, new Rectangle(x - width / 2, y + r, width, length), color);
        }

        private void DrawScope(SpriteBatch spriteBatch, Viewport viewport)
        {
            int size = viewport.Height;
            int left = (viewport.Width - size) / 2;
            spriteBatch.Draw(_game.sniperScope, new Rectangle(left, 0, size, size), Color.White);
            DrawRectangle(spriteBatch, new Rectangle(0, 0, left, size), Color.Black);
            DrawRectangle(spriteBatch, new Rectangle(left + size, 0, viewport.Width - left - size, size), Color.Black);
        }

        /// <summary>
        /// The hit marker: four short diagonal strokes around the centre.
        /// </summary>
        private void DrawHitIndicator(SpriteBatch spriteBatch, Vector2 center)
        {
            if (_hitIndicatorTimer.Expired)
            {
                return;
            }
            Color color = Color.White * (1f - _hitIndicatorTimer.PercentComplete);
            for (int i = 0; i < 4; i++)
            {
                float angle = MathHelper.PiOver4 + i * MathHelper.PiOver2;
                Vector2 position = center + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 14f;
                spriteBatch.Draw(_game.DummyTexture, position, null, color, angle, new Vector2(0.5f, 0.5f),
                    new Vector2(10f, 2f), SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// A red bar around the centre on the side the last damage came from.
        /// </summary>
        private void DrawDamageIndicator(SpriteBatch spriteBatch, Player player, Vector2 center)
        {
            if (_damageIndicatorTimer.Expired)
            {
                return;
            }
            Vector3 offset = Vector3.TransformNormal(_damageSource - player.LocalPosition, player.WorldToLocal);
            if (offset.X * offset.X + offset.Z * offset.Z < 0.0001f)
            {
                return;
            }
            // 0 ahead, growing clockwise.
            float angle = (float)Math.Atan2(offset.X, -offset.Z);
            Vector2 direction = new Vector2((float)Math.Sin(angle), -(float)Math.Cos(angle));
            Color color = Color.Red * (1f - _damageIndicatorTimer.PercentComplete);
            spriteBatch.Draw(_game.DummyTexture, center + direction * 120f, null, color, angle, new Vector2(0.5f, 0.5f),
                new Vector2(60f, 6f), SpriteEffects.None, 0f);
        }

        /// <summary>
        /// The radar (GameScreen renders it into its minimap target) in the top left corner.
        /// </summary>
        private void DrawRadar(SpriteBatch spriteBatch, Rectangle safe)
        {
            RenderTarget2D minimap = _game.GameScreen._minimapTarget;
            if (minimap == null)
            {
                return;
            }
            Rectangle area = new Rectangle(safe.Left, safe.Top, minimap.Width, minimap.Height);
            spriteBatch.Draw(minimap, area, Color.White);

            SpriteFont font = _game._smallFont;
            Vector2 below = new Vector2(area.Left, area.Bottom + 2);
            if (!ECMGrenadeTimer.Expired)
            {
                DrawCentredText(spriteBatch, font, "JAMMED", new Vector2(area.Center.X, area.Center.Y - font.LineSpacing / 2), Color.Red);
            }
            else if (AdvRadarEnabled)
            {
                DrawText(spriteBatch, font, "Advanced UAV", below, AWColors.HUDBlueGray);
            }
            else if (UAVenabled)
            {
                DrawText(spriteBatch, font, "UAV", below, AWColors.HUDBlueGray);
            }
        }

        /// <summary>
        /// Round time left at the top, points and rank at the top right.
        /// </summary>
        private void DrawScore(SpriteBatch spriteBatch, Rectangle safe)
        {
            SpriteFont font = _game._medFont;

            if (_game.CurrentGameState == GameState.Playing || _game.CurrentGameState == GameState.ReadyToRespawn)
            {
                TimeSpan left = _game.GameTimeLeft;
                if (left < TimeSpan.Zero)
                {
                    left = TimeSpan.Zero;
                }
                string time = string.Format("{0}:{1:00}", (int)left.TotalMinutes, left.Seconds);
                DrawCentredText(spriteBatch, font, time, new Vector2(safe.Center.X, safe.Top), Color.White);
            }

            string points = "Points " + LocalPlayer.Points;
            string rank = RankManager.RankString(RankManager.LocalPlayerRank);
            DrawText(spriteBatch, font, points, new Vector2(safe.Right - font.MeasureString(points).X, safe.Top), Color.White);
            DrawText(spriteBatch, _game._smallFont, rank,
                new Vector2(safe.Right - _game._smallFont.MeasureString(rank).X, safe.Top + font.LineSpacing), AWColors.HUDBlueGray);
        }

        /// <summary>
        /// Health bar at the bottom left, the armour over it, the shield noted above it.
        /// </summary>
        private void DrawHealth(SpriteBatch spriteBatch, Player player, Rectangle safe)
        {
            const int width = 220;
            const int height = 14;
            Rectangle bar = new Rectangle(safe.Left, safe.Bottom - height, width, height);

            DrawRectangle(spriteBatch, new Rectangle(bar.X - 2, bar.Y - 2, bar.Width + 4, bar.Height + 4), Color.Black * 0.6f);
            Color health = Color.Lerp(Color.Red, Color.LimeGreen, _playerHealth);
            DrawRectangle(spriteBatch, new Rectangle(bar.X, bar.Y, (int)(width * _playerHealth), height), health);

            float armor = MathHelper.Clamp(killStreakManager.Armor / KillStreakManager.ArmorAmount, 0f, 1f);
            if (armor > 0f)
            {
                DrawRectangle(spriteBatch, new Rectangle(bar.X, bar.Y, (int)(width * armor), height / 3), Color.CornflowerBlue);
            }

            if (player.Shielded)
            {
                DrawText(spriteBatch, _game._smallFont, "Shield", new Vector2(bar.X, bar.Y - _game._smallFont.LineSpacing - 2), Color.LightGreen);
            }
        }

        /// <summary>
        /// The gun (its HUD picture, name, clip and reserve) and the grenades left, bottom right.
        /// </summary>
        private void DrawAmmoAndGrenades(SpriteBatch spriteBatch, Rectangle safe)
        {
            GunClass gun = ActiveGun;
            SpriteFont font = _game._medFont;
            SpriteFont small = _game._smallFont;
            float y = safe.Bottom - font.LineSpacing;

            string ammo = gun.RoundsInClip + " / " + gun.AmmoCount;
            DrawText(spriteBatch, font, ammo, new Vector2(safe.Right - font.MeasureString(ammo).X, y), Color.White);
            y -= small.LineSpacing;
            DrawText(spriteBatch, small, gun.GunName, new Vector2(safe.Right - small.MeasureString(gun.GunName).X, y), AWColors.HUDBlueGray);

            if (gun.HUDsprite != null)
            {
                y -= gun.HUDsprite.Height;
                spriteBatch.Draw(gun.HUDsprite, new Vector2(safe.Right - gun.HUDsprite.Width, y), Color.White);
            }

            // Grenades: lethal then tactical, to the left of the ammo.
            const int icon = 32;
            float x = safe.Right - 260;
            float iconY = safe.Bottom - icon;
            x = DrawGrenadeCount(spriteBatch, _game.PlayerStats.LethalGrenade, _lethalGrenades, x, iconY, icon);
            DrawGrenadeCount(spriteBatch, _game.PlayerStats.TacticalGrenade, _tacticalGrenades, x, iconY, icon);
        }

        private float DrawGrenadeCount(SpriteBatch spriteBatch, GrenadeTypes type, int count, float x, float y, int icon)
        {
            Sprite sprite = Grenade.Sprites[(int)type];
            Color color = count > 0 ? Color.White : Color.White * 0.3f;
            if (sprite != null)
            {
                spriteBatch.Draw(sprite, new Rectangle((int)x, (int)y, icon, icon), color);
            }
            DrawText(spriteBatch, _game._smallFont, "x" + count, new Vector2(x + icon + 2, y + 4), color);
            return x + icon + 40;
        }

        /// <summary>
        /// Tags this life and the tagstreak ready to use, bottom centre.
        /// </summary>
        private void DrawKillStreaks(SpriteBatch spriteBatch, Rectangle safe)
        {
            SpriteFont font = _game._smallFont;
            float y = safe.Bottom - font.LineSpacing;

            KillStreaks? next = killStreakManager.NextKillStreak;
            if (next.HasValue)
            {
                string ready = KillStreaksMenu.KillStreakName(next.Value) + " Ready";
                if (killStreakManager.AvailableCount > 1)
                {
                    ready += " (+" + (killStreakManager.AvailableCount - 1) + ")";
                }
                DrawCentredText(spriteBatch, font, ready, new Vector2(safe.Center.X, y), AWColors.MenuBurntOrange);
                y -= font.LineSpacing;
            }

            if (!LocalPlayer.Dead && _game.PlayerStats.KillstreaksList.Count > 0)
            {
                DrawCentredText(spriteBatch, font, "Tags " + killStreakManager.KillsThisLife, new Vector2(safe.Center.X, y), AWColors.HUDBlueGray);
            }
        }

        /// <summary>
        /// Points just earned, rising and fading below the crosshair.
        /// </summary>
        private void DrawPopups(SpriteBatch spriteBatch, Vector2 center)
        {
            SpriteFont font = _game._medFont;
            for (int i = 0; i < _popups.Count; i++)
            {
                float progress = _popups[i].Timer.PercentComplete;
                Vector2 position = center + new Vector2(0f, 50f + i * font.LineSpacing - 30f * progress);
                DrawCentredText(spriteBatch, font, _popups[i].Text, position, _popups[i].Color * (1f - progress));
            }
        }

        /// <summary>
        /// The oldest waiting message (award, promotion, tagstreak) under the round time.
        /// </summary>
        private void DrawMessages(SpriteBatch spriteBatch, Rectangle safe)
        {
            if (_messages.Count == 0)
            {
                return;
            }
            TimedText message = _messages[0];
            float alpha = Math.Min(1f, (1f - message.Timer.PercentComplete) * 4f);
            DrawCentredText(spriteBatch, _game._largeFont, message.Text, new Vector2(safe.Center.X, safe.Top + 60), message.Color * alpha);
        }
        #endregion
    }
}
