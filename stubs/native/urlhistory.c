/* Stand-in for Internet Explorer's URL history (CoCreateInstance of CUrlHistory): the visits kept in one text file. */
#define _GNU_SOURCE
#include "winapi.h"
#include <inttypes.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>

#define S_FALSE 1
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define STATURLFLAG_ISTOPLEVEL 0x2
#define STATURL_QUERYFLAG_TOPLEVEL 0x00080000

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { uint32_t low, high; } FILETIME;
typedef struct { uint32_t cbSize; uint16_t *pwcsUrl, *pwcsTitle; FILETIME ftLastVisited, ftLastUpdated, ftExpires; uint32_t dwFlags; } STATURL;

/* One visit, a line of the store: last visit (FILETIME, UTC), flags, URL, title, tab-separated, UTF-8. */
typedef struct { uint64_t visited; unsigned flags; char *url, *title; } entry;

/* The history object (IUrlHistoryStg) and its enumerators (IEnumSTATURL, with their snapshot). */
typedef struct {
	void **vtbl;
	int refs;
	uint32_t iid;
	entry *list;
	int count, pos;
	char *filter;
	uint32_t query;
} object;

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

/* CUrlHistory (3C374A40), IUrlHistoryStg (..41) and IEnumSTATURL (..42) differ in their first field only. */
static int is(const GUID *g, uint32_t first)
{
	static const GUID family = { 0x3C374A40, 0xBAE4, 0x11CF, { 0xBF, 0x7D, 0x00, 0xAA, 0x00, 0x69, 0x46, 0xEE } };
	return g->Data1 == first && memcmp(&g->Data2, &family.Data2, 12) == 0;
}

/* UTF-16 (the interfaces' strings) to UTF-8 (the file's); tabs and line breaks become spaces. */
char *to_utf8(const uint16_t *w)
{
	size_t n = 0, i;
	char *s, *p;
	while (w && w[n]) n++;
	p = s = malloc(n * 3 + 1);
	for (i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c == '\t' || c == '\r' || c == '\n') c = ' ';
		if (c < 0x80) *p++ = c;
		else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
		else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
	}
	*p = 0;
	return s;
}

/* UTF-8 to UTF-16 in malloc'd memory: the caller frees the STATURL strings as CoTaskMem, which Mono frees with free(). */
static uint16_t *to_utf16(const char *s)
{
	const unsigned char *p = (const unsigned char *)s;
	uint16_t *w = malloc((strlen(s) + 1) * 2), *q = w;
	while (*p) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more) c &= 0x3F >> more;
		while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
		if (c >= 0x10000) { *q++ = 0xD800 + ((c - 0x10000) >> 10); *q++ = 0xDC00 + (c & 0x3FF); }
		else *q++ = c;
	}
	*q = 0;
	return w;
}

/* $XDG_DATA_HOME/libwinapi/urlhistory (else ~/.local/share/...); make creates its folders. */
static char *store_path(int make)
{
	const char *data = getenv("XDG_DATA_HOME");
	char *path, *c;
	if (data && *data) { if (asprintf(&path, "%s/libwinapi/urlhistory", data) < 0) return NULL; }
	else if (asprintf(&path, "%s/.local/share/libwinapi/urlhistory", getenv("HOME") ? getenv("HOME") : ".") < 0) return NULL;
	for (c = path + 1; make && *c; c++)
		if (*c == '/') { *c = 0; mkdir(path, 0700); *c = '/'; }
	return path;
}

static int load(entry **list)
{
	char *path = store_path(0), *line = NULL, *title;
	size_t size = 0;
	int n = 0, url;
	entry e;
	FILE *f = path ? fopen(path, "r") : NULL;
	*list = NULL;
	free(path);
	if (!f) return 0;
	while (getline(&line, &size, f) > 0) {
		line[strcspn(line, "\r\n")] = 0;
		url = 0;
		if (sscanf(line, "%" SCNu64 "\t%u\t%n", &e.visited, &e.flags, &url) < 2 || !url || !(title = strchr(line + url, '\t'))) continue;
		*title++ = 0;
		e.url = strdup(line + url);
		e.title = strdup(title);
		*list = realloc(*list, (n + 1) * sizeof(entry));
		(*list)[n++] = e;
	}
	free(line);
	fclose(f);
	return n;
}

static void save(const entry *list, int n)
{
	char *path = store_path(1);
	FILE *f = path ? fopen(path, "w") : NULL;
	int i;
	free(path);
	if (!f) return;
	for (i = 0; i < n; i++)
		fprintf(f, "%" PRIu64 "\t%u\t%s\t%s\n", list[i].visited, list[i].flags, list[i].url, list[i].title);
	fclose(f);
}

static void drop(entry *list, int n)
{
	while (n--) { free(list[n].url); free(list[n].title); }
	free(list);
}

static unsigned add_ref(object *o)
{
	return __atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
}

