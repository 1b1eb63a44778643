/* Stand-in for the kernel32 and msvcrt calls: INI files, temp file names, file times, threads, FPU control. */
#define _GNU_SOURCE
#include "winapi.h"
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <fenv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>

char *unix_path(const char *path)
{
	char *p = strdup(path ? path : ""), *c;
	for (c = p; *c; c++)
		if (*c == '\\') *c = '/';
	return p;
}

static char *read_file(const char *path, size_t *len)
{
	char *p = unix_path(path), *text = NULL;
	FILE *f = fopen(p, "rb");
	free(p);
	*len = 0;
	if (!f) return NULL;
	fseek(f, 0, SEEK_END);
	long n = ftell(f);
	fseek(f, 0, SEEK_SET);
	if (n >= 0 && (text = malloc(n + 1)) != NULL) {
		*len = fread(text, 1, n, f);
		text[*len] = 0;
	}
	fclose(f);
	return text;
}

/* One line of an INI text: its bounds, and the trimmed name and value of a "[section]" or "key=value" line. */
typedef struct { const char *start, *end, *name, *value; size_t name_len, value_len; int is_section; } ini_line;

static void trim(const char **s, size_t *n)
{
	while (*n && isspace((unsigned char)**s)) { (*s)++; (*n)--; }
	while (*n && isspace((unsigned char)(*s)[*n - 1])) (*n)--;
}

static const char *next_line(const char *p, ini_line *l)
{
	const char *e = p, *eq;
	while (*e && *e != '\n') e++;
	memset(l, 0, sizeof(*l));
	l->start = p;
	l->end = *e ? e + 1 : e;
	l->name = p;
	l->name_len = e - p;
	trim(&l->name, &l->name_len);
	if (l->name_len && l->name[0] == '[') {
		const char *close = memchr(l->name, ']', l->name_len);
		l->is_section = 1;
		l->name++;
		l->name_len = (close ? close : l->name + l->name_len - 1) - l->name;
		trim(&l->name, &l->name_len);
	} else if (l->name_len && l->name[0] != ';' && (eq = memchr(l->name, '=', l->name_len)) != NULL) {
		l->value = eq + 1;
		l->value_len = l->name + l->name_len - l->value;
		l->name_len = eq - l->name;
		trim(&l->name, &l->name_len);
		trim(&l->value, &l->value_len);
	} else {
		l->name = NULL;
	}
	return l->end;
}

static int same(const char *a, size_t n, const char *b)
{
	return strlen(b) == n && strncasecmp(a, b, n) == 0;
}

/* Copies at most size-1 bytes, cutting on a UTF-8 character boundary, and returns the count. */
static int copy_out(char *buf, int size, const char *s, size_t n)
{
	if (n > (size_t)size - 1) {
		n = size - 1;
		while (n && ((unsigned char)s[n] & 0xC0) == 0x80) n--;
	}
	memcpy(buf, s, n);
	buf[n] = 0;
	return (int)n;
}

WINAPI_EXPORT int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *file)
{
	size_t len, n;
	char *text;
	const char *p;
	int in = 0, r;
	ini_line l;

	if (!buf || size <= 0) return 0;
	if (!def) def = "";
	if (section && key && (text = read_file(file, &len)) != NULL) {
		for (p = text; *p; ) {
			p = next_line(p, &l);
			if (l.is_section)
				in = same(l.name, l.name_len, section);
			else if (in && l.value && same(l.name, l.name_len, key)) {
				/* A value in matching quotes comes back without them. */
				n = l.value_len;
				if (n >= 2 && (l.value[0] == '"' || l.value[0] == '\'') && l.value[n - 1] == l.value[0])
					r = copy_out(buf, size, l.value + 1, n - 2);
				else
					r = copy_out(buf, size, l.value, n);
				free(text);
				return r;
			}
		}
		free(text);
	}
	/* The default loses its trailing blanks, as in Windows. */
	n = strlen(def);
	while (n && def[n - 1] == ' ') n--;
	return copy_out(buf, size, def, n);
}

WINAPI_EXPORT BOOL WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
	size_t len = 0;
	char *text, *path;
	const char *p, *insert = NULL, *skip_to = NULL;
	int in = 0;
	ini_line l;
	FILE *f;

	if (!section || !key || !value || !file) return 0;
	text = read_file(file, &len);
	for (p = text ? text : ""; *p; ) {
		const char *prev = p;
		p = next_line(p, &l);
		if (l.is_section) {
			if (in) break;
			if ((in = same(l.name, l.name_len, section)) != 0) insert = p;
		} else if (in && l.value && same(l.name, l.name_len, key)) {
			insert = prev;
			skip_to = p;
			break;
		} else if (in && l.name_len) {
			insert = p;
		}
	}
	path = unix_path(file);
	f = fopen(path, "wb");
	free(path);
	if (!f) { free(text); return 0; }
	if (insert) {
		fwrite(text, 1, insert - text, f);
		if (insert > text && insert[-1] != '\n') fputs("\r\n", f);
		fprintf(f, "%s=%s\r\n", key, value);
		p = skip_to ? skip_to : insert;
		fwrite(p, 1, text + len - p, f);
	} else {
		if (len) fwrite(text, 1, len, f);
		if (len && text[len - 1] != '\n') fputs("\r\n", f);
		fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
	}
	free(text);
	return fclose(f) == 0;
}

