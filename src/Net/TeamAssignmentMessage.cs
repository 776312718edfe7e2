/*
 * Carries the host's team split as a list of gamer IDs for team one. Any gamer not on the list is
 * treated as team two. Send builds the list in one of two ways: it alternates through gamers that
 * already have a Player, or it copies each Player's current team. On receipt, RecieveData fills
 * Team1IDs, and AssignTeams then sets each Player's team or queues gamers without a Player for
 * registration on their side.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using DRARAVAN.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class TeamAssignmentMessage : Message
    {
        private TeamAssignmentMessage()
        {
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        public static void Send(LocalNetworkGamer from, GamerCollection<NetworkGamer> AllGamers, bool AssignTeams)
        {
            TeamAssignmentMessage mess = GetSendInstance<TeamAssignmentMessage>();

            mess.Team1IDs = new List<byte>();

            // The toggle advances only for gamers that have a Player. For example, take gamers A,
            // B, C and D where only B lacks a Tag: A goes to team one, B is skipped, C goes to
            // team two and D goes to team one.
            if (AssignTeams)
            {
                bool toggle = true;
                for (int i = 0; i < AllGamers.Count; i++)
                {
                    NetworkGamer gamer = AllGamers[i];
                    if (gamer.Tag != null)
                    {
                        if (toggle)
                            mess.Team1IDs.Add(gamer.Id);

                        toggle = !toggle;
                    }
                }
            }
            else
            {
                // Gamers without a Player are never added in either branch, so on the receiving
                // end they always fall into the team-two registration list.
                for (int i = 0; i < AllGamers.Count; i++)
                {
                    NetworkGamer gamer = AllGamers[i];
                    if (gamer.Tag != null)
                    {
                        Player player = (Player)gamer.Tag;
                        if (player.Team == Team.One)
                            mess.Team1IDs.Add(gamer.Id);
                    }
                }
            }

            mess.DoSend(from);
        }

        public List<byte> Team1IDs;//master sends list of id's of gamers on team one

        //goes throug all the gamers and assigns the teams
        public void AssignTeams(GamerCollection<NetworkGamer> AllGamers)
        {
            //gamers without a player yet are queued for registration on their team
            for (int i = 0; i < AllGamers.Count; i++)
            {
                NetworkGamer gamer = AllGamers[i];
                if (gamer.Tag != null)
                {
                    Player player = (Player)gamer.Tag;
                    if (this.Team1IDs.Contains(gamer.Id))
                    {
                        player.Team = Team.One;
                    }
                    else
                    {
                        player.Team = Team.Two;
                    }
                }
                else
                {
                    if (this.Team1IDs.Contains(gamer.Id))
                    {
                        AvatarWarfareGame.Instance.Team1GamersToRegister.Add(gamer);
                    }
                    else
                    {
                        AvatarWarfareGame.Instance.Team2GamersToRegister.Add(gamer);
                    }

                }

            }


        }

        protected override void RecieveData(BinaryReader reader)
        {
            this.Team1IDs = new List<byte>();
            // The wire format is a single count byte followed by one byte per gamer ID, matching
            // SendData.
            byte count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                this.Team1IDs.Add(reader.ReadByte());
            }
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte)this.Team1IDs.Count);
            for (int i = 0; i < Team1IDs.Count; i++)
            {
                writer.Write(Team1IDs[i]);
            }
        }
    }


}
