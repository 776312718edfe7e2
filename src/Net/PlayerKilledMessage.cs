/*
 * Network message announcing a player's death: the byte IDs of the gamers who hit them, the
 * weapon, and whether a reflected shot did it. Send fills an instance from GetSendInstance and
 * passes it to DoSend from the local gamer. SendData and RecieveData must keep the same field
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Points;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class PlayerKilledMessage : Message
    {
        public List<byte> HitFromGamerIDs;
        public AllWeaponTypes KilledByWeapon;
        public bool KilledByReflectiveShot = false;

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        private PlayerKilledMessage()
        {
        }


        public static void Send(LocalNetworkGamer from, List<byte> hitFromGamers, AllWeaponTypes weapon, bool killedByReflectiveShot)
        {
            PlayerKilledMessage message = GetSendInstance<PlayerKilledMessage>();
            // The caller's list is stored by reference, not copied.
            message.HitFromGamerIDs = hitFromGamers;
            message.KilledByWeapon = weapon;
            message.KilledByReflectiveShot = killedByReflectiveShot;
            message.DoSend(from); 
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // Layout is one count byte, that many gamer ID bytes, a weapon byte, then a bool; two
            // hitters make five bytes in all.
            byte count = reader.ReadByte();
            HitFromGamerIDs = new List<byte>();
            for (int i = 0; i < count; i++)
            {
                HitFromGamerIDs.Add(reader.ReadByte());
            }
            KilledByWeapon = (AllWeaponTypes)reader.ReadByte();
            KilledByReflectiveShot = reader.ReadBoolean();
        }

        protected override void SendData(BinaryWriter writer)
        {
            // The count is cast to a byte, so the reader's loop matches the written IDs only for
            // lists of at most 255 entries.
            writer.Write((byte)HitFromGamerIDs.Count);
            for (int i = 0; i < HitFromGamerIDs.Count; i++)
            {
                writer.Write(HitFromGamerIDs[i]);
            }
            writer.Write((byte)KilledByWeapon);
            writer.Write(KilledByReflectiveShot);
        }
    }
}
