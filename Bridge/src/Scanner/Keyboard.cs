/*
 * Reads the current state of a key through the Win32 GetKeyState call and reports whether it is
 * held down or toggled on.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Bridge.Scanner
{
    internal static class Keyboard
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern short GetKeyState(int keyCode);

        [Flags]
        private enum KeyStates
        {
            None = 0,

            Down = 1,

            Toggled = 2
        }

        private static KeyStates GetKeyState(Keys key)
        {
            var states = KeyStates.None;

            var state = GetKeyState((int)key);
            // The high bit of the returned short marks the key as down and the low bit as toggled;
            // -32767 (bits 0x8001) gives both Down and Toggled.
            if ((state & 32768) == 32768)
            {
                states |= KeyStates.Down;
            }
            if ((state & 1) == 1)
            {
                states |= KeyStates.Toggled;
            }

            return states;
        }

        public static bool IsKeyDown(Keys key)
        {
            return KeyStates.Down == (GetKeyState(key) & KeyStates.Down);
        }

        public static bool IsKeyToggled(Keys key)
        {
            return KeyStates.Toggled == (GetKeyState(key) & KeyStates.Toggled);
        }
    }
}
