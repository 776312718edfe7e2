// Stand-in for the absent DRARAVAN engine's ReverbSettings: an environmental reverb between the open-air and cave presets, with blending.
namespace DRARAVAN.Audio
{
    /// <summary>
    /// A reverb, as how far it is from the open-air Mountains preset (0) to the Cave preset (1).
    /// The XACT project has no reverb effect, so nothing applies it.
    /// </summary>
    public class ReverbSettings
    {
        private float _cave;

        private ReverbSettings(float cave)
        {
            _cave = cave;
        }

        /// <summary>
        /// The open-air preset; each read gives a new instance, since Blend changes it.
        /// </summary>
        public static ReverbSettings Mountains
        {
            get { return new ReverbSettings(0); }
        }

        /// <summary>
        /// The cave preset; each read gives a new instance, since Blend changes it.
        /// </summary>
        public static ReverbSettings Cave
        {
            get { return new ReverbSettings(1); }
        }

        /// <summary>
        /// Moves this reverb toward other by amount (0 keeps this one, 1 gives other).
        /// </summary>
        public void Blend(ReverbSettings other, float amount)
        {
            _cave += (other._cave - _cave) * amount;
        }
    }
}
