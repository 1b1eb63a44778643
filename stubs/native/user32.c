/* Stand-in for user32, imm32, uxtheme, ole32, shell32 and shdocvw: the answers of a desktop with no Windows services (messages, hot keys, key state, mouse hooks and the foreground window: x11.c). */
#define _GNU_SOURCE
#include "winapi.h"
#include <dlfcn.h>
#include <string.h>
#include <sys/syscall.h>
#include <unistd.h>

/* MAPVK_VK_TO_CHAR (2) on a US layout: the unshifted character of a virtual key, 0 for none. */
WINAPI_EXPORT int MapVirtualKey(int code, int type)
{
	static const char oem[] = ";=,-./`", oem2[] = "[\\]'";
	if (type != 2) return 0;
	if ((code >= '0' && code <= '9') || (code >= 'A' && code <= 'Z')) return code;
	if (code >= 0x60 && code <= 0x69) return '0' + code - 0x60;
	switch (code) {
	case 0x08: case 0x09: case 0x0D: case 0x1B: case 0x20: return code;
	case 0x6A: return '*';
	case 0x6B: return '+';
	case 0x6D: return '-';
	case 0x6E: return '.';
	case 0x6F: return '/';
	}
	if (code >= 0xBA && code <= 0xC0) return oem[code - 0xBA];
	if (code >= 0xDB && code <= 0xDE) return oem2[code - 0xDB];
	return 0;
}

WINAPI_EXPORT BOOL MessageBeep(int type)
{
	return 1;
}

/* Every window of the program belongs to its UI thread. */
WINAPI_EXPORT intptr_t GetWindowThreadProcessId(void *hwnd, int *pid)
{
	if (!hwnd) return 0;
	if (pid) *pid = getpid();
	return (intptr_t)syscall(SYS_gettid);
}

WINAPI_EXPORT BOOL AttachThreadInput(intptr_t from, intptr_t to, int attach)
{
	return from != 0 && to != 0;
}

/* A broadcast reaches no other window, so it is done at once. */
WINAPI_EXPORT intptr_t SendMessageTimeout(int hwnd, int msg, int wparam, const char *lparam, int flags, int timeout, int *result)
{
	if (result) *result = 0;
	return 1;
}

/* No input method: windows have no input context. */
WINAPI_EXPORT void *ImmGetContext(void *hwnd)
{
	return NULL;
}

WINAPI_EXPORT BOOL ImmReleaseContext(void *hwnd, void *imc)
{
	return 1;
}

WINAPI_EXPORT BOOL ImmSetOpenStatus(void *imc, BOOL open)
{
	return imc != NULL;
}

/* No visual style is active, so the callers take their unthemed path. */
WINAPI_EXPORT int IsThemeActive(void)
{
	return 0;
}

WINAPI_EXPORT void *OpenThemeData(void *hwnd, const void *classes)
{
	return NULL;
}

WINAPI_EXPORT void CloseThemeData(void *theme)
{
}

WINAPI_EXPORT void DrawThemeParentBackground(void *hwnd, void *hdc, void *rect)
{
}

WINAPI_EXPORT void DrawThemeBackground(void *theme, void *hdc, int part, int state, void *rect, void *clip)
{
}

/* No OLE object can draw itself into a device context here. */
WINAPI_EXPORT HRESULT OleDraw(void *unknown, int aspect, void *hdc, void *bounds)
{
	return E_NOTIMPL;
}

/*
 * No shell icons here: SHGFI_ICON (0x100) gives a blank 16x16 icon made by libgdiplus (an HICON
 * there is a bitmap), which System.Drawing's Icon.FromHandle takes. It goes in hIcon, the
 * structure's first field; the rest stays empty.
 */
WINAPI_EXPORT intptr_t SHGetFileInfo(const char *path, unsigned attributes, void **info, unsigned size, unsigned flags)
{
	static int (*from_scan0)(int, int, int, int, void *, void **), (*to_icon)(void *, void **), (*dispose)(void *);
	void *gdiplus, *bitmap = NULL;

	if (!info || size < sizeof(void *)) return 0;
	memset(info, 0, size);
	if (!(flags & 0x100)) return 1;
	if (!from_scan0 && (gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY)) != NULL) {
		to_icon = dlsym(gdiplus, "GdipCreateHICONFromBitmap");
		dispose = dlsym(gdiplus, "GdipDisposeImage");
		from_scan0 = dlsym(gdiplus, "GdipCreateBitmapFromScan0");
	}
	/* PixelFormat32bppARGB with no pixels given: a cleared, transparent bitmap. */
	if (!from_scan0 || !to_icon || !dispose || from_scan0(16, 16, 0, 0x26200A, NULL, &bitmap) != 0) return 0;
	to_icon(bitmap, info);
	dispose(bitmap);
	return *info != NULL;
}

/* An HICON from SHGetFileInfo above is a libgdiplus image, so destroying it disposes that image. */
WINAPI_EXPORT BOOL DestroyIcon(void *icon)
{
	static int (*dispose)(void *);
	void *gdiplus;

	if (!dispose && (gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY)) != NULL)
		dispose = dlsym(gdiplus, "GdipDisposeImage");
	return icon && dispose && dispose(icon) == 0;
}

/* Internet Explorer's favorites dialog is not there. */
WINAPI_EXPORT BOOL DoOrganizeFavDlg(void *hwnd, const char *root)
{
	return 0;
}
