/* Stand-in for shlwapi, wininet, urlmon and shdocvw's DoFileDownload: URL escaping, offline state, and downloads by file copy or libcurl. */
#define _GNU_SOURCE
#include "winapi.h"
#include <ctype.h>
#include <curl/curl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <fcntl.h>
#include <unistd.h>

/* The characters UrlEscape escapes with no flags (besides controls and U+0080-U+00FF). */
static int unsafe(unsigned c)
{
	return c <= 0x20 || (c >= 0x7F && c <= 0xFF) || (c < 0x80 && strchr("<>\"{}|\\^[]`&", (int)c));
}

/*
 * UrlEscape with flags 0, as the wide-character version works: escapes up to the first '?' or
 * '#', leaves characters above U+00FF as they are (here: their UTF-8 bytes), and in http(s) URLs
 * turns backslashes into slashes. *len is the buffer size in, the length written (or needed) out.
 */
WINAPI_EXPORT HRESULT UrlEscape(const char *url, char *out, int *len, int flags)
{
	const unsigned char *s = (const unsigned char *)url;
	int http = url && (strncasecmp(url, "http:", 5) == 0 || strncasecmp(url, "https:", 6) == 0);
	int need = 0, stop = 0, n, i;
	char next[8];

	if (!url || !out || !len || *len <= 0) return E_INVALIDARG;
	while (*s) {
		unsigned c = *s;
		int bytes = 1;
		if (c >= 0xC0 && (s[1] & 0xC0) == 0x80) {
			bytes = c >= 0xF0 ? 4 : c >= 0xE0 ? 3 : 2;
			c = bytes == 2 ? ((c & 0x1F) << 6) | (s[1] & 0x3F) : 0x100;
		}
		if (c == '?' || c == '#') stop = 1;
		if (c == '\\' && http && !stop) c = '/';
		if (unsafe(c) && !stop) {
			n = snprintf(next, sizeof(next), "%%%02X", c);
		} else {
			for (n = 0; n < bytes; n++) next[n] = c == '/' ? '/' : (char)s[n];
		}
		for (i = 0; i < n; i++, need++)
			if (need < *len) out[need] = next[i];
		s += bytes;
	}
	if (need < *len) {
		out[need] = 0;
		*len = need;
		return S_OK;
	}
	*len = need + 1;
	return E_POINTER;
}

/* No browser cookie store to read. */
WINAPI_EXPORT BOOL InternetGetCookie(const char *url, const char *name, char *data, int *size)
{
	return 0;
}

/* INTERNET_OPTION_CONNECTED_STATE (50): the program's offline mode, kept for the process. */
typedef struct { int state, flags; } CONNECTED_INFO;
static int connected_state = 1;

WINAPI_EXPORT BOOL InternetSetOption(int handle, int option, const CONNECTED_INFO *info, int size)
{
	if (option != 50 || !info || size < (int)sizeof(*info)) return 0;
	connected_state = info->state;
	return 1;
}

WINAPI_EXPORT BOOL InternetQueryOption(int handle, int option, int *buf, int *size)
{
	if (option != 50 || !buf || !size || *size < (int)sizeof(int)) return 0;
	*buf = connected_state;
	*size = sizeof(int);
	return 1;
}

/* No session options (such as the user agent) to hand out. */
WINAPI_EXPORT HRESULT UrlMkGetSessionOption(int option, char *buf, int len, int *needed, int reserved)
{
	if (buf && len > 0) buf[0] = 0;
	if (needed) *needed = 0;
	return E_INVALIDARG;
}

/* Internet Explorer feature switches have nothing to change here. */
WINAPI_EXPORT HRESULT CoInternetSetFeatureEnabled(int feature, int flags, BOOL enable)
{
	return S_OK;
}

/* An http(s) address's body through libcurl, which follows redirects; 0 on success. */
static int http_get(const char *url, FILE *out)
{
	CURL *curl = curl_easy_init();
	int r = -1;

	if (!curl) return -1;
	curl_easy_setopt(curl, CURLOPT_URL, url);
	curl_easy_setopt(curl, CURLOPT_WRITEDATA, out);
	curl_easy_setopt(curl, CURLOPT_FOLLOWLOCATION, 1L);
	curl_easy_setopt(curl, CURLOPT_FAILONERROR, 1L);
	if (curl_easy_perform(curl) == CURLE_OK) r = 0;
	curl_easy_cleanup(curl);
	return r;
}

/* Saves a file:, http: or https: URL (or a local path) to a file, written only once the transfer has succeeded; S_OK on success. */
WINAPI_EXPORT HRESULT URLDownloadToFile(void *caller, const char *url, const char *file, int reserved, void *callback)
{
	char *dest = unix_path(file), *part = NULL, *src = NULL, buf[8192];
	FILE *out = NULL, *in;
	size_t n;
	int r = -1, fd = -1;
	static int serial;

	/* The transfer goes into a new file beside the target, which replaces the target at its end. */
	if (url && asprintf(&part, "%s.%d.%d", dest, (int)getpid(), __sync_add_and_fetch(&serial, 1)) >= 0
	    && (fd = open(part, O_WRONLY | O_CREAT | O_EXCL | O_CLOEXEC, 0666)) >= 0) out = fdopen(fd, "wb");
	if (!out) {
		if (fd >= 0) { close(fd); remove(part); }
		free(part);
		free(dest);
		return E_FAIL;
	}
	if (strncasecmp(url, "http://", 7) == 0 || strncasecmp(url, "https://", 8) == 0) {
		r = http_get(url, out);
	} else {
		src = unix_path(strncasecmp(url, "file://", 7) == 0 ? url + 7 : url);
		if ((in = fopen(src, "rb")) != NULL) {
			while ((n = fread(buf, 1, sizeof(buf), in)) > 0) fwrite(buf, 1, n, out);
			r = ferror(in) ? -1 : 0;
			fclose(in);
		}
	}
	if (fclose(out) != 0) r = -1;
	if (r == 0 && rename(part, dest) != 0) r = -1;
	if (r != 0) remove(part);
	free(part);
	free(dest);
	free(src);
	return r == 0 ? S_OK : E_FAIL;
}

/*
 * Internet Explorer asks where to save; here the address goes at once into the download folder
 * ($XDG_DOWNLOAD_DIR, else ~/Downloads), under the last part of its path, %XX decoded.
 */
WINAPI_EXPORT HRESULT DoFileDownload(const uint16_t *address)
{
	char *url = to_utf8(address), *dir = NULL, *dest = NULL, *d;
	const char *downloads = getenv("XDG_DOWNLOAD_DIR"), *s, *end = url + strcspn(url, "?#"), *name = end;
	HRESULT hr = E_INVALIDARG;
	unsigned c;

	while (name > url && name[-1] != '/' && name[-1] != '\\') name--;
	if (downloads && *downloads) dir = strdup(downloads);
	else if (asprintf(&dir, "%s/Downloads", getenv("HOME") ? getenv("HOME") : ".") < 0) dir = NULL;
	if (name < end && dir && asprintf(&dest, "%s/%.*s", dir, (int)(end - name), name) >= 0) {
		for (s = name, d = dest + strlen(dir) + 1; s < end; d++)
			*d = (*s == '%' && isxdigit((unsigned char)s[1]) && isxdigit((unsigned char)s[2]) && sscanf(s + 1, "%2x", &c) == 1) ? (s += 3, (char)c) : *s++;
		*d = 0;
		mkdir(dir, 0755);
		hr = URLDownloadToFile(NULL, url, dest, 0, NULL);
	}
	free(dest);
	free(dir);
	free(url);
	return hr;
}
