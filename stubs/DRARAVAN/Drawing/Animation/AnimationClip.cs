// Stand-in for the absent DRARAVAN engine's AnimationClip (content type): a clip of known length, without bone tracks.
using System;

namespace DRARAVAN.Drawing.Animation
{
    /// <summary>
    /// An animation clip. Only its length matters to the stand-in: there are no bone tracks
    /// because the avatar renderer stand-in poses nothing.
    /// </summary>
    public class AnimationClip
    {
        private readonly TimeSpan _duration;

        public AnimationClip(TimeSpan duration)
        {
            _duration = duration;
        }

        /// <summary>Gets the clip's length at speed 1.</summary>
        public TimeSpan Duration
        {
            get { return _duration; }
        }
    }
}
