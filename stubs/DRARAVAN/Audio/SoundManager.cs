// Stand-in for the absent DRARAVAN engine's SoundManager: plays the cues of the game's XACT project (Content/Sounds.xgs, .xwb, .xsb) through MonoGame's AudioEngine, in 2D or positioned in 3D.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace DRARAVAN.Audio
{
    public class SoundManager
    {
        private static readonly SoundManager _instance = new SoundManager();

        private AudioEngine _engine;
        private SoundBank _soundBank;
        private readonly List<SoundCue3D> _cues3D = new List<SoundCue3D>();

        public static SoundManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The listener 3D cues are heard by; the game moves it with its camera.
        /// </summary>
        public static AudioListener ActiveListener { get; set; } = new AudioListener();

        /// <summary>
        /// The reverb the game asks for, kept here (the XACT project has no reverb effect).
        /// </summary>
        public ReverbSettings ReverbSettings { get; set; }

        /// <summary>
        /// Opens the XACT project: name.xgs (settings), name.xwb (waves) and name.xsb (cues) in
        /// the content folder.
        /// </summary>
        public void Load(string name)
        {
            string path = Path.Combine("Content", name);
            _engine = new AudioEngine(path + ".xgs");
            new WaveBank(_engine, path + ".xwb"); // registers itself with the engine by its bank name
            _soundBank = new SoundBank(_engine, path + ".xsb");
        }

        /// <summary>
        /// Plays a cue without position and returns it playing.
        /// </summary>
        public Cue PlayInstance(string name)
        {
            Cue cue = _soundBank.GetCue(name);
            cue.Play();
            return cue;
        }

        /// <summary>
        /// Plays a cue at the emitter, as ActiveListener hears it; Update keeps it positioned
        /// until it stops.
        /// </summary>
        public SoundCue3D PlayInstance(string name, AudioEmitter emitter)
        {
            Cue cue = _soundBank.GetCue(name);
            cue.Apply3D(ActiveListener, emitter);
            cue.Play();
            SoundCue3D cue3D = new SoundCue3D(cue, emitter);
            lock (_cues3D)
            {
                _cues3D.Add(cue3D);
            }
            return cue3D;
        }

        public AudioCategory GetCatagory(string name)
        {
            return _engine.GetCategory(name);
        }

        public void SetGlobalVarible(string name, float value)
        {
            _engine.SetGlobalVariable(name, value);
        }

        /// <summary>
        /// Runs once a frame: updates the audio engine and re-applies every playing 3D cue's
        /// emitter against the listener, dropping the cues that have stopped. Does nothing before
        /// Load.
        /// </summary>
        public void Update()
        {
            if (_engine == null)
            {
                return;
            }
            _engine.Update();
            lock (_cues3D)
            {
                for (int i = _cues3D.Count - 1; i >= 0; i--)
                {
                    if (_cues3D[i].IsStopped)
                    {
                        _cues3D.RemoveAt(i);
                    }
                    else
                    {
                        _cues3D[i].Apply3D(ActiveListener);
                    }
                }
            }
        }
    }
}
