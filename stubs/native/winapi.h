/* Shared helpers of the Windows DLL stand-in (libwinapi.so); strings arrive as UTF-8. */
#ifndef WINAPI_STUB_H
#define WINAPI_STUB_H

#include <stddef.h>
#include <stdint.h>

#define WINAPI_EXPORT __attribute__((visibility("default")))

typedef int BOOL;
typedef int32_t HRESULT;
#define S_OK 0
#define E_FAIL ((HRESULT)0x80004005)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_POINTER ((HRESULT)0x80004003)
#define E_INVALIDARG ((HRESULT)0x80070057)

/* FILETIME counts 100 ns units since 1601-01-01 UTC. */
#define EPOCH_1601 11644473600LL

/* Copy of a Windows path with its backslashes turned into slashes; free() it. */
char *unix_path(const char *path);

/* UTF-16 to UTF-8, tabs and line breaks as spaces (urlhistory.c); free() it. */
char *to_utf8(const uint16_t *w);

/* MAPVK_VK_TO_CHAR (2): the unshifted character of a virtual key (user32.c). */
int MapVirtualKey(int code, int type);

#endif
