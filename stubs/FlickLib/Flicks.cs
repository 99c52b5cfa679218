// Stand-in for FlickLib, the tablet flick decoding library, which no package registry serves here.
// Only what SharkGUI calls: Flicks.ProcessMessage decodes the flick data of a WM_TABLET_FLICK message.
using System;

namespace FlickLib
{
    public enum FlickDirection { Right, UpRight, Up, UpLeft, Left, DownLeft, Down, DownRight }

    public class Flick
    {
        public FlickDirection Direction { get; internal set; }
        public int X { get; internal set; }
        public int Y { get; internal set; }
    }

    public static class Flicks
    {
        /// <summary>
        /// wParam holds the flick data (direction in its low 3 bits), lParam the screen point
        /// (x in the low word, y in the high word). Null when the message carries no flick.
        /// </summary>
        public static Flick ProcessMessage(IntPtr lParam, IntPtr wParam)
        {
            long data = wParam.ToInt64();
            if (data == 0) return null;

            long point = lParam.ToInt64();
            return new Flick
            {
                Direction = (FlickDirection)(data & 0x7),
                X = (short)(point & 0xFFFF),
                Y = (short)((point >> 16) & 0xFFFF)
            };
        }
    }
}
