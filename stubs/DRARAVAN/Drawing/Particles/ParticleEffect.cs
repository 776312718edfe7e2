// Stand-in for the absent DRARAVAN engine's particles (ParticleEffect content, ParticleEmitter entity): emitters live and expire as the effect says but draw nothing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Particles
{
    /// <summary>
    /// A particle effect (content): how its emitters emit and how long things live.
    /// </summary>
    public class ParticleEffect
    {
        // The emitters of this effect that are attached somewhere.
        private readonly List<ParticleEmitter> _liveEmitters = new List<ParticleEmitter>();

        public ParticleEffect()
        {
            ParticleLifeTime = TimeSpan.FromSeconds(1);
            ParticlesPerSecond = 30f;
            EmitterLifeTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// How long each particle lives.
        /// </summary>
        public TimeSpan ParticleLifeTime { get; set; }

        /// <summary>
        /// Particles emitted per second while an emitter is emitting.
        /// </summary>
        public float ParticlesPerSecond { get; set; }

        /// <summary>
        /// How long an emitter emits (counted while Emitting, from Reset) before it stops by itself
        /// and, once its last particle is gone, removes itself from its parent: a burst (the
        /// default, 0.5 s). Zero: it emits for as long as Emitting is set and stays attached (a
        /// trail).
        /// </summary>
        public TimeSpan EmitterLifeTime { get; set; }

        public ParticleEmitter CreateEmitter(DRARAVANGame game)
        {
            return new ParticleEmitter(this);
        }

        /// <summary>
        /// Removes every attached emitter of this effect, with its particles.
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
    /// Emits the particles of its effect from its position while Emitting. The stand-in keeps the
    /// particles (where and when each was emitted, so they expire on time) but draws none.
    /// </summary>
    public class ParticleEmitter : Entity
    {
        private struct Particle
        {
            public Vector3 Position;
            public TimeSpan DiesAt;
        }

        private readonly ParticleEffect _effect;
        private readonly Queue<Particle> _particles = new Queue<Particle>();
        private TimeSpan _age;
        private TimeSpan _emittingTime;
        private float _toEmit;
        private bool _burstOver;
        private Vector3 _lastEmitPosition;
        private bool _hasLastEmitPosition;

        internal ParticleEmitter(ParticleEffect effect)
        {
            _effect = effect;
        }

        public bool Emitting { get; set; }

        /// <summary>
        /// Starts the emitter over: no particles, and a burst's emitting time restarts.
        /// </summary>
        public void Reset()
        {
            _particles.Clear();
            _age = TimeSpan.Zero;
            _emittingTime = TimeSpan.Zero;
            _toEmit = 0f;
            _burstOver = false;
            _hasLastEmitPosition = false;
        }

        /// <summary>
        /// Where the next particles are spread from (towards the emitter's current position).
        /// </summary>
        public void SetInitalPosition(Vector3 position)
        {
            _lastEmitPosition = position;
            _hasLastEmitPosition = true;
        }

        protected override void OnParentChanged(Entity oldParent, Entity newParent)
        {
            _effect.OnEmitterAttached(this, newParent != null);
            base.OnParentChanged(oldParent, newParent);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            TimeSpan elapsed = gameTime.ElapsedGameTime;
            _age += elapsed;

            while (_particles.Count > 0 && _particles.Peek().DiesAt <= _age)
            {
                _particles.Dequeue();
            }

            if (Emitting && !_burstOver)
            {
                Emit((float)elapsed.TotalSeconds);

                _emittingTime += elapsed;
                if (_effect.EmitterLifeTime > TimeSpan.Zero && _emittingTime >= _effect.EmitterLifeTime)
                {
                    _burstOver = true;
                    Emitting = false;
                }
            }
            else
            {
                _hasLastEmitPosition = false;
            }

            if (_burstOver && _particles.Count == 0)
            {
                RemoveFromParent();
            }

            base.OnUpdate(gameTime);
        }

        private void Emit(float seconds)
        {
            Vector3 position = WorldPosition;
            Vector3 from = _hasLastEmitPosition ? _lastEmitPosition : position;

            _toEmit += _effect.ParticlesPerSecond * seconds;
            int count = (int)_toEmit;
            _toEmit -= count;
            for (int i = 0; i < count; i++)
            {
                Particle p;
                p.Position = Vector3.Lerp(from, position, (i + 1) / (float)count);
                p.DiesAt = _age + _effect.ParticleLifeTime;
                _particles.Enqueue(p);
            }

            _lastEmitPosition = position;
            _hasLastEmitPosition = true;
        }
    }
}
