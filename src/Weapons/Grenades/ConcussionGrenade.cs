/*
 * Models a grenade that stuns the local player. While it flies it bounces with damping until it
 * slows, then comes to rest. When its two-second life runs out, only the shooter's own machine
 * sends the explode message, and every copy removes itself five seconds later. Explode checks the
 * range and the arena line of sight to the local player, then sets a concussion timer whose length
 * depends on team and distance.
 */
using System;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Timers;
using DRARAVAN.Draw.ParticleSystem;
using DRARAVAN.AvatarWarfare.Weapons.Particles;
using DRARAVAN.AvatarWarfare.Particles;
using DRARAVAN.Audio;
using DRARAVAN.Audio.Xact;
using DRARAVAN.Drawing;
using Vector = DRARAVAN.Drawing.TVector3;
using Plane = Microsoft.Xna.Framework.Plane;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Net;




namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
  public class ConcussionGrenade : Grenade
  {
    public ConcussionGrenade(Player shooter) :
      base(shooter)
    {
      this.GrenadeType = GrenadeTypes.Concussion;
      this.MaxDamageRadius = 20f;
      this.Gravity = new Vector3(0, -10, 0);
      this.MicroGravity = new Vector3(0, -2, 0);
    }

    protected override TimeSpan TotalLifeTime
    {
      get
      {
        return TimeSpan.FromSeconds(2d);
      }
    }

    public override void Update(DRARAVANGame game, GameTime gameTime)
    {
      if (!this.InHand)
      {
        // The detonated flag keeps the message from being sent twice. Lifetime goes negative after
        // zero, so -5 s is five seconds past expiry.
        if ((this._lifeTime <= TimeSpan.Zero) && (this._shooter == AvatarWarfareGame.Instance.LocalPlayer) && (!this.detonated))
          this.SendExplodeMessage();
        else if (this._lifeTime <= -TimeSpan.FromSeconds(5))
          this.RemoveFromParent();
      }
      base.Update(game, gameTime);
    }

    public override void Explode()
    {
      this.LocalRotation = Quaternion.Identity;

      if (!this._game.LocalPlayer.Dead)
      {
        // Aims one unit above the player's position.
        LineF3D line = new LineF3D(this.LocalPosition, this._game.LocalPlayer.LocalPosition + Vector3.UnitY);
        if (line.Length < this.MaxDamageRadius)
        {
          if (!AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion.CollidesWith(line).HasValue)
          {
            float stunSeconds = (this._shooter.Team == this._game.LocalPlayer.Team) ? 4 : 8;

            this._game.LocalPlayer.ConcussionTimer = new OneShotTimer(TimeSpan.FromSeconds(stunSeconds));

            SoundManager.Instance.SetGlobalVarible("Stunned", 1);

            //if we are close but not on him.  could have more to do
            //with occlusion but whatever.
            if (line.Length > 10)
            {
              // Beyond 10 units the stun shrinks linearly to nothing at 20. For example, at 15
              // units with 8 s, lineProp is (20-15)/10*8 = 4, so Update receives 8-4 = 4 s.
              float lineProp = ((20f - line.Length) / 10) * stunSeconds;
              this._game.LocalPlayer.ConcussionTimer.Update(TimeSpan.FromSeconds(
              stunSeconds - lineProp));
            }
            this._game.SendStateMessage = true;
          }
        }
      }
      base.Explode();
    }

    public override void OnCollisionWith(Entity e, Plane collsionPlane)
    {
      if (this.Parent == null)
        return;

      this.explodingPlane = collsionPlane;
      // Reflect off the plane with factor 0.5, put it back at the last position so it is not left
      // inside the surface, and skip collision next frame.
      this.GrenadePhysics.Reflect(collsionPlane.Normal, 0.5f);
      this.LocalPosition = this._lastPosition;
      this._noCollideFrame = true;
      if (this.GrenadePhysics.LocalVelocity.LengthSquared() > 0.5f)
      {
        SoundManager.Instance.PlayInstance("Hit", this.SoundEmitter);
      }
      else
      {
        // It is too slow to bounce, so stop it and clear both gravities so it rests where it hit.
        this.GrenadePhysics.WorldVelocity = Vector3.Zero;
        this.Gravity = Vector3.Zero;
        this.MicroGravity = Vector3.Zero;
      }
    }
  }
}
