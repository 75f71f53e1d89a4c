/* Stand-in for the application that sends SmartByteTelemetry its registered window messages.
 * Usage: send-message MESSAGE [WPARAM] [WINDOW-TITLE]
 * MESSAGE is a registered message name (e.g. SmartByte_Enabled), or "close", which closes the
 * window as its close button does (WM_DELETE_WINDOW).
 * A message is posted the way Mono's X11 Windows Forms driver takes a message from another
 * process: a ClientMessage of type _SWF_PostMessageAtom carrying {handle, message, wParam, lParam}
 * to the form's handle, the first child of the top-level window named WINDOW-TITLE. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <X11/Xlib.h>

uint32_t RegisterWindowMessage(const char *lpString);

static Window find_window(Display *display, Window window, const char *title)
{
    Window root, parent, *children = 0, found = 0;
    unsigned int count, i;
    char *name = 0;
    if (XFetchName(display, window, &name) && name && strcmp(name, title) == 0) {
        XFree(name);
        return window;
    }
    if (name) XFree(name);
    if (!XQueryTree(display, window, &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count && !found; i++)
        found = find_window(display, children[i], title);
    if (children) XFree(children);
    return found;
}

int main(int argc, char **argv)
{
    const char *title = argc > 3 ? argv[3] : "SmartByteTelemetry";
    long message, wparam = argc > 2 ? strtol(argv[2], 0, 10) : 0;
    Display *display;
    Window top, form = 0, root, parent, *children = 0;
    unsigned int count;
    XEvent event;

    if (argc < 2) {
        fprintf(stderr, "usage: %s MESSAGE [WPARAM] [WINDOW-TITLE]\n", argv[0]);
        return 2;
    }
    message = RegisterWindowMessage(argv[1]);
    display = XOpenDisplay(0);
    if (!display) {
        fprintf(stderr, "cannot open the display\n");
        return 1;
    }
    top = find_window(display, DefaultRootWindow(display), title);
    if (top && XQueryTree(display, top, &root, &parent, &children, &count) && count > 0)
        form = children[0];
    if (children) XFree(children);
    if (!form) {
        fprintf(stderr, "no window named %s\n", title);
        return 1;
    }
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.display = display;
    event.xclient.format = 32;
    if (strcmp(argv[1], "close") == 0) {
        event.xclient.window = top;
        event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
        event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
        event.xclient.data.l[1] = CurrentTime;
    } else {
        event.xclient.window = form;
        event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
        event.xclient.data.l[0] = (long)form;
        event.xclient.data.l[1] = message;
        event.xclient.data.l[2] = wparam;
        event.xclient.data.l[3] = 0;
    }
    XSendEvent(display, event.xclient.window, False, NoEventMask, &event);
    XFlush(display);
    XCloseDisplay(display);
    return 0;
}
