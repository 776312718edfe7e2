// Stand-in for the absent DRARAVAN engine's LayeredAnimationPlayer: one animation player per channel, all advanced together.
using System;
using DRARAVAN.Avatars;

namespace DRARAVAN.Drawing.Animation
{
    /// <summary>
    /// Animation channels 0 to 6, each playing at most one clip. Clips are found by the names
    /// given to AvatarAnimationManager.RegisterAnimation. There is no pose to blend, so a new
    /// clip takes its channel at once and the blend times are not used.
    /// </summary>
    public class LayeredAnimationPlayer
    {
        private const int ChannelCount = 7;

        private readonly AnimationPlayer[] _channels = new AnimationPlayer[ChannelCount];

        internal LayeredAnimationPlayer()
        {
        }

        /// <summary>
        /// Gets the player on the channel, or null when the channel is empty.
        /// </summary>
        public AnimationPlayer this[int channel]
        {
            get { return _channels[channel]; }
        }

        /// <summary>
        /// Starts the registered animation from its beginning on the channel, looping as
        /// registered, and returns its player.
        /// </summary>
        public AnimationPlayer Play(string name, int channel, TimeSpan blendTime)
        {
            AvatarAnimationManager.RegisteredAnimation animation = AvatarAnimationManager.Instance.GetAnimation(name);
            AnimationPlayer player = new AnimationPlayer(name, animation.Clip, animation.Looping);
            _channels[channel] = player;
            return player;
        }

        /// <summary>
        /// Puts an existing player on the channel, keeping its state.
        /// </summary>
        public void PlayAnimation(int channel, AnimationPlayer player, TimeSpan blendTime)
        {
            _channels[channel] = player;
        }

        /// <summary>
        /// Empties the channel.
        /// </summary>
        public void ClearAnimation(int channel, TimeSpan blendTime)
        {
            _channels[channel] = null;
        }

        /// <summary>
        /// Advances every channel's player by the elapsed time.
        /// </summary>
        public void Update(TimeSpan elapsed)
        {
            for (int i = 0; i < _channels.Length; i++)
            {
                if (_channels[i] != null)
                {
                    _channels[i].Update(elapsed);
                }
            }
        }
    }
}
