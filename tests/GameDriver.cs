using System;
using System.Reflection;
using System.Threading;
using CustomAvatarAnimationSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as Main does and plays it as a player would: pads, keyboard and mouse go
    /// through the stand-in devices and frames through Tick. The game's private fields are read by
    /// reflection.
    /// </summary>
    public class GameDriver
    {
        public readonly CustomAvatarAnimationSampleGame Game;

        public GameDriver()
        {
            Guide.Close();
            Guide.SetTrialLicence(true);
            Gamer.SignedInGamers.Clear();
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i)
            {
                Release(i);
            }
            Keyboard.SetState(new KeyboardState());
            Mouse.SetState(new MouseState());
            MediaPlayer.Stop();

            Game = new CustomAvatarAnimationSampleGame();
            Game.Tick();
            Assert.True(Until(() => (bool)this["EverythingLoaded"], 2000, 5), "the loader thread did not load everything");
        }

        public object this[string field]
        {
            get { return Get(Game, field); }
            set { Set(Game, field, value); }
        }

        public string State { get { return this["CurrentGameState"].ToString(); } }

        public static object Get(object target, string name)
        {
            return Member(target, name).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            Member(target, name).SetValue(target, value);
        }

        static FieldInfo Member(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        /// <summary>
        /// A pad that is connected with nothing pressed.
        /// </summary>
        public static void Release(PlayerIndex pad)
        {
            GamePad.SetState(pad, new GamePadState(Vector2.Zero, Vector2.Zero));
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                Game.Tick();
            }
        }

        /// <summary>
        /// Ticks until the condition holds, at most maxFrames frames, sleeping between frames when
        /// another thread has work to do.
        /// </summary>
        public bool Until(Func<bool> condition, int maxFrames, int sleep = 0)
        {
            for (int i = 0; i < maxFrames && !condition(); ++i)
            {
                Thread.Sleep(sleep);
                Game.Tick();
            }
            return condition();
        }

        /// <summary>
        /// Holds the buttons for one frame, then lets go for one frame.
        /// </summary>
        public void Press(PlayerIndex pad, params Buttons[] buttons)
        {
            GamePad.SetState(pad, new GamePadState(buttons));
            Game.Tick();
            Release(pad);
            Game.Tick();
        }

        public void Press(params Buttons[] buttons)
        {
            Press(PlayerIndex.One, buttons);
        }

        public void Press(Keys key)
        {
            Keyboard.SetState(new KeyboardState(key));
            Game.Tick();
            Keyboard.SetState(new KeyboardState());
            Game.Tick();
        }

        /// <summary>
        /// From the intro, Start on pad one opens the menu.
        /// </summary>
        public void ToMenu()
        {
            Press(Buttons.Start);
            Assert.Equal("Menu", State);
        }

        /// <summary>
        /// From the intro, Enter goes straight into a match; then waits for player one's turn.
        /// </summary>
        public void ToMatch()
        {
            Press(Keys.Enter);
            Assert.Equal("Game", State);
            WaitForTurn(true, true);
        }

        /// <summary>
        /// From the intro to the menu, then two players: Start on pad two joins.
        /// </summary>
        public void ToTwoPlayerMatch()
        {
            ToMenu();
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.True((bool)this["find2Player"]);
            Press(PlayerIndex.Two, Buttons.Start);
            Assert.True(Until(() => State == "Game", 200));
        }

        /// <summary>
        /// Waits for the player's turn: turn input is taken once the camera has settled and the
        /// landing view is over, and here only once the camera has come back to the shooter.
        /// </summary>
        public void WaitForTurn(bool firstPlayer = true, bool settled = false)
        {
            object camera = this["Camera"];
            Vector2 start = (Vector2)Get(firstPlayer ? Archer1 : Archer2, "StartPos") - new Vector2(640, 400);
            Assert.True(Until(() => (bool)this["FirstPlayerTurn"] == firstPlayer && (bool)Call(camera, "Stationary") && (int)Get(camera, "CameraCount") > 25
                && !Paused && Vector2.Distance(start, (Vector2)Get(camera, "DesiredPosition")) < 0.01f, 3000), "the turn never came");
            // The cursor is on the screen and the anchor in the world, so precise aim waits until
            // the camera has stopped drifting, to within what a float holds far out on the field.
            Assert.True(!settled || Until(() => Vector2.Distance((Vector2)Get(camera, "Position"), (Vector2)Get(camera, "DesiredPosition")) < 0.1f, 1000));
        }

        public bool Paused { get { return (bool)this["Paused"]; } }

        public object Archer1 { get { return this["Archer1"]; } }
        public object Archer2 { get { return this["Archer2"]; } }
        public object Arrow { get { return this["Player1Arrow"]; } }
        public bool ArrowFlying { get { return (bool)Get(Arrow, "InUse"); } }

        /// <summary>
        /// Moves the cursor with the left stick of the pad, over as many frames as it takes, to
        /// the spot that aims at the given angle and power from the anchor at the screen centre.
        /// </summary>
        public void Aim(PlayerIndex pad, float angle, float power)
        {
            Vector2 target = new Vector2(640, 400) - new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * power;
            Vector2 cursor = (Vector2)this["CursorLocation"];
            Vector2 move = target - cursor;
            int frames = (int)Math.Ceiling(Math.Max(Math.Abs(move.X), Math.Abs(move.Y)) / 7.5f) + 1;
            GamePad.SetState(pad, new GamePadState(new Vector2(move.X / (7.5f * frames), -move.Y / (7.5f * frames)), Vector2.Zero));
            Frames(frames);
            Release(pad);
            Game.Tick();
        }

        /// <summary>
        /// A player's whole turn: A sets the anchor, the stick aims, A fires; then the arrow
        /// flies until it lands or hits.
        /// </summary>
        public void Shoot(PlayerIndex pad, float angle, float power)
        {
            WaitForTurn(pad == PlayerIndex.One, true);
            Press(pad, Buttons.A);
            Aim(pad, angle, power);
            Press(pad, Buttons.A);
            Assert.True(ArrowFlying);
            Assert.True(Until(() => !ArrowFlying, 1000));
        }

        /// <summary>
        /// Player one's aim that hits player two, found by flying the game's own Arrow: at each
        /// angle near 45 degrees up the power that brings the arrow down at the target, keeping
        /// the angle whose last point in the air comes closest to the ground row, so that the
        /// arrow passes through the target's middle.
        /// </summary>
        public Vector2 AimToHit()
        {
            float goal = ((Vector2)Get(Archer2, "DesiredPos")).X;
            Vector2 best = Vector2.Zero;
            float bestGap = float.MaxValue;
            for (float degrees = 35; degrees <= 55; degrees += 0.5f)
            {
                float angle = -MathHelper.ToRadians(degrees);
                float low = 0, high = 350;
                for (int i = 0; i < 30; ++i)
                {
                    float power = (low + high) / 2;
                    if (LastPointBeforeLanding(angle, power).X > goal)
                    {
                        high = power;
                    }
                    else
                    {
                        low = power;
                    }
                }
                Vector2 last = LastPointBeforeLanding(angle, low);
                if (Math.Abs(last.X - goal) < 5 && 3850 - last.Y < bestGap)
                {
                    bestGap = 3850 - last.Y;
                    best = new Vector2(angle, low);
                }
            }
            return best;
        }

        Vector2 LastPointBeforeLanding(float angle, float power)
        {
            object arrow = Activator.CreateInstance(Arrow.GetType(), Get(Archer1, "StartPos"), angle, power);
            Call(arrow, "Fire");
            Vector2 last = (Vector2)Get(arrow, "Position");
            for (int i = 0; i < 5000 && ((Vector2)Get(arrow, "Position")).Y <= 3850; ++i)
            {
                last = (Vector2)Get(arrow, "Position");
                Call(arrow, "Update");
            }
            return last;
        }
    }
}
