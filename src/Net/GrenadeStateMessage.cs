/*
 * Carries one grenade's ID, state, position, velocity, type and cook time between players, and is
 * delivered reliably. Send fills a reused instance from GetSendInstance and hands it to DoSend.
 * SendData writes the fields in a fixed order and width, and RecieveData must read them back in
 * exactly that order and width.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.IO;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;

namespace DRARAVAN.AvatarWarfare.Net
{
    class GrenadeStateMessage : AWMessage
    {
        public int ID;
        public GrenadeState State;
        public Vector3 Location;
        public Vector3 Velocity;
        public GrenadeTypes Type;
        public TimeSpan CookTime;

        /// <summary>
        /// Private, so instances come only through GetSendInstance.
        /// </summary>
        GrenadeStateMessage() 
        {
        }

        public static void Send(LocalNetworkGamer from, int id, Vector3 location, Vector3 velocity, GrenadeState state, GrenadeTypes type, TimeSpan cookTime)
        {
            GrenadeStateMessage msg = GetSendInstance<GrenadeStateMessage>();
            msg.ID = id;
            msg.State = state;
            msg.Location = location;
            msg.Velocity = velocity;
            msg.Type = type;
            msg.CookTime = cookTime;

            msg.DoSend(from);
        }

        public override MessageTypes MessageType{get { return MessageTypes.PlayerUpdate; }}
        protected override SendDataOptions SendDataOptions { get { return SendDataOptions.Reliable;}}
        
        protected override void RecieveData(BinaryReader reader)
        {
            // ID travels as a single byte, so only 0–255 round-trip unchanged; an ID of 300
            // arrives as 44.
            ID = reader.ReadByte();
            State = (GrenadeState) reader.ReadByte();
            Location = reader.ReadVector3();
            Velocity = reader.ReadVector3();
            Type = (GrenadeTypes) reader.ReadByte();
            // Cook time travels as float seconds, so precision finer than a float can hold is lost
            // on the way.
            CookTime = TimeSpan.FromSeconds(reader.ReadSingle());
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte) ID);
            writer.Write((byte) State);
            writer.Write(Location);
            writer.Write(Velocity);
            writer.Write((byte) Type);
            writer.Write((float) CookTime.TotalSeconds);
        }


    }
}
