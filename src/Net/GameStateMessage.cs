/*
 * Synchronizes round state between machines over a reliable, in-order channel with Echo turned
 * off. Send captures the current GameState and a remaining time, taken from the game clock while
 * Playing or ReadyToRespawn and from the summary screen's timer otherwise. The state travels as a
 * byte and the time as float seconds. On the receiving side, ApplyStateChanges moves the local
 * game into the matching phase and restarts the right timer from the received time.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class GameStateMessage : Message
    {
        GameState StateID;
        TimeSpan _timeLeft;

         private GameStateMessage()
        {

        }

        public override bool Echo
        {
            get { return false; }
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        public static void Send(LocalNetworkGamer from)
        {
            GameStateMessage gsm = Message.GetSendInstance<GameStateMessage>();

            gsm.StateID = AvatarWarfareGame.Instance.CurrentGameState;
            if (AvatarWarfareGame.Instance.CurrentGameState == GameState.Playing ||
                AvatarWarfareGame.Instance.CurrentGameState == GameState.ReadyToRespawn)
            {
                gsm._timeLeft = AvatarWarfareGame.Instance.GameTimeLeft;
            }
            else
            {
                gsm._timeLeft = AvatarWarfareGame.Instance.GameScreen.SummaryScreen.TimeLeft;
            }

            gsm.DoSend(from);
        }

        public void ApplyStateChanges(AvatarWarfareGame game)
        {
            // Without a game screen and HUD the message is dropped, not queued.
            if (game.GameScreen == null  || game.GameScreen.HUD == null)
                return;

            // Review ends the round on the HUD only on the transition, but always restarts the
            // summary timer so both sides count down together.
            if (this.StateID == GameState.Review)
            {
                if (game.CurrentGameState != GameState.Review)
                {
                    game.GameScreen.HUD.EndRound();
                }

                game.GameScreen.SummaryScreen.Timer = new Timers.OneShotTimer(this._timeLeft);

            }
            else
            {
                // A started game that is not already Playing starts the round and respawns the
                // player; an unstarted game starts the HUD round and waits in ReadyToRespawn.
                if (game.GameStarted)
                {
                    if (game.CurrentGameState != GameState.Playing)
                    {
                        game.GameScreen.HUD.StartRound();
                        game.GameScreen.HUD.RespawnPlayer();
                    }
                }
                else
                {
                    if (game.GameScreen != null)
                    {
                        game.GameScreen.HUD.StartRound();
                    }
                    game.CurrentGameState = GameState.ReadyToRespawn;
                }


                game.GameTimeTimer = new Timers.OneShotTimer(this._timeLeft);
            }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            StateID = (GameState)reader.ReadByte();
            _timeLeft = TimeSpan.FromSeconds(reader.ReadSingle());
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte)StateID);
            // Time goes as single-precision seconds, so 90.5 s arrives exactly, but ticks finer
            // than float precision are lost.
            writer.Write((float)_timeLeft.TotalSeconds);
        }
    }
}
