/* Stand-in for user32's messages, hot keys, key state, mouse hooks and foreground window, done through the X server ($DISPLAY) that Mono's windows live on. */
#define _GNU_SOURCE
#include "winapi.h"
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XRes.h>
#include <X11/extensions/XInput2.h>
#include <ctype.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

#define WM_COPYDATA 0x004A
#define WM_HOTKEY 0x0312
#define WH_MOUSE 7

/*
 * The library's own connection, opened when it loads and shared by the threads (Xlib locks it).
 * Its listener thread takes WM_COPYDATA from other processes on a socket named after this
 * process, the key presses of the hot keys grabbed here, and the mouse buttons (XInput2's raw
 * events, which come whoever grabs the pointer) for a WH_MOUSE hook.
 */
static Display *dpy;
static Window requestor;
static Atom post_atom, sync_atom, targets_atom;
static int listener = -1, xi_opcode = -1;
static XErrorHandler next_handler;

typedef struct { Window hwnd; int id, vk, modifiers; KeyCode code; unsigned mask; } hotkey;
static hotkey hotkeys[16];
static int hotkey_count;
static pthread_mutex_t hotkey_lock = PTHREAD_MUTEX_INITIALIZER;

/* What another process sends: the message, then data_size bytes of COPYDATASTRUCT.lpData. */
typedef struct { uint32_t hwnd, msg; int64_t wparam, data; uint32_t data_size; } sent_message;
typedef struct { intptr_t dwData; int cbData; void *lpData; } COPYDATASTRUCT;
typedef struct { int x, y; void *hwnd; unsigned wHitTestCode; uintptr_t dwExtraInfo; } MOUSEHOOKSTRUCT;

/* The procedure of the WH_MOUSE hook, while one is set. */
static int (*mouse_proc)(int, intptr_t, MOUSEHOOKSTRUCT *);
static int mouse_hook;

/* Errors on this connection (a window gone before its message comes) pass; Xlib's own handler would end the process. */
static int ignore_own_errors(Display *d, XErrorEvent *e)
{
	return d == dpy || !next_handler ? 0 : next_handler(d, e);
}

static void socket_name(struct sockaddr_un *a, int pid)
{
	memset(a, 0, sizeof(*a));
	a->sun_family = AF_UNIX;
	snprintf(a->sun_path + 1, sizeof(a->sun_path) - 1, "libwinapi.%d", pid);
}

/* Mono's X11 driver takes a ClientMessage of _SWF_PostMessageAtom as a message posted to hwnd. */
static int post(Window hwnd, long msg, long wparam, long lparam)
{
	XEvent e = { .xclient = { .type = ClientMessage, .window = hwnd, .message_type = post_atom, .format = 32 } };
	int r;
	e.xclient.data.l[0] = hwnd;
	e.xclient.data.l[1] = msg;
	e.xclient.data.l[2] = wparam;
	e.xclient.data.l[3] = lparam;
	r = XSendEvent(dpy, hwnd, False, NoEventMask, &e);
	XFlush(dpy);
	return r != 0;
}

static int window_pid(Window hwnd);

/* A call of the mouse hook: the procedure, the message and its MOUSEHOOKSTRUCT. */
typedef struct { int (*proc)(int, intptr_t, MOUSEHOOKSTRUCT *); intptr_t msg; MOUSEHOOKSTRUCT m; } hook_call;

static void *call_hook(void *arg)
{
	hook_call *c = arg;
	c->proc(0, c->msg, &c->m);
	return NULL;
}

static int handled(Window hwnd);

/* The buttons noted for the mouse hook and not yet passed to it, oldest first. */
static hook_call noted[16];
static int noted_count, calling;

/*
 * A button (left, middle, right) pressed over a window of this process, and its release wherever
 * it is (the window holds the mouse capture), are noted for the mouse hook as its message
 * (HC_ACTION) as they come, with the window under the pointer then, whether a hook is set yet or
 * not: the hook set when the program handles an earlier event sees it, as on Windows.
 */
