// Stand-in for the absent DRARAVAN engine's ReverbSettings: an environmental reverb description (I3DL2 parameters) with presets and blending.
namespace DRARAVAN.Audio
{
    public class ReverbSettings
    {
        // I3DL2 parameters: gains in millibels, times in seconds, diffusion and density in percent.
        private float _room;
        private float _roomHF;
        private float _decayTime;
        private float _decayHFRatio;
        private float _reflections;
        private float _reflectionsDelay;
        private float _reverb;
        private float _reverbDelay;
        private float _diffusion;
        private float _density;

        private ReverbSettings(float room, float roomHF, float decayTime, float decayHFRatio, float reflections,
                               float reflectionsDelay, float reverb, float reverbDelay, float diffusion, float density)
        {
            _room = room;
            _roomHF = roomHF;
            _decayTime = decayTime;
            _decayHFRatio = decayHFRatio;
            _reflections = reflections;
            _reflectionsDelay = reflectionsDelay;
            _reverb = reverb;
            _reverbDelay = reverbDelay;
            _diffusion = diffusion;
            _density = density;
        }

        /// <summary>
        /// The I3DL2 "mountains" preset; each read gives a new instance, since Blend changes it.
        /// </summary>
        public static ReverbSettings Mountains
        {
            get { return new ReverbSettings(-1000, -2500, 1.49f, 0.21f, -2780, 0.3f, -1434, 0.1f, 27, 100); }
        }

        /// <summary>
        /// The I3DL2 "cave" preset; each read gives a new instance, since Blend changes it.
        /// </summary>
        public static ReverbSettings Cave
        {
            get { return new ReverbSettings(-1000, 0, 2.91f, 1.3f, -602, 0.015f, -302, 0.022f, 100, 100); }
        }

        /// <summary>
        /// Moves this reverb toward other by amount (0 keeps this one, 1 gives other).
        /// </summary>
        public void Blend(ReverbSettings other, float amount)
        {
            _room += (other._room - _room) * amount;
            _roomHF += (other._roomHF - _roomHF) * amount;
            _decayTime += (other._decayTime - _decayTime) * amount;
            _decayHFRatio += (other._decayHFRatio - _decayHFRatio) * amount;
            _reflections += (other._reflections - _reflections) * amount;
            _reflectionsDelay += (other._reflectionsDelay - _reflectionsDelay) * amount;
            _reverb += (other._reverb - _reverb) * amount;
            _reverbDelay += (other._reverbDelay - _reverbDelay) * amount;
            _diffusion += (other._diffusion - _diffusion) * amount;
            _density += (other._density - _density) * amount;
        }
    }
}
