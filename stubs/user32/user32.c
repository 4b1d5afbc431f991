/* Stand-in for user32.dll's GetKeyState, which exists only on Windows: reads Shift and Ctrl from
 * the X display. Answers 0x8000 for a key held down, 0 otherwise. */
#include <X11/Xlib.h>
#include <X11/keysym.h>

#define VK_SHIFT 0x10
#define VK_CONTROL 0x11

short GetKeyState(int virtualKey)
{
    KeySym left, right;
    if (virtualKey == VK_SHIFT) { left = XK_Shift_L; right = XK_Shift_R; }
    else if (virtualKey == VK_CONTROL) { left = XK_Control_L; right = XK_Control_R; }
    else return 0;

    Display *display = XOpenDisplay(NULL);
    if (display == NULL) return 0;

    char keys[32];
    XQueryKeymap(display, keys);
    KeyCode codes[2] = { XKeysymToKeycode(display, left), XKeysymToKeycode(display, right) };
    short state = 0;
    for (int i = 0; i < 2; i++)
        if (codes[i] != 0 && (keys[codes[i] / 8] & (1 << (codes[i] % 8))))
            state = (short)0x8000;

    XCloseDisplay(display);
    return state;
}