static void mouse_button(XEvent *e)
{
	static const int messages[] = { 0x201, 0x207, 0x204 };
	static Window pressed[3];
	hook_call c = { NULL };
	Window root, child = DefaultRootWindow(dpy), w;
	int x, y, button, press;
	unsigned mask;

	if (!XGetEventData(dpy, &e->xcookie)) return;
	button = ((XIRawEvent *)e->xcookie.data)->detail;
	press = e->xcookie.evtype == XI_RawButtonPress;
	XFreeEventData(dpy, &e->xcookie);
	if (button < 1 || button > 3) return;
	do {
		w = child;
	} while (XQueryPointer(dpy, w, &root, &child, &c.m.x, &c.m.y, &x, &y, &mask) && child != None);
	if (press) pressed[button - 1] = window_pid(w) == getpid() ? w : 0;
	/* WM_xBUTTONUP follows WM_xBUTTONDOWN. */
	c.msg = messages[button - 1] + !press;
	c.m.hwnd = (void *)pressed[button - 1];
	if (c.m.hwnd && noted_count < (int)(sizeof(noted) / sizeof(*noted))) noted[noted_count++] = c;
}

/*
 * Passes the buttons noted to the mouse hook in turn, each once the window's process has handled
 * the X events up to the button's, then what it sent itself on handling them (a drag's drop). The
 * procedure runs on a thread that ends after it: Mono waits at its exit for a thread that ran
 * managed code and lives on.
 */
static void call_hooks(void)
{
	pthread_t thread;
	hook_call c;
	int i, j;

	if (calling) return;
	for (calling = 1; noted_count > 0; ) {
		c = noted[0];
		memmove(noted, noted + 1, --noted_count * sizeof(*noted));
		for (i = 0; i < 2 && handled((Window)c.m.hwnd); i++);
		/* A release with a newer press of its button noted belongs to a click handled before the hook was set. */
		for (j = 0; j < noted_count && noted[j].msg != c.msg - 1; j++);
		if (i == 2 && j == noted_count && (c.proc = mouse_proc) && pthread_create(&thread, NULL, call_hook, &c) == 0) pthread_join(thread, NULL);
	}
	calling = 0;
}

static void handle(XEvent *e)
{
	int i;
	if (e->type == GenericEvent && e->xcookie.extension == xi_opcode) {
		mouse_button(e);
		call_hooks();
	}
	if (e->type != KeyPress) return;
	pthread_mutex_lock(&hotkey_lock);
	for (i = 0; i < hotkey_count; i++) {
		hotkey *h = &hotkeys[i];
		if (h->code == e->xkey.keycode && h->mask == (e->xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)))
			post(h->hwnd, WM_HOTKEY, h->id, h->vk << 16 | h->modifiers);
	}
	pthread_mutex_unlock(&hotkey_lock);
}

/* The answer to this library's SelectionRequest, the window's end, or a mouse button. */
static Bool sync_event(Display *d, XEvent *e, XPointer hwnd)
{
	return (e->type == SelectionNotify && e->xselection.selection == sync_atom)
		|| (e->type == DestroyNotify && e->xdestroywindow.window == *(Window *)hwnd)
		|| (e->type == GenericEvent && e->xcookie.extension == xi_opcode);
}

/*
 * Waits until the window's process has handled what was sent to the window before: Mono reads X
 * events only while it has no message left to handle, answers a SelectionRequest (every X client
 * answers one) as it reads it, and stops reading at a key event. So a key release (of no key) goes
 * ahead of the request, and the answer comes once all before it is handled. Other events stay
 * queued here, in their order, but mouse buttons. 0 once the window is gone.
 */
static int handled(Window hwnd)
{
	XEvent e = { .xkey = { .type = KeyRelease, .window = hwnd, .root = DefaultRootWindow(dpy), .same_screen = True } };
	struct pollfd p = { ConnectionNumber(dpy), POLLIN };
	XWindowAttributes a;

	XSelectInput(dpy, hwnd, StructureNotifyMask);
	if (!XGetWindowAttributes(dpy, hwnd, &a)) return 0;
	XSendEvent(dpy, hwnd, False, NoEventMask, &e);
	e = (XEvent){ .xselectionrequest = { .type = SelectionRequest, .owner = hwnd, .requestor = requestor,
		.selection = sync_atom, .target = targets_atom, .property = sync_atom, .time = CurrentTime } };
	XSendEvent(dpy, hwnd, False, NoEventMask, &e);
	XFlush(dpy);
	for (;;) {
		while (!XCheckIfEvent(dpy, &e, sync_event, (XPointer)&hwnd)) poll(&p, 1, 200);
		if (e.type != GenericEvent) return e.type == SelectionNotify;
		/* A button is noted as it comes, the pointer being where it was pressed. */
		mouse_button(&e);
	}
}