/* Creates <path>/<first 3 chars of prefix><hex number>.TMP as Windows does and returns the number. */
WINAPI_EXPORT unsigned GetTempFileName(const char *path, const char *prefix, unsigned unique, char *buf)
{
	char *dir = unix_path(path);
	size_t dl = strlen(dir);
	unsigned n = unique & 0xFFFF, i;
	const char *sep = (dl && dir[dl - 1] == '/') ? "" : "/";
	int fd;

	if (unique) {
		snprintf(buf, 260, "%s%s%.3s%X.TMP", dir, sep, prefix ? prefix : "", n);
		free(dir);
		return n;
	}
	n = (unsigned)time(NULL) ^ (unsigned)getpid();
	for (i = 0; i < 0xFFFF; i++) {
		n = ((n + 1) & 0xFFFF) ? (n + 1) & 0xFFFF : 1;
		snprintf(buf, 260, "%s%s%.3s%X.TMP", dir, sep, prefix ? prefix : "", n);
		if ((fd = open(buf, O_CREAT | O_EXCL | O_WRONLY, 0644)) >= 0) {
			close(fd);
			free(dir);
			return n;
		}
		if (errno != EEXIST) break;
	}
	free(dir);
	buf[0] = 0;
	return 0;
}

WINAPI_EXPORT int GetCurrentThreadId(void)
{
	return (int)syscall(SYS_gettid);
}

/* The DLLs this library answers for load; anything else is not found. */
WINAPI_EXPORT intptr_t LoadLibrary(const char *name)
{
	static const char *const served[] = { "uxtheme", "kernel32", "user32", "shlwapi", "wininet", "urlmon", "ole32", "imm32", "shell32", "shdocvw" };
	size_t i, n = name ? strcspn(name, ".") : 0;
	for (i = 0; name && i < sizeof(served) / sizeof(*served); i++)
		if (same(name, n, served[i]) && (!name[n] || strcasecmp(name + n, ".dll") == 0))
			return (intptr_t)i + 1;
	return 0;
}

WINAPI_EXPORT BOOL FreeLibrary(intptr_t module)
{
	return module > 0;
}

typedef struct { uint32_t low, high; } FILETIME;
typedef struct { uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;

WINAPI_EXPORT BOOL FileTimeToSystemTime(const FILETIME *ft, SYSTEMTIME *st)
{
	uint64_t t = ((uint64_t)ft->high << 32) | ft->low;
	time_t secs;
	struct tm tm;

	if (t >> 63) return 0;
	secs = (time_t)((int64_t)(t / 10000000) - EPOCH_1601);
	if (!gmtime_r(&secs, &tm)) return 0;
	st->wYear = tm.tm_year + 1900;
	st->wMonth = tm.tm_mon + 1;
	st->wDayOfWeek = tm.tm_wday;
	st->wDay = tm.tm_mday;
	st->wHour = tm.tm_hour;
	st->wMinute = tm.tm_min;
	st->wSecond = tm.tm_sec;
	st->wMilliseconds = (t / 10000) % 1000;
	return 1;
}

/* Like Windows, shifts by the time zone's offset in force now. */
WINAPI_EXPORT BOOL FileTimeToLocalFileTime(const FILETIME *ft, FILETIME *local)
{
	time_t now = time(NULL);
	struct tm tm;
	uint64_t t = ((uint64_t)ft->high << 32) | ft->low;

	if (!localtime_r(&now, &tm)) return 0;
	t += (int64_t)tm.tm_gmtoff * 10000000;
	local->low = (uint32_t)t;
	local->high = (uint32_t)(t >> 32);
	return 1;
}

/* msvcrt's _controlfp: exception masks (_MCW_EM) and rounding (_MCW_RC) in the Windows bit layout. */
WINAPI_EXPORT unsigned _controlfp(unsigned value, unsigned mask)
{
	static const struct { unsigned win; int fe; } ex[] = {
		{ 0x10, FE_INVALID }, { 0x08, FE_DIVBYZERO }, { 0x04, FE_OVERFLOW }, { 0x02, FE_UNDERFLOW }, { 0x01, FE_INEXACT } };
	static const int rc[] = { FE_TONEAREST, FE_DOWNWARD, FE_UPWARD, FE_TOWARDZERO };
	unsigned i, cw = 0;
	int on;

	for (i = 0; i < 5; i++) {
		if (mask & ex[i].win) {
			if (value & ex[i].win) fedisableexcept(ex[i].fe); else feenableexcept(ex[i].fe);
		}
	}
	if (mask & 0x300)
		fesetround(rc[(value >> 8) & 3]);
	on = fegetexcept();
	for (i = 0; i < 5; i++)
		if (!(on & ex[i].fe)) cw |= ex[i].win;
	for (i = 0; i < 4; i++)
		if (fegetround() == rc[i]) cw |= i << 8;
	return cw;
}
