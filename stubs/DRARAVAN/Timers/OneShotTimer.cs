// Stand-in for the absent DRARAVAN engine's OneShotTimer: a countdown advanced by frame time, optionally repeating.
using System;

namespace DRARAVAN.Timers
{
    /// <summary>
    /// A timer advanced by Update. It expires when the elapsed time reaches MaxTime and then stays at
    /// MaxTime until Reset. With AutoReset it repeats instead: the elapsed time wraps round past MaxTime.
    /// </summary>
    public class OneShotTimer
    {
        private TimeSpan _elapsed;

        public OneShotTimer(TimeSpan maxTime)
            : this(maxTime, false)
        {
        }

        public OneShotTimer(TimeSpan maxTime, bool autoReset)
        {
            MaxTime = maxTime;
            AutoReset = autoReset;
        }

        /// <summary>Gets or sets the time after which the timer expires.</summary>
        public TimeSpan MaxTime { get; set; }

        /// <summary>Gets or sets whether the timer starts over each time it reaches MaxTime.</summary>
        public bool AutoReset { get; set; }

        /// <summary>Gets the time passed since the start (or the last reset).</summary>
        public TimeSpan ElaspedTime
        {
            get { return _elapsed; }
        }

        /// <summary>Gets whether the elapsed time has reached MaxTime.</summary>
        public bool Expired
        {
            get { return _elapsed >= MaxTime; }
        }

        /// <summary>Gets the elapsed time as a fraction of MaxTime, 0 to 1.</summary>
        public float PercentComplete
        {
            get
            {
                if (MaxTime <= TimeSpan.Zero)
                {
                    return 1.0f;
                }
                return (float)Math.Min(1.0, (double)_elapsed.Ticks / MaxTime.Ticks);
            }
        }

        /// <summary>Starts the timer over.</summary>
        public void Reset()
        {
            _elapsed = TimeSpan.Zero;
        }

        /// <summary>Advances the timer by the frame's elapsed time.</summary>
        public void Update(TimeSpan elapsedTime)
        {
            _elapsed += elapsedTime;
            if (_elapsed >= MaxTime)
            {
                if (AutoReset && MaxTime > TimeSpan.Zero)
                {
                    _elapsed = TimeSpan.FromTicks(_elapsed.Ticks % MaxTime.Ticks);
                }
                else if (_elapsed > MaxTime)
                {
                    _elapsed = MaxTime;
                }
            }
        }
    }
}