/*
 * A WM_COPYDATA from another process: its data goes into this process's memory below 2 GB (a
 * ClientMessage carries 32 bits a value) behind a COPYDATASTRUCT, and the message is posted to
 * the window; once it is handled, the sender is told.
 */
static void serve(int fd)
{
	sent_message m;
	COPYDATASTRUCT *cds = MAP_FAILED;
	size_t size = 0;
	int64_t result = 0;

	if (recv(fd, &m, sizeof(m), MSG_WAITALL) == sizeof(m) && m.msg == WM_COPYDATA && m.data_size < (1u << 24)) {
		size = sizeof(*cds) + m.data_size + 1;
		cds = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
	}
	if (cds != MAP_FAILED && (uintptr_t)cds < 0x80000000u && recv(fd, cds + 1, m.data_size, MSG_WAITALL) == (ssize_t)m.data_size) {
		cds->dwData = m.data;
		cds->cbData = m.data_size;
		cds->lpData = cds + 1;
		if (post(m.hwnd, m.msg, m.wparam, (long)cds)) handled(m.hwnd);
	}
	if (cds != MAP_FAILED) munmap(cds, size);
	send(fd, &result, sizeof(result), MSG_NOSIGNAL);
	close(fd);
}

static void *listen_loop(void *unused)
{
	struct pollfd p[2] = { { listener, POLLIN }, { ConnectionNumber(dpy), POLLIN } };
	XEvent e;

	for (;;) {
		while (XPending(dpy)) {
			XNextEvent(dpy, &e);
			handle(&e);
		}
		/* Another thread's round trip may queue events without the socket waking this one. */
		if (poll(p, 2, 200) > 0 && (p[0].revents & POLLIN)) {
			int fd = accept4(listener, NULL, NULL, SOCK_CLOEXEC);
			if (fd >= 0) serve(fd);
			call_hooks();
		}
	}
	return NULL;
}

__attribute__((constructor)) static void start(void)
{
	struct sockaddr_un a;
	pthread_t thread;
	int major, minor;

	XInitThreads();
	if (!(dpy = XOpenDisplay(NULL))) return;
	next_handler = XSetErrorHandler(ignore_own_errors);
	post_atom = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
	sync_atom = XInternAtom(dpy, "_LIBWINAPI_SYNC", False);
	targets_atom = XInternAtom(dpy, "TARGETS", False);
	requestor = XCreateSimpleWindow(dpy, DefaultRootWindow(dpy), 0, 0, 1, 1, 0, 0, 0);
	/* XInput 2.1 and later send raw events regardless of grabs. */
	if (XQueryExtension(dpy, "XInputExtension", &xi_opcode, &major, &minor) && (major = 2, minor = 2, XIQueryVersion(dpy, &major, &minor) == Success)) {
		unsigned char bits[XIMaskLen(XI_LASTEVENT)] = { 0 };
		XIEventMask mask = { XIAllMasterDevices, sizeof(bits), bits };
		XISetMask(bits, XI_RawButtonPress);
		XISetMask(bits, XI_RawButtonRelease);
		XISelectEvents(dpy, DefaultRootWindow(dpy), &mask, 1);
	}
	socket_name(&a, getpid());
	listener = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
	if (listener < 0 || bind(listener, (struct sockaddr *)&a, sizeof(a)) != 0 || listen(listener, 8) != 0
	    || pthread_create(&thread, NULL, listen_loop, NULL) != 0) {
		if (listener >= 0) close(listener);
		listener = -1;
		return;
	}
	pthread_detach(thread);
}

/* The process whose X client made the window, through the X-Resource extension. */
static int window_pid(Window hwnd)
{
	XResClientIdSpec spec = { hwnd, XRES_CLIENT_ID_PID_MASK };
	XResClientIdValue *ids = NULL;
	long n = 0, i;
	int pid = -1;

	if (XResQueryClientIds(dpy, 1, &spec, &n, &ids) != Success) return -1;
	for (i = 0; i < n && pid < 0; i++) pid = XResGetClientPid(&ids[i]);
	XResClientIdsDestroy(n, ids);
	return pid;
}

