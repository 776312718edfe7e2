// Test helper: runs the real AvatarWarfareGame on its own thread (under Xvfb) and lets tests press keys
// through SDL, as a player would, and run code on the game thread between frames.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using DRARAVAN.AvatarWarfare;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    public sealed class GameFixture : IDisposable
    {
        public AvatarWarfareGame Game { get; private set; }

        readonly ConcurrentQueue<Action> _work = new ConcurrentQueue<Action>();
        readonly ManualResetEventSlim _running = new ManualResetEventSlim();
        Exception _crash;
        long _frames;

        public GameFixture()
        {
            // A gamertag of its own keeps this run's saves apart from earlier runs.
            Environment.SetEnvironmentVariable("GAMERTAG", "Tester" + Environment.ProcessId);
            Thread thread = new Thread(Run) { IsBackground = true };
            thread.Start();
            Assert.True(_running.Wait(TimeSpan.FromMinutes(1)), "the game did not start");
            Assert.Null(_crash);
        }

        void Run()
        {
            try
            {
                Game = new AvatarWarfareGame();
                Game.Components.Add(new Hook(this));
                Game.Run();
            }
            catch (Exception e)
            {
                _crash = e;
                _running.Set();
            }
        }

        sealed class Hook : GameComponent
        {
            readonly GameFixture _fixture;

            public Hook(GameFixture fixture) : base(fixture.Game) { _fixture = fixture; }

            public override void Update(GameTime gameTime)
            {
                Interlocked.Increment(ref _fixture._frames);
                _fixture._running.Set();
                while (_fixture._work.TryDequeue(out Action action))
                    action();
            }
        }

        /// <summary>
        /// Runs f on the game thread after the next frame's update and returns its result.
        /// </summary>
        public T OnGame<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Enqueue(() => { try { result = f(); } catch (Exception e) { error = e; } done.Set(); });
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the game thread stopped");
            }
            if (error != null)
                throw new Exception("on the game thread", error);
            return result;
        }

        public void OnGame(Action a)
        {
            OnGame(() => { a(); return 0; });
        }

        public void WaitUntil(Func<bool> condition, int seconds, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!OnGame(condition))
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public void Frames(int count)
        {
            long target = Interlocked.Read(ref _frames) + count;
            WaitUntil(() => Interlocked.Read(ref _frames) >= target, 30, count + " frames");
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(byte[] sdlEvent);

        /// <summary>
        /// Presses and releases a key through SDL's event queue, as the keyboard would.
        /// </summary>
        public void Press(Keys key)
        {
            PushKey(0x300, key);
            Frames(3);
            PushKey(0x301, key);
            Frames(3);
        }

        static void PushKey(uint type, Keys key)
        {
            int sym;
            switch (key)
            {
                case Keys.Enter: sym = 13; break;
                case Keys.Escape: sym = 27; break;
                case Keys.Tab: sym = 9; break;
                case Keys.Space: sym = 32; break;
                case Keys.Up: sym = 0x40000052; break;
                case Keys.Down: sym = 0x40000051; break;
                case Keys.Left: sym = 0x40000050; break;
                case Keys.Right: sym = 0x4000004F; break;
                default: sym = char.ToLowerInvariant((char)key); break;
            }
            byte[] e = new byte[56];
            BitConverter.GetBytes(type).CopyTo(e, 0);
            e[12] = (byte)(type == 0x300 ? 1 : 0);
            BitConverter.GetBytes(sym).CopyTo(e, 20);
            Assert.Equal(1, SDL_PushEvent(e));
        }

        public void Dispose()
        {
            if (Game != null)
                OnGame(() => Game.Exit());
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
