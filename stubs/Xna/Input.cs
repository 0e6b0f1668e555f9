// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Input). There are no devices:
// GetState returns the last state a caller set through SetState, a stand-in-only member.
using System;
using System.Collections.Generic;
using ButtonFlags = Microsoft.Xna.Framework.Input.Buttons;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }

    /// <summary>
    /// These members take values from 0, unlike XNA, whose Keys values are virtual-key codes (Enter
    /// is 13), so casts to or from int do not match.
    /// </summary>
    public enum Keys { Enter, Up, Down, B, X }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8,
        Start = 16, Back = 32, LeftStick = 64,
        LeftShoulder = 256, RightShoulder = 512,
        A = 4096, B = 8192, X = 16384, Y = 32768,
        LeftThumbstickUp = 1 << 16, LeftThumbstickDown = 1 << 17, LeftThumbstickLeft = 1 << 18, LeftThumbstickRight = 1 << 19,
        RightThumbstickUp = 1 << 20, RightThumbstickDown = 1 << 21, RightThumbstickLeft = 1 << 22, RightThumbstickRight = 1 << 23
    }

    public struct GamePadButtons
    {
        internal Buttons buttons;

        ButtonState Of(Buttons button) { return (buttons & button) != 0 ? ButtonState.Pressed : ButtonState.Released; }

        public ButtonState Start { get { return Of(Buttons.Start); } }
        public ButtonState X { get { return Of(Buttons.X); } }
        public ButtonState Y { get { return Of(Buttons.Y); } }
        public ButtonState LeftShoulder { get { return Of(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return Of(Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return Of(Buttons.LeftStick); } }
    }

    public struct GamePadDPad
    {
        internal Buttons buttons;

        public ButtonState Left { get { return (buttons & Buttons.DPadLeft) != 0 ? ButtonState.Pressed : ButtonState.Released; } }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }
        public Vector2 Right { get; internal set; }
    }

    public struct GamePadState
    {
        const float StickThreshold = 0.5f;
        Buttons pressed;

        public GamePadState(params Buttons[] buttons)
            : this(Vector2.Zero, Vector2.Zero, buttons)
        {
        }

        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, params Buttons[] buttons)
        {
            pressed = 0;
            foreach (Buttons button in buttons)
            {
                pressed |= button;
            }
            // Pushing a stick past the threshold presses its direction, as on the pad.
            pressed |= StickButtons(leftThumbStick, ButtonFlags.LeftThumbstickUp, ButtonFlags.LeftThumbstickDown, ButtonFlags.LeftThumbstickLeft, ButtonFlags.LeftThumbstickRight);
            pressed |= StickButtons(rightThumbStick, ButtonFlags.RightThumbstickUp, ButtonFlags.RightThumbstickDown, ButtonFlags.RightThumbstickLeft, ButtonFlags.RightThumbstickRight);
            ThumbSticks = new GamePadThumbSticks { Left = leftThumbStick, Right = rightThumbStick };
            IsConnected = true;
        }

        static Buttons StickButtons(Vector2 stick, Buttons up, Buttons down, Buttons left, Buttons right)
        {
            return (stick.Y > StickThreshold ? up : 0) | (stick.Y < -StickThreshold ? down : 0)
                | (stick.X < -StickThreshold ? left : 0) | (stick.X > StickThreshold ? right : 0);
        }

        /// <summary>
        /// The default state is a pad that is not connected.
        /// </summary>
        public bool IsConnected { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadButtons Buttons { get { return new GamePadButtons { buttons = pressed }; } }
        public GamePadDPad DPad { get { return new GamePadDPad { buttons = pressed }; } }

        public bool IsButtonDown(Buttons button) { return (pressed & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad
    {
        static readonly Dictionary<PlayerIndex, GamePadState> states = new Dictionary<PlayerIndex, GamePadState>();

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            lock (states)
            {
                GamePadState state;
                // A pad that was never set comes back connected with nothing pressed, where XNA
                // reports a missing pad as not connected.
                return states.TryGetValue(playerIndex, out state) ? state : new GamePadState(Vector2.Zero, Vector2.Zero);
            }
        }

        /// <summary>
        /// Stand-in only: the state GetState returns for this pad from now on.
        /// </summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            lock (states)
            {
                states[playerIndex] = state;
            }
        }
    }

    public struct KeyboardState
    {
        Keys[] pressed;

        public KeyboardState(params Keys[] keys)
        {
            pressed = keys;
        }

        public bool IsKeyDown(Keys key) { return pressed != null && Array.IndexOf(pressed, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Keyboard
    {
        static KeyboardState state;

        public static KeyboardState GetState() { return state; }

        /// <summary>
        /// Stand-in only: the state GetState returns from now on.
        /// </summary>
        public static void SetState(KeyboardState keyboardState) { state = keyboardState; }
    }

    public struct MouseState
    {
        public MouseState(ButtonState leftButton, ButtonState rightButton)
            : this()
        {
            LeftButton = leftButton;
            RightButton = rightButton;
        }

        public ButtonState LeftButton { get; private set; }
        public ButtonState RightButton { get; private set; }
    }

    public static class Mouse
    {
        static MouseState state;

        public static MouseState GetState() { return state; }

        /// <summary>
        /// Stand-in only: the state GetState returns from now on.
        /// </summary>
        public static void SetState(MouseState mouseState) { state = mouseState; }
    }
}