/*
 * WM_COPYDATA goes to the window's process (its copy of this library), which hands it to the
 * window and answers once it is handled; the window procedure's result does not come back, so
 * the answer is 0. Other messages are not sent.
 */
WINAPI_EXPORT intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	const COPYDATASTRUCT *cds = (const COPYDATASTRUCT *)lparam;
	sent_message m = { (uint32_t)(uintptr_t)hwnd, msg, wparam, 0, 0 };
	struct sockaddr_un a;
	int64_t result = 0;
	int pid, fd;

	if (!dpy || !hwnd || msg != WM_COPYDATA || !cds || cds->cbData < 0 || (pid = window_pid(m.hwnd)) <= 0) return 0;
	m.data = cds->dwData;
	m.data_size = cds->lpData ? cds->cbData : 0;
	socket_name(&a, pid);
	if ((fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0)) < 0) return 0;
	if (connect(fd, (struct sockaddr *)&a, sizeof(a)) == 0 && send(fd, &m, sizeof(m), MSG_NOSIGNAL) == sizeof(m)
	    && send(fd, cds->lpData, m.data_size, MSG_NOSIGNAL) == (ssize_t)m.data_size)
		recv(fd, &result, sizeof(result), MSG_WAITALL);
	close(fd);
	return (intptr_t)result;
}

WINAPI_EXPORT BOOL PostMessage(void *hwnd, int msg, int wparam, int lparam)
{
	return dpy && hwnd && post((Window)hwnd, msg, wparam, lparam);
}

/* The X key of a virtual key: letters, digits and the OEM keys by their character (MapVirtualKey), the rest by name. */
static KeySym vk_keysym(int vk)
{
	static const KeySym named[] = { XK_Prior, XK_Next, XK_End, XK_Home, XK_Left, XK_Up, XK_Right, XK_Down };
	static const KeySym modifier[] = { XK_Shift_L, XK_Control_L, XK_Alt_L };
	int c;

	if (vk >= 0x10 && vk <= 0x12) return modifier[vk - 0x10];
	if (vk >= 0x21 && vk <= 0x28) return named[vk - 0x21];
	if (vk >= 0x60 && vk <= 0x69) return XK_KP_0 + vk - 0x60;
	if (vk >= 0x6A && vk <= 0x6F) return XK_KP_Multiply + vk - 0x6A;
	if (vk >= 0x70 && vk <= 0x87) return XK_F1 + vk - 0x70;
	switch (vk) {
	case 0x13: return XK_Pause;
	case 0x2D: return XK_Insert;
	case 0x2E: return XK_Delete;
	}
	c = MapVirtualKey(vk, 2);
	/* Backspace, Tab, Return and Escape are 0xFF00 plus their character; the others are the character. */
	return c > 0 && c < 0x20 ? 0xFF00 | c : (KeySym)tolower(c);
}

/* The key is grabbed on the root window with Caps Lock and Num Lock (Mod2) on or off. */
static void grab(const hotkey *h, int on)
{
	static const unsigned locks[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };
	Window root = DefaultRootWindow(dpy);
	int i;
	for (i = 0; i < 4; i++) {
		if (on) XGrabKey(dpy, h->code, h->mask | locks[i], root, False, GrabModeAsync, GrabModeAsync);
		else XUngrabKey(dpy, h->code, h->mask | locks[i], root);
	}
	XFlush(dpy);
}

/* MOD_ALT, MOD_CONTROL, MOD_SHIFT and MOD_WIN are Mod1, Control, Shift and Mod4; a press posts WM_HOTKEY. */
WINAPI_EXPORT BOOL RegisterHotKey(void *hwnd, int id, int modifiers, int vk)
{
	hotkey h = { (Window)hwnd, id, vk, modifiers, 0,
		(modifiers & 1 ? Mod1Mask : 0) | (modifiers & 2 ? ControlMask : 0) | (modifiers & 4 ? ShiftMask : 0) | (modifiers & 8 ? Mod4Mask : 0) };
	BOOL ok;

	if (!dpy || !hwnd || !(h.code = XKeysymToKeycode(dpy, vk_keysym(vk)))) return 0;
	pthread_mutex_lock(&hotkey_lock);
	if ((ok = hotkey_count < (int)(sizeof(hotkeys) / sizeof(*hotkeys))) != 0) {
		hotkeys[hotkey_count++] = h;
		grab(&h, 1);
	}
	pthread_mutex_unlock(&hotkey_lock);
	return ok;
}

