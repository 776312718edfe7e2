// Stand-in for the absent DRARAVAN engine's particles (ParticleEffect content, ParticleEmitter entity): emitters live and expire as the effect says but draw nothing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Particles
{
    /// <summary>
    /// A particle effect (content): how long its emitters emit and how long their particles live.
    /// </summary>
    public class ParticleEffect
    {
        // The emitters of this effect that are attached somewhere.
        private readonly List<ParticleEmitter> _liveEmitters = new List<ParticleEmitter>();
        private readonly TimeSpan _emitterLifeTime;

        internal ParticleEffect(TimeSpan emitterLifeTime)
        {
            _emitterLifeTime = emitterLifeTime;
        }

        /// <summary>
        /// How long each particle lives: one second.
        /// </summary>
        public TimeSpan ParticleLifeTime
        {
            get { return TimeSpan.FromSeconds(1); }
        }

        /// <summary>
        /// How long an emitter emits (counted while Emitting, from Reset) before it stops by itself
        /// and, once its last particle has lived ParticleLifeTime, removes itself from its parent: a
        /// burst. Zero: it emits for as long as Emitting is set and stays attached (a trail).
        /// </summary>
        public TimeSpan EmitterLifeTime
        {
            get { return _emitterLifeTime; }
        }

        public ParticleEmitter CreateEmitter(DRARAVANGame game)
        {
            return new ParticleEmitter(this);
        }

        /// <summary>
        /// Removes every attached emitter of this effect.
        /// </summary>
        public void Flush()
        {
            ParticleEmitter[] emitters = _liveEmitters.ToArray();
            foreach (ParticleEmitter emitter in emitters)
            {
                emitter.Reset();
                emitter.RemoveFromParent();
            }
        }

        internal void OnEmitterAttached(ParticleEmitter emitter, bool attached)
        {
            if (attached)
            {
                if (!_liveEmitters.Contains(emitter))
                {
                    _liveEmitters.Add(emitter);
                }
            }
            else
            {
                _liveEmitters.Remove(emitter);
            }
        }
    }

    /// <summary>
    /// Emits the particles of its effect while Emitting. The stand-in draws no particles and keeps
    /// none: it only keeps the time, so that a burst stops and removes itself when the effect says.
    /// </summary>
    public class ParticleEmitter : Entity
    {
        private readonly ParticleEffect _effect;
        // Time spent emitting since Reset, and after a burst has stopped, the time since then too.
        private TimeSpan _age;

        internal ParticleEmitter(ParticleEffect effect)
        {
            _effect = effect;
        }

        public bool Emitting { get; set; }

        /// <summary>
        /// Starts the emitter over: a burst's emitting time restarts.
        /// </summary>
        public void Reset()
        {
            _age = TimeSpan.Zero;
        }

        /// <summary>
        /// Where the next particles are spread from: there are no particles here, so nothing to do.
        /// </summary>
        public void SetInitalPosition(Vector3 position)
        {
        }

        protected override void OnParentChanged(Entity oldParent, Entity newParent)
        {
            _effect.OnEmitterAttached(this, newParent != null);
            base.OnParentChanged(oldParent, newParent);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            TimeSpan burst = _effect.EmitterLifeTime;
            if (burst > TimeSpan.Zero && (Emitting || _age >= burst))
            {
                _age += gameTime.ElapsedGameTime;
                if (_age >= burst)
                {
                    Emitting = false;
                }
                if (_age >= burst + _effect.ParticleLifeTime)
                {
                    RemoveFromParent();
                }
            }
            base.OnUpdate(gameTime);
        }
    }
}
