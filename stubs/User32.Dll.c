/*
 * Stand-in for Windows' User32.Dll: only GetWindowRect, which Session.ShowMainForm calls.
 * Under Mono on X11 a window handle is an X window id; the rectangle is read from the X server.
 * Built as libUser32.Dll.so, the name Mono looks for.
 */
#include <string.h>
#include <X11/Xlib.h>

typedef struct { int left, top, right, bottom; } RECT;

static int IgnoreXError(Display *display, XErrorEvent *error)
{
    return 0;
}

/* The window's rectangle on the screen; 0 and a zeroed rect when the handle is no window. */
int GetWindowRect(void *hWnd, RECT *rect)
{
    Display *display;
    XWindowAttributes attributes;
    Window child;
    int x, y, ok = 0;
    int (*oldHandler)(Display *, XErrorEvent *);

    memset(rect, 0, sizeof(*rect));
    if (hWnd == NULL || (display = XOpenDisplay(NULL)) == NULL) {
        return 0;
    }
    oldHandler = XSetErrorHandler(IgnoreXError);
    if (XGetWindowAttributes(display, (Window)hWnd, &attributes)
        && XTranslateCoordinates(display, (Window)hWnd, attributes.root, 0, 0, &x, &y, &child)) {
        rect->left = x;
        rect->top = y;
        rect->right = x + attributes.width;
        rect->bottom = y + attributes.height;
        ok = 1;
    }
    XSetErrorHandler(oldHandler);
    XCloseDisplay(display);
    return ok;
}
