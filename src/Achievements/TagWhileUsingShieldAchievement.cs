/*
 * Unlocks an achievement once the tags-while-shielded stat reaches a target count. The description
 * text stays the same whatever the target is. Progress is given as a clamped fraction and as a
 * cached "(n/target) Tags" message that is rebuilt only when the count changes.
 */
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
	public class TagWhileUsingShieldAchievement : AWAchievement
	{
		private int _tags;

		public TagWhileUsingShieldAchievement( AWAchievementManager manager, int tags, string name, int points )
			: base( manager, name, "Tag Opponent While Using Shield", points )
		{
			_tags = tags;
		}

		protected override bool IsSastified
		{
			get { return PlayerStats.TagsWhileUsingShield >= _tags; }
		}

		public override float ProgressTowardsUnlock
		{
			// Tag count over target, clamped to 0..1; 1 tag of 4 gives 0.25.
			get { return MathHelper.Clamp( (float)PlayerStats.TagsWhileUsingShield / (float)_tags, 0, 1 ); }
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
				int amount = PlayerStats.TagsWhileUsingShield;
				if ( _lastAmount != amount )
				{
					_lastAmount = amount;
					lastString = "(" + amount.ToString() + "/" + _tags.ToString() + ") Tags";
				}

				return lastString;
			}
		}
	}
}
