// Stand-in for the absent DRARAVAN engine's FastRand: a cheap xorshift random number generator.
using System;
using System.Threading;

namespace DRARAVAN
{
    /// <summary>
    /// A small, fast pseudo-random generator (xorshift). Each instance has its own sequence.
    /// </summary>
    public class FastRand
    {
        private static int _seedSource = Environment.TickCount;

        private uint _state;

        public FastRand()
        {
            _state = (uint)Interlocked.Increment(ref _seedSource) * 2654435761u;
            if (_state == 0)
            {
                _state = 1;
            }
        }

        /// <summary>Returns a value from 0 (inclusive) to 1 (exclusive).</summary>
        public float GetNextValue()
        {
            _state ^= _state << 13;
            _state ^= _state >> 17;
            _state ^= _state << 5;
            return (_state >> 8) * (1.0f / 16777216.0f);
        }

        /// <summary>Returns a value from min (inclusive) to max (exclusive).</summary>
        public float GetNextValue(float min, float max)
        {
            return min + (max - min) * GetNextValue();
        }
    }
}
