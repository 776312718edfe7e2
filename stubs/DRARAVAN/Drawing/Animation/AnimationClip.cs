// Stand-in for the absent DRARAVAN engine's AnimationClip (content type): a named clip of known length, without bone tracks.
using System;

namespace DRARAVAN.Drawing.Animation
{
    /// <summary>
    /// A named animation clip. Only its length matters to the stand-in: there are no bone tracks
    /// because the avatar renderer stand-in poses nothing.
    /// </summary>
    public class AnimationClip
    {
        private readonly string _name;
        private readonly TimeSpan _duration;

        public AnimationClip(string name, TimeSpan duration)
        {
            _name = name;
            _duration = duration;
        }

        /// <summary>Gets the clip's name.</summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>Gets the clip's length at speed 1.</summary>
        public TimeSpan Duration
        {
            get { return _duration; }
        }
    }
}
