// Stand-in for the absent DRARAVAN engine's SoundCue3D: an XACT cue playing at an AudioEmitter, kept positioned by SoundManager.Update.
using Microsoft.Xna.Framework.Audio;

namespace DRARAVAN.Audio
{
    public class SoundCue3D
    {
        private readonly Cue _cue;
        private readonly AudioEmitter _emitter;

        internal SoundCue3D(Cue cue, AudioEmitter emitter)
        {
            _cue = cue;
            _emitter = emitter;
        }

        public bool IsPlaying
        {
            get { return _cue.IsPlaying; }
        }

        internal bool IsStopped
        {
            get { return _cue.IsStopped; }
        }

        public void Stop(AudioStopOptions options)
        {
            _cue.Stop(options);
        }

        internal void Apply3D(AudioListener listener)
        {
            _cue.Apply3D(listener, _emitter);
        }
    }
}
