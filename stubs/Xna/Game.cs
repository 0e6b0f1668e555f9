// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework): the game loop. There is no
// window: Run ticks Update and Draw 60 times a second until Exit, and Tick steps one frame.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; internal set; }
    }

    public class GameComponent
    {
        public GameComponent(Game game)
        {
        }
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }

        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            game.graphicsDeviceManager = this;
        }
    }

    public class Game : IDisposable
    {
        static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        internal GraphicsDeviceManager graphicsDeviceManager;
        readonly GameTime gameTime = new GameTime();
        bool setUp;
        volatile bool exiting;

        public Game()
        {
            Content = new ContentManager();
            Components = new List<GameComponent>();
        }

        public ContentManager Content { get; private set; }
        public List<GameComponent> Components { get; private set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public bool IsMouseVisible { get; set; }
        public event EventHandler<EventArgs> Exiting;

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Run()
        {
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan next = TimeSpan.Zero;
            while (!exiting)
            {
                Tick();
                next += FrameTime;
                // After an overrun frame, next stays on the 1/60 s grid, so the following frames
                // run back to back and each one still draws; XNA skips Draw to catch up.
                TimeSpan wait = next - clock.Elapsed;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>
        /// Advances game time by 1/60 s and runs one Update and one Draw, setting up first when
        /// Run has not.
        /// </summary>
        public void Tick()
        {
            if (!setUp)
            {
                setUp = true;
                GraphicsDevice = new GraphicsDevice(graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);
                Initialize();
            }
            gameTime.ElapsedGameTime = FrameTime;
            Update(gameTime);
            Draw(gameTime);
        }

        public void Exit()
        {
            // Exiting is raised at once, inside Exit; XNA raises it only as its game loop ends.
            exiting = true;
            if (Exiting != null)
            {
                Exiting(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            if (setUp)
            {
                UnloadContent();
            }
        }
    }
}
