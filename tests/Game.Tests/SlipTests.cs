/*
 * Checks game rules through direct calls on live objects inside a running match, not through
 * input. PoolSize reads a type's private static "_garbage" list by reflection so tests can compare
 * object pool counts before and after a Create. The other tests build bullets, grenades and
 * players by hand, call collision or explosion methods in order, and check the resulting position
 * or direction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.AttractMode;
using DRARAVAN.AvatarWarfare.Environment;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rules the game once got wrong, each with the case that showed it.
    /// </summary>
    [Collection("Game")]
    public class SlipTests
    {
        readonly GameFixture _fixture;
        readonly AvatarWarfareGame _game;

        public SlipTests(GameFixture fixture)
        {
            _fixture = fixture;
            _game = fixture.Game;
        }

        [Fact]
        public void AnUnlockedSidearmIsKeptWhenAMatchStarts()
        {
            _fixture.ToMainMenu();
            _fixture.OnGame(() =>
            {
                // Redeems the promo code that unlocks the Mag44 before choosing it as the sidearm,
                // so starting a match must keep that choice.
                _game.FrontEnd.RedeemCode(PromoCodeIds.Mag44);
                _game.PlayerStats.Sidearm = GunID.Mag44;
            });
            _fixture.InMatch();
            Assert.Equal(GunID.Mag44, _fixture.OnGame(() => _game.PlayerStats.Sidearm));
        }

        static int PoolSize(System.Type type)
        {
            // Reads the private static field "_garbage" of the given type and returns its count;
            // it throws if the field is missing or null.
            return ((IList)type.GetField("_garbage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count;
        }

        [Fact]
        public void AReusedBulletIsNotPooledTwice()
        {
            _fixture.InMatch();
            _fixture.OnGame(() =>
            {
                Bullet first = Bullet.Create(_game.LocalPlayer, 0, false);
                int bullets = PoolSize(typeof(Bullet));
                // A second Create must hand back the same object and leave the pool count as it
                // was.
                Assert.Same(first, Bullet.Create(_game.LocalPlayer, 0, false));
                Assert.Equal(bullets, PoolSize(typeof(Bullet)));

                AttractBullet attract = AttractBullet.Create(Vector3.Zero, Color.Red);
                int attractBullets = PoolSize(typeof(AttractBullet));
                Assert.Same(attract, AttractBullet.Create(Vector3.Zero, Color.Red));
                Assert.Equal(attractBullets, PoolSize(typeof(AttractBullet)));
            });
        }

        [Fact]
        public void ABulletStopsAtTheFloorBeforeAPlayerBelowIt()
        {
            _fixture.InMatch();
            Vector3 stop = _fixture.OnGame(() =>
            {
                World world = _game.GameScreen._environment;
                Player below = new Player(_game.MyNetworkGamer, AvatarDescription.CreateRandom());
                // Puts a player at y = −3, below the floor, and moves a bullet from y = 2 to y =
                // −4, so its path crosses the floor before it reaches the player.
                below.LocalPosition = new Vector3(0, -3, 0);
                Bullet bullet = Bullet.Create(_game.LocalPlayer, 0, false);
                bullet.SetInitalPosition(new Vector3(0, 2, 0));
                bullet.LocalPosition = new Vector3(0, -4, 0);
                // The world comes first in the list and the player second; the bullet must still
                // stop at the floor, compared to 2 decimal places.
                bullet.ResolveCollsions(new List<Entity> { world, below }, new GameTime());
                return bullet.LocalPosition;
            });
            Assert.Equal(World.GroundLevel, stop.Y, 2);
        }

        [Fact]
        public void AStickyGrenadeOnTheFloorBurstsUpward()
        {
            _fixture.InMatch();
            Vector3 burst = _fixture.OnGame(() =>
            {
                World world = _game.GameScreen._environment;
                Grenade grenade = Grenade.Create(_game.LocalPlayer, GrenadeTypes.Sticky);
                world.Children.Add(grenade);
                grenade.SetInitalPosition(_game.LocalPlayer.LocalPosition + new Vector3(30, 0, 0));
                grenade.GrenadePhysics.LocalVelocity = Vector3.Down;
                // Plane(Vector3.Up, −GroundLevel) holds the points where y − GroundLevel = 0, so
                // the grenade sticks to the floor while moving downward.
                grenade.OnCollisionWith(world, new Plane(Vector3.Up, -World.GroundLevel));
                grenade.Explode();
                Entity burst = null;
                // Takes the last particle emitter among the world's children as the explosion's
                // burst.
                for (int i = 0; i < world.Children.Count; i++)
                {
                    if (world.Children[i] is ParticleEmitter)
                        burst = world.Children[i];
                }
                return burst.LocalToParent.Forward;
            });
            // A forward Y of 1 (to 3 decimal places) means the burst points straight up.
            Assert.Equal(1, burst.Y, 3);
        }
    }
}
