// Stand-in for XInputDotNetPure, the XInput gamepad library: no device is read. Each pad's state is
// the one the start last set in GamePad.States, and the rumble levels set on a pad are kept in
// GamePad.Vibration so they can be read back.
namespace XInputDotNetPure
{
    public enum PlayerIndex { One, Two, Three, Four }

    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        public ButtonState Start, A, B, LeftShoulder, RightShoulder;
    }

    public struct GamePadThumbSticks
    {
        public struct StickValue { public float X, Y; }
        public StickValue Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        public static readonly GamePadState[] States = new GamePadState[4];
        /// <summary>The left and right motor levels last set on each pad.</summary>
        public static readonly float[,] Vibration = new float[4, 2];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return States[(int)playerIndex];
        }

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            Vibration[(int)playerIndex, 0] = leftMotor;
            Vibration[(int)playerIndex, 1] = rightMotor;
        }
    }
}
