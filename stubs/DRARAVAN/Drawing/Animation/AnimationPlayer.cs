// Stand-in for the absent DRARAVAN engine's AnimationPlayer: plays one clip in real time (speed, looping, ping-pong, reverse, pause).
using System;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Animation
{
    /// <summary>
    /// Plays one registered clip. Time advances only through Update (the owning avatar calls it
    /// each frame). Progress is how far playback has got, 0 at the start and 1 at the end,
    /// whatever the direction: Reversed only says that the clip's frames are shown from the last
    /// to the first.
    /// </summary>
    public class AnimationPlayer
    {
        private readonly string _name;
        private readonly AnimationClip _clip;
        private double _time;
        private int _direction = 1;
        private bool _atEnd;
        private bool _paused;
        private float _speed = 1;

        internal AnimationPlayer(string name, AnimationClip clip, bool looping)
        {
            _name = name;
            _clip = clip;
            Looping = looping;
        }

        /// <summary>Gets the name the clip was registered under.</summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>Gets the clip's length at speed 1.</summary>
        public TimeSpan Duration
        {
            get { return _clip.Duration; }
        }

        /// <summary>
        /// Gets or sets whether playback starts over at the end instead of stopping. Starts as
        /// registered.
        /// </summary>
        public bool Looping { get; set; }

        /// <summary>
        /// Gets or sets whether playback turns back at the end and runs to the start.
        /// </summary>
        public bool PingPong { get; set; }

        /// <summary>
        /// Gets or sets whether the clip's frames are shown last to first.
        /// </summary>
        public bool Reversed { get; set; }

        /// <summary>
        /// Gets or sets the playback rate: 2 plays the clip in half its Duration.
        /// </summary>
        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        /// <summary>
        /// True when a clip that is not looping has played to its end (at once for a clip of no
        /// length). It then holds its last frame until replaced or cleared.
        /// </summary>
        public bool Finished
        {
            get { return !Looping && (_atEnd || _clip.Duration <= TimeSpan.Zero); }
        }

        /// <summary>
        /// Gets or sets how far playback has got, from 0 to 1.
        /// </summary>
        public float Progress
        {
            get
            {
                double duration = _clip.Duration.TotalSeconds;
                return duration > 0 ? (float)(_time / duration) : 1;
            }
            set
            {
                double duration = _clip.Duration.TotalSeconds;
                _time = MathHelper.Clamp(value, 0, 1) * duration;
                _atEnd = duration > 0 && _time >= duration;
            }
        }

        /// <summary>
        /// Stops time from advancing; Progress can still be set.
        /// </summary>
        public void Pause()
        {
            _paused = true;
        }

        /// <summary>
        /// Advances playback by the elapsed time times Speed.
        /// </summary>
        public void Update(TimeSpan elapsed)
        {
            double duration = _clip.Duration.TotalSeconds;
            if (_paused || duration <= 0 || Finished)
            {
                return;
            }

            double time = _time + elapsed.TotalSeconds * _speed * _direction;
            if (_direction > 0 && time >= duration)
            {
                if (PingPong)
                {
                    time = 2 * duration - time;
                    _direction = -1;
                }
                else if (Looping)
                {
                    time %= duration;
                }
                else
                {
                    time = duration;
                    _atEnd = true;
                }
            }
            else if (_direction < 0 && time <= 0)
            {
                if (Looping)
                {
                    time = -time;
                    _direction = 1;
                }
                else
                {
                    time = 0;
                    _atEnd = true;
                }
            }
            _time = Math.Max(0, Math.Min(duration, time));
        }
    }
}
