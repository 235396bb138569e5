/* Stand-in for the two User32.dll calls that the volume program makes, FindWindow and PostMessage,
 * for Mono's Windows Forms on X11. Built into libUser32.so beside volume.exe, where Mono finds it
 * for [DllImport("User32.dll")]. A form's Handle there is the first child of the top-level X window
 * whose WM_NAME is the form's Text, and Mono takes a ClientMessage of type _SWF_PostMessageAtom,
 * data.l = {hWnd, Msg, wParam, lParam}, as a posted message. Each call opens and closes its own
 * display connection, as calls come from more than one thread. */
#include <X11/Xlib.h>
#include <stdint.h>
#include <string.h>

/* The first child of the first window below w whose WM_NAME is title, or 0. */
static Window find_titled(Display *display, Window w, const char *title)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int count = 0, i;
    char *name = NULL;
    int titled = 0;

    if (XFetchName(display, w, &name) && name) {
        titled = strcmp(name, title) == 0;
        XFree(name);
    }
    if (!XQueryTree(display, w, &root, &parent, &children, &count))
        return 0;
    if (titled)
        found = count > 0 ? children[0] : 0;
    for (i = 0; i < count && !found && !titled; i++)
        found = find_titled(display, children[i], title);
    if (children)
        XFree(children);
    return found;
}

intptr_t FindWindow(const char *class_name, const char *window_name)
{
    Display *display = XOpenDisplay(NULL);
    Window found = 0;

    (void)class_name;
    if (!display)
        return 0;
    if (window_name)
        found = find_titled(display, DefaultRootWindow(display), window_name);
    XCloseDisplay(display);
    return (intptr_t)found;
}

int PostMessage(intptr_t hWnd, int msg, int wParam, int lParam)
{
    Display *display = XOpenDisplay(NULL);
    XEvent event;
    Status sent;

    if (!display)
        return 0;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = (Window)hWnd;
    event.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)hWnd;
    event.xclient.data.l[1] = msg;
    event.xclient.data.l[2] = wParam;
    event.xclient.data.l[3] = lParam;
    sent = XSendEvent(display, (Window)hWnd, False, NoEventMask, &event);
    XSync(display, False);
    XCloseDisplay(display);
    return sent != 0;
}
