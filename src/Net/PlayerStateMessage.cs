/*
 * Carries a player's animation, weapon and status flags across the network. Send copies them from
 * the local Player, SendData packs them into one 16-bit mask, and RecieveData unpacks them using
 * the same bit positions. Apply then writes them onto the receiving side's Player. Messages go
 * reliable and in order, and Echo is false.
 */
using System;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.Audio;
using DRARAVAN.Timers;
using Microsoft.Xna.Framework;
using DRARAVAN.Drawing;
using Microsoft.Xna.Framework.Audio;

namespace DRARAVAN.AvatarWarfare.Net
{

    class PlayerStateMessage : AWMessage
    {

        /// <summary>
        /// Each public flag mirrors one Player value and maps to one bit in the wire format below.
        /// </summary>
        public bool Visible;
        public bool ThrowingGrenade;
        public bool ThrowLethalGrenade;
        public bool MeleePlaying;
        public bool SwitchingGuns;
        public bool Cloak;
        public bool Reloading;
        public bool Using;
        public bool Shielded;
        public bool Flashed;
        public bool Stunned;

        public bool ReadyToThrowGrenade;

        public bool BoltGun;


        public override bool Echo
        {
            get { return false; }
        }

        private PlayerStateMessage()
        {

        }

        public void Apply(Player player)
        {
            player.Visible = Visible;
            player.Reloading = Reloading;
            player.UsingGun = Using;
            player.IsThrowingLethalGrenade = ThrowLethalGrenade;
            // A grenade is put in the left hand only when the throw flag is set while the player's
            // grenade animation was not yet playing, so a flag that stays true does not add a
            // second grenade.
            if (!player.PlayGrenadeAnim && ThrowingGrenade)
            {
                // Only normal or sticky are chosen here, whatever grenade type the sender holds.
                Grenade grenade = Grenade.Create(player, ThrowLethalGrenade ? GrenadeTypes.Normal : GrenadeTypes.Sticky);
                grenade.InHand = true;
                player.LeftHand.Children.Add(grenade);
                grenade.GrenadePhysics.LocalVelocity = Vector3.Zero;
            }

            player.PlayGrenadeAnim = ThrowingGrenade;
            player.PlayMeleeAnim = MeleePlaying;
            // Only ever sets the flag; a false value leaves any switch already pending.
            if (SwitchingGuns)
            {
                player.SwitchGuns = true;
            }

            // Compares the player's old cloak state with the incoming one before it is overwritten
            // below. Turning off stops the camo sound at once if it is playing; turning on starts
            // a new sound and keeps its cue.
            if (player.Cloak && !Cloak)
            {
                if (player.OpticCamoSoundCue != null)
                {
                    if (player.OpticCamoSoundCue.IsPlaying)
                    {
                        player.OpticCamoSoundCue.Stop(AudioStopOptions.Immediate);
                    }
                }
            }
            else if (!player.Cloak && Cloak)
            {
                player.OpticCamoSoundCue = SoundManager.Instance.PlayInstance("Cammo", player.SoundEmitter);
            }

            player.Cloak = Cloak;

            player.Shielded = Shielded;

            // Only the flag crosses the network, not the remaining time. A new 8-second timer
            // starts when the flag turns on locally; when the flag is off but the timer still
            // runs, it is advanced by 8 seconds, the length such a timer is given here.
            if (Flashed && player.FlashTimer.Expired)
            {
                player.FlashTimer = new OneShotTimer(TimeSpan.FromSeconds(8.0));
            }
            else if (!Flashed && !player.FlashTimer.Expired)
            {
                player.FlashTimer.Update(TimeSpan.FromSeconds(8.0));

            }

            // The concussion timer follows the same rules with the Stunned flag.
            if (Stunned && player.ConcussionTimer.Expired)
            {
                player.ConcussionTimer = new OneShotTimer(TimeSpan.FromSeconds(8.0));
            }
            else if (!Stunned && !player.ConcussionTimer.Expired)
            {
                player.ConcussionTimer.Update(TimeSpan.FromSeconds(8.0));

            }

            player.ReadyToThrowGrenade = ReadyToThrowGrenade;

            player.BoltGun = BoltGun;
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        public static void Send(LocalNetworkGamer from, Player player)
        {
            PlayerStateMessage message = Message.GetSendInstance<PlayerStateMessage>();
            message.Visible = player.Visible;
            message.ThrowingGrenade = player.PlayGrenadeAnim;
            message.MeleePlaying = player.PlayMeleeAnim;
            message.SwitchingGuns = player.SwitchGuns;
            message.Reloading = player.Reloading;
            message.Cloak = player.Cloak;
            message.Using = player.UsingGun;
            message.Shielded = player.Shielded;
            // Flashed and Stunned mean the local timer has not yet expired.
            message.Flashed = !player.FlashTimer.Expired;
            message.Stunned = !player.ConcussionTimer.Expired;
            message.ReadyToThrowGrenade = player.ReadyToThrowGrenade;

            message.BoltGun = player.BoltGun;

            message.ThrowLethalGrenade = player.IsThrowingLethalGrenade;

            message.DoSend(from);
        }

        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }

        protected override void  SendData(BinaryWriter writer)
        {
            // Bits 0 to 12 each hold one flag and bits 13 to 15 stay zero; for example, Using,
            // Cloak and Flashed alone give 1 + 4 + 256 = 261. Any new flag needs the same bit here
            // and in RecieveData.
            UInt16 states = 0;

            if (Using)
            {
                states |= (UInt16)(1);
            }
            if (Visible)
            {
                states |= (UInt16)(1 << 1);
            }

            if (Cloak)
            {
                states |= (UInt16)(1 << 2);
            }

            if (Reloading)
            {
                states |= (UInt16)(1 << 3);
            }

            if (ThrowingGrenade)
            {
                states |= (UInt16)(1 << 4);
            }

            if (MeleePlaying)
            {
                states |= (UInt16)(1 << 5);
            }

            if (SwitchingGuns)
            {
                states |= (UInt16)(1 << 6);
            }

            if (Shielded)
            {
                states |= (UInt16)(1 << 7);
            }

            if (Flashed)
            {
                states |= (UInt16)(1 << 8);
            }

            if (Stunned)
            {
                states |= (UInt16)(1 << 9);
            }

            if (ReadyToThrowGrenade)
            {
                states |= (UInt16)(1 << 10);
            }

            if (BoltGun)
            {
                states |= (UInt16)(1 << 11);
            }

            if (ThrowLethalGrenade)
            {
                states |= (UInt16)(1 << 12);
            }

            writer.Write(states);
        }

        protected override void RecieveData(BinaryReader reader)
        {

            // Must read exactly the one UInt16 that SendData writes, with matching bit positions.
            UInt16 states = reader.ReadUInt16();

            Using = (states & (1 << 0)) != 0;
            Visible = (states & (1 << 1)) != 0;
            Cloak = (states & (1 << 2)) != 0;
            Reloading = (states & (1 << 3)) != 0;
            ThrowingGrenade = (states & (1 << 4)) != 0;
            MeleePlaying = (states & (1 << 5)) != 0;
            SwitchingGuns = (states & (1 << 6)) != 0;
            Shielded = (states & (1 << 7)) != 0;
            Flashed = (states & (1 << 8)) != 0;
            Stunned = (states & (1 << 9)) != 0;
            ReadyToThrowGrenade = (states & (1 << 10)) != 0;
            BoltGun = (states & (1 << 11)) != 0;
            ThrowLethalGrenade = (states & (1 << 12)) != 0;

        }

    }
}