WINAPI_EXPORT BOOL UnregisterHotKey(void *hwnd, int id)
{
	BOOL found = 0;
	int i;

	pthread_mutex_lock(&hotkey_lock);
	for (i = 0; i < hotkey_count; i++) {
		if (hotkeys[i].hwnd == (Window)hwnd && hotkeys[i].id == id) {
			grab(&hotkeys[i], 0);
			hotkeys[i--] = hotkeys[--hotkey_count];
			found = 1;
		}
	}
	pthread_mutex_unlock(&hotkey_lock);
	return found;
}

/* Down (0x8000, a negative short) when the X server has the key pressed; Shift, Ctrl and Alt count either side's key. */
WINAPI_EXPORT short GetKeyState(int vk)
{
	KeySym sym = vk_keysym(vk);
	char keys[32];
	int i;

	if (!dpy || !sym) return 0;
	XQueryKeymap(dpy, keys);
	for (i = 0; i < (vk >= 0x10 && vk <= 0x12 ? 2 : 1); i++) {
		KeyCode code = XKeysymToKeycode(dpy, sym + i);
		if (code && (keys[code >> 3] & (1 << (code & 7)))) return (short)0x8000;
	}
	return 0;
}

/* A WH_MOUSE hook gets the mouse buttons of the program's windows; other hooks are accepted and never called. */
WINAPI_EXPORT int SetWindowsHookEx(int id, void *proc, void *instance, int thread)
{
	static int next_hook;
	if (!proc) return 0;
	if (id == WH_MOUSE) {
		mouse_proc = proc;
		mouse_hook = next_hook + 1;
	}
	return ++next_hook;
}

WINAPI_EXPORT BOOL UnhookWindowsHookEx(int hook)
{
	if (hook != 0 && hook == mouse_hook) mouse_proc = NULL;
	return hook != 0;
}

WINAPI_EXPORT int CallNextHookEx(int hook, int code, intptr_t wparam, intptr_t lparam)
{
	return 0;
}

/* The top-level window of this process that holds the window: its highest ancestor made here. */
static Window top_level(Window w)
{
	Window root, parent, *children;
	unsigned n;

	while (XQueryTree(dpy, w, &root, &parent, &children, &n)) {
		if (children) XFree(children);
		if (parent == root || window_pid(parent) != getpid()) break;
		w = parent;
	}
	return w;
}

/*
 * The program's top-level window that holds the input focus, by the handle Mono gives a form
 * (the client window inside the top-level one); 0 when another program's window has it.
 */
WINAPI_EXPORT void *GetForegroundWindow(void)
{
	Window focus, root, parent, *children = NULL, w = 0;
	int revert;
	unsigned n;

	if (!dpy) return NULL;
	XGetInputFocus(dpy, &focus, &revert);
	if (focus == None || focus == PointerRoot || window_pid(focus) != getpid()) return NULL;
	if (XQueryTree(dpy, top_level(focus), &root, &parent, &children, &n) && n > 0) w = children[0];
	if (children) XFree(children);
	return (void *)w;
}

/* Activates the window: through the window manager's _NET_ACTIVE_WINDOW where one runs (owns WM_Sn), else raised and given the focus. */
WINAPI_EXPORT BOOL SetForegroundWindow(void *hwnd)
{
	Window w;
	char wm[16];

	if (!dpy || !hwnd) return 0;
	w = top_level((Window)hwnd);
	snprintf(wm, sizeof(wm), "WM_S%d", DefaultScreen(dpy));
	if (XGetSelectionOwner(dpy, XInternAtom(dpy, wm, False)) != None) {
		/* Source 2, as a pager asks: window managers do not refuse it. */
		XEvent e = { .xclient = { .type = ClientMessage, .window = w, .message_type = XInternAtom(dpy, "_NET_ACTIVE_WINDOW", False), .format = 32,
			.data.l = { 2, CurrentTime } } };
		XSendEvent(dpy, DefaultRootWindow(dpy), False, SubstructureRedirectMask | SubstructureNotifyMask, &e);
	} else {
		XRaiseWindow(dpy, w);
		XSetInputFocus(dpy, w, RevertToParent, CurrentTime);
	}
	XFlush(dpy);
	return 1;
}