static unsigned release(object *o)
{
	int refs = __atomic_sub_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
	if (refs == 0) {
		drop(o->list, o->count);
		free(o->filter);
		free(o);
	}
	return refs;
}

static HRESULT query(object *o, const GUID *iid, void **out)
{
	if (!out) return E_POINTER;
	*out = NULL;
	if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) != 0 && !is(iid, o->iid)) return E_NOINTERFACE;
	*out = o;
	add_ref(o);
	return S_OK;
}

static HRESULT not_implemented(void)
{
	return E_NOTIMPL;
}

/* A new visit, or the next visit of a URL already there: its time becomes now. */
static HRESULT add_url(object *o, const uint16_t *url, const uint16_t *title, uint32_t flags)
{
	struct timespec now;
	entry *list;
	char *u;
	int n, i;

	if (!url) return E_INVALIDARG;
	u = to_utf8(url);
	n = load(&list);
	for (i = 0; i < n && strcmp(list[i].url, u) != 0; i++) ;
	if (i == n) {
		list = realloc(list, (n + 1) * sizeof(entry));
		list[n++].url = u;
	} else {
		free(u);
		free(list[i].title);
	}
	clock_gettime(CLOCK_REALTIME, &now);
	list[i].visited = ((uint64_t)now.tv_sec + EPOCH_1601) * 10000000 + now.tv_nsec / 100;
	list[i].flags = flags;
	list[i].title = to_utf8(title);
	save(list, n);
	drop(list, n);
	return S_OK;
}

static HRESULT delete_url(object *o, const uint16_t *url, uint32_t flags)
{
	entry *list;
	char *u;
	int n, i, kept = 0;

	if (!url) return E_INVALIDARG;
	u = to_utf8(url);
	n = load(&list);
	for (i = 0; i < n; i++) {
		if (strcmp(list[i].url, u) != 0) list[kept++] = list[i];
		else { free(list[i].url); free(list[i].title); }
	}
	if (kept < n) save(list, kept);
	drop(list, kept);
	free(u);
	return S_OK;
}

/*
 * The next celt visits that pass the filter (URL prefix, any case; top-level only with
 * STATURL_QUERYFLAG_TOPLEVEL). The caller passes pceltFetched as a plain value (a null pointer
 * on Windows, allowed when celt is 1), so it is not written.
 */
static HRESULT next(object *e, uint32_t celt, STATURL *out, uint32_t fetched)
{
	uint32_t got = 0;
	while (got < celt && e->pos < e->count) {
		entry *x = &e->list[e->pos++];
		STATURL *s = &out[got];
		if (e->filter && strncasecmp(x->url, e->filter, strlen(e->filter)) != 0) continue;
		if ((e->query & STATURL_QUERYFLAG_TOPLEVEL) && !(x->flags & STATURLFLAG_ISTOPLEVEL)) continue;
		s->cbSize = sizeof(STATURL);
		s->pwcsUrl = to_utf16(x->url);
		s->pwcsTitle = *x->title ? to_utf16(x->title) : NULL;
		s->ftLastVisited.low = s->ftLastUpdated.low = (uint32_t)x->visited;
		s->ftLastVisited.high = s->ftLastUpdated.high = (uint32_t)(x->visited >> 32);
		s->ftExpires.low = s->ftExpires.high = 0;
		s->dwFlags = x->flags;
		got++;
	}
	return got == celt ? S_OK : S_FALSE;
}

static HRESULT set_filter(object *e, const uint16_t *filter, uint32_t query)
{
	free(e->filter);
	e->filter = filter ? to_utf8(filter) : NULL;
	e->query = query;
	return S_OK;
}

/* IUnknown, then IEnumSTATURL: Next, Skip, Reset, Clone, SetFilter. */
static void *enum_vtbl[] = { query, add_ref, release, next, not_implemented, not_implemented, not_implemented, set_filter };

/* The enumerator lists the visits as the store held them when it was made. */
static HRESULT enum_urls(object *o, object **out)
{
	object *e = calloc(1, sizeof(object));
	e->vtbl = enum_vtbl;
	e->refs = 1;
	e->iid = 0x3C374A42;
	e->count = load(&e->list);
	*out = e;
	return S_OK;
}

/* IUnknown, then IUrlHistoryStg: AddUrl, DeleteUrl, QueryUrl, BindToObject, EnumUrls. */
static void *history_vtbl[] = { query, add_ref, release, add_url, delete_url, not_implemented, not_implemented, enum_urls };

/* Only IE's history class is there. */
WINAPI_EXPORT HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
	object *o;
	HRESULT hr;

	if (!out) return E_POINTER;
	*out = NULL;
	if (!is(clsid, 0x3C374A40)) return REGDB_E_CLASSNOTREG;
	o = calloc(1, sizeof(object));
	o->vtbl = history_vtbl;
	o->refs = 1;
	o->iid = 0x3C374A41;
	hr = query(o, iid, out);
	release(o);
	return hr;
}
