/*
 * Unlocks an achievement once the player's games-won stat reaches a target set at construction.
 * The description says "Game" for a target of one and "Games" otherwise. Progress is given both as
 * a clamped fraction and as a cached "(n/target) Games Won" message.
 */
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
	public class GamesWonAchievement : AWAchievement
	{
		private int _gamesWon;

		public GamesWonAchievement( AWAchievementManager manager, int gamesWon, string name, int points )
			: base( manager, name, "Win " + gamesWon + ((gamesWon == 1) ? " Game" : " Games"), points )
		{
			_gamesWon = gamesWon;
		}

		protected override bool IsSastified
		{
			get { return PlayerStats.GamesWon >= _gamesWon; }
		}

		public override float ProgressTowardsUnlock
		{
			// Win count over target, clamped to 0..1; 3 wins of 5 gives 0.6, and 7 of 5 gives 1.
			get { return MathHelper.Clamp( (float)PlayerStats.GamesWon / (float)_gamesWon, 0, 1 ); }
		}

		private string lastString;
		/// <summary>
		/// The -1 start makes the first read of any count of zero or more build the message.
		/// </summary>
		private int _lastAmount = -1;
		public override string ProgressTowardsUnlockMessage
		{
			get 
			{
				int amount = PlayerStats.GamesWon;
				// The message is rebuilt only when the win count has changed since the last read.
				if ( _lastAmount != amount )
				{
					_lastAmount = amount;
					lastString = "(" + amount.ToString() + "/" + _gamesWon.ToString() + ") Games Won";
				}

				return lastString;
			}
		}
	}
}
