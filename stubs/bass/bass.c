/*
 * Stand-in for the BASS audio library (bass.dll / libbass.so), which no package registry serves.
 * It exports the functions that src/NntpApp/util/bass/Bass.cs calls, with the same signatures and error
 * codes (BassErrorCode.cs), and keeps the state a player needs: streams from a file or a URL,
 * playing / paused / stopped, volume, a position that runs with the clock while playing and a
 * length worked out from the data size at 128 kbit/s. It plays no sound and loads no plugins.
 * A URL stream reads the HTTP answer on a thread of its own, so the download position grows.
 * Build: gcc -shared -fPIC -O2 -o libbass.so bass.c -lpthread  (mono finds "bass.dll" as libbass.so)
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <sys/socket.h>
#include <netdb.h>
#include <unistd.h>

#define MAXCHAN 256
#define BYTES_PER_SEC 176400.0  /* decoded 44.1 kHz 16 bit stereo: the unit of channel positions */
#define DATA_PER_SEC 16000.0    /* encoded data rate assumed for the length: 128 kbit/s */

enum { OK = 0, ERR_FILEOPEN = 2, ERR_HANDLE = 5, ERR_POSITION = 7, ERR_INIT = 8, ERR_ALREADY = 14,
	ERR_ILLPARAM = 20, ERR_NOTAVAIL = 37, ERR_FILEFORM = 41 };
enum { STOPPED = 0, PLAYING = 1, PAUSED = 3 };

typedef struct {
	int used, state;
	int64_t total;       /* data size in bytes, -1 while unknown */
	int64_t downloaded;  /* bytes of data there so far */
	double pos;          /* seconds played up to since */
	double since;        /* clock when play started, 0 when not playing */
	float volume, pan, freq;
	volatile int closing;
	int url;
	pthread_t thread;
} Chan;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Chan chans[MAXCHAN];
static __thread int error;
static int inited;
static float masterVolume = 1.0f;

static double now(void) { struct timeval tv; gettimeofday(&tv, NULL); return tv.tv_sec + tv.tv_usec / 1e6; }
static int fail(int code) { error = code; return 0; }

static Chan *get(uint32_t h) {
	if (h == 0 || h >= MAXCHAN || !chans[h].used) { error = ERR_HANDLE; return NULL; }
	return &chans[h];
}

static double length_seconds(Chan *c) { return c->total < 0 ? -1 : c->total / DATA_PER_SEC; }

/* seconds played; a stream that reaches its end stops */
static double played(Chan *c) {
	double p = c->pos + (c->since > 0 ? now() - c->since : 0);
	double len = length_seconds(c);
	if (len >= 0 && p >= len) { p = len; c->pos = len; c->since = 0; c->state = STOPPED; }
	return p;
}

static uint32_t add(int64_t total, int url) {
	for (uint32_t h = 1; h < MAXCHAN; h++) {
		if (!chans[h].used) {
			memset(&chans[h], 0, sizeof(Chan));
			chans[h].used = 1; chans[h].total = total; chans[h].downloaded = url ? 0 : total;
			chans[h].volume = 1.0f; chans[h].freq = 44100; chans[h].url = url;
			return h;
		}
	}
	error = ERR_ILLPARAM;
	return 0;
}

/* UTF-16 (the BASS_UNICODE flag) to UTF-8 */
static void utf16to8(const uint16_t *s, char *out, size_t n) {
	size_t o = 0;
	for (; *s && o + 4 < n; s++) {
		uint32_t c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00); s++; }
		if (c < 0x80) out[o++] = c;
		else if (c < 0x800) { out[o++] = 0xC0 | c >> 6; out[o++] = 0x80 | (c & 63); }
		else if (c < 0x10000) { out[o++] = 0xE0 | c >> 12; out[o++] = 0x80 | ((c >> 6) & 63); out[o++] = 0x80 | (c & 63); }
		else { out[o++] = 0xF0 | c >> 18; out[o++] = 0x80 | ((c >> 12) & 63); out[o++] = 0x80 | ((c >> 6) & 63); out[o++] = 0x80 | (c & 63); }
	}
	out[o] = 0;
}

int BASS_Init(int device, uint32_t freq, uint32_t flags, void *win) {
	pthread_mutex_lock(&lock);
	int was = inited; inited = 1;
	pthread_mutex_unlock(&lock);
	return was ? fail(ERR_ALREADY) : (error = OK, 1);
}

int BASS_Free(void) {
	pthread_mutex_lock(&lock);
	int was = inited; inited = 0;
	for (int h = 1; h < MAXCHAN; h++) chans[h].closing = 1;
	pthread_mutex_unlock(&lock);
	return was ? (error = OK, 1) : fail(ERR_INIT);
}

int BASS_ErrorGetCode(void) { return error; }

uint32_t BASS_PluginLoad(const void *file, uint32_t flags) { return fail(ERR_FILEOPEN); }
int BASS_PluginFree(uint32_t handle) { return fail(ERR_HANDLE); }

float BASS_GetVolume(void) { if (!inited) { error = ERR_INIT; return -1; } error = OK; return masterVolume; }
int BASS_SetVolume(float v) {
	if (!inited) return fail(ERR_INIT);
	if (v < 0 || v > 1) return fail(ERR_ILLPARAM);
	masterVolume = v; error = OK; return 1;
}

uint32_t BASS_StreamCreateFile(int mem, const void *file, int64_t offset, int64_t length, uint32_t flags) {
	char path[4096];
	struct stat st;
	if (!inited) return fail(ERR_INIT);
	if (mem) return fail(ERR_NOTAVAIL);
	if (flags & 0x80000000u) utf16to8(file, path, sizeof path);
	else snprintf(path, sizeof path, "%s", (const char *)file);
	if (stat(path, &st) != 0 || !S_ISREG(st.st_mode)) return fail(ERR_FILEOPEN);
	int64_t size = st.st_size - offset;
	if (length > 0 && length < size) size = length;
	if (size <= 0) return fail(ERR_FILEFORM);
	pthread_mutex_lock(&lock);
	uint32_t h = add(size, 0);
	pthread_mutex_unlock(&lock);
	if (h) error = OK;
	return h;
}

uint32_t BASS_StreamCreateFileUser(uint32_t system, uint32_t flags, void *procs, void *user) { return fail(ERR_NOTAVAIL); }

/* sends a GET for an http:// URL and reads the answer's header; the socket, or -1 */
static int http_open(const char *url, int64_t *total) {
	char host[256], port[16] = "80", path[2048] = "/";
	const char *p = url + 7, *slash = strchr(p, '/'), *colon;
	size_t hl = slash ? (size_t)(slash - p) : strlen(p);
	if (hl >= sizeof host) return -1;
	memcpy(host, p, hl); host[hl] = 0;
	if (slash) snprintf(path, sizeof path, "%s", slash);
	if ((colon = strchr(host, ':'))) { snprintf(port, sizeof port, "%s", colon + 1); host[colon - host] = 0; }
	struct addrinfo hints = {0}, *ai;
	hints.ai_socktype = SOCK_STREAM;
	if (getaddrinfo(host, port, &hints, &ai) != 0) return -1;
	int s = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
	if (s < 0 || connect(s, ai->ai_addr, ai->ai_addrlen) != 0) { if (s >= 0) close(s); freeaddrinfo(ai); return -1; }
	freeaddrinfo(ai);
	char req[2600];
	int n = snprintf(req, sizeof req, "GET %s HTTP/1.0\r\nHost: %s:%s\r\n\r\n", path, host, port);
	if (write(s, req, n) != n) { close(s); return -1; }
	/* the header, byte by byte up to the empty line */
	char line[1024]; size_t l = 0; int first = 1, status = 0; char c;
	*total = -1;
	while (read(s, &c, 1) == 1) {
		if (c == '\r') continue;
		if (c != '\n') { if (l + 1 < sizeof line) line[l++] = c; continue; }
		line[l] = 0;
		if (l == 0) break;
		if (first) { sscanf(line, "HTTP/%*s %d", &status); first = 0; }
		else if (strncasecmp(line, "Content-Length:", 15) == 0) *total = atoll(line + 15);
		l = 0;
	}
	if (status < 200 || status >= 300) { close(s); return -1; }
	return s;
}

typedef struct { uint32_t h; int sock; } Dl;

/* counts the data of a URL stream as it arrives */
static void *reader(void *arg) {
	Dl d = *(Dl *)arg; free(arg);
	char buf[16384]; ssize_t n;
	while (!chans[d.h].closing && (n = read(d.sock, buf, sizeof buf)) > 0) {
		pthread_mutex_lock(&lock);
		chans[d.h].downloaded += n;
		pthread_mutex_unlock(&lock);
	}
	close(d.sock);
	pthread_mutex_lock(&lock);
	if (!chans[d.h].closing && chans[d.h].total < 0) chans[d.h].total = chans[d.h].downloaded;
	pthread_mutex_unlock(&lock);
	return NULL;
}

uint32_t BASS_StreamCreateURL(const char *url, uint32_t offset, uint32_t flags, void *proc, void *user) {
	int64_t total;
	if (!inited) return fail(ERR_INIT);
	if (url == NULL || strncmp(url, "http://", 7) != 0) return fail(ERR_NOTAVAIL);
	int s = http_open(url, &total);
	if (s < 0) return fail(ERR_FILEOPEN);
	pthread_mutex_lock(&lock);
	uint32_t h = add(total, 1);
	pthread_mutex_unlock(&lock);
	if (!h) { close(s); return 0; }
	Dl *d = malloc(sizeof(Dl)); d->h = h; d->sock = s;
	pthread_create(&chans[h].thread, NULL, reader, d);
	error = OK;
	return h;
}

int BASS_StreamFree(uint32_t h) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	if (c) { c->closing = 1; c->state = STOPPED; }
	pthread_mutex_unlock(&lock);
	if (!c) return 0;
	if (c->url) pthread_join(c->thread, NULL);
	c->used = 0;
	error = OK;
	return 1;
}

int64_t BASS_StreamGetFilePosition(uint32_t h, uint32_t mode) {
	int64_t r = -1;
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	if (c) {
		switch (mode) {
		case 0: r = c->total < 0 ? 0 : (int64_t)(played(c) / length_seconds(c) * c->total); break; /* current */
		case 1: r = c->downloaded; break;                                                           /* download */
		case 2: r = c->total; if (r < 0) error = ERR_NOTAVAIL; break;                               /* end */
		case 3: r = 0; break;                                                                       /* start */
		case 4: r = c->url && !c->closing; break;                                                   /* connected */
		default: error = ERR_ILLPARAM;
		}
		if (r >= 0) error = OK;
	}
	pthread_mutex_unlock(&lock);
	return r;
}

int BASS_ChannelPlay(uint32_t h, int restart) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	if (c) {
		if (restart) { c->pos = 0; c->since = 0; }
		if (c->state != PLAYING) {
			if (length_seconds(c) >= 0 && played(c) >= length_seconds(c)) c->pos = 0; /* ended: from the start */
			c->since = now(); c->state = PLAYING;
		}
		error = OK;
	}
	pthread_mutex_unlock(&lock);
	return c != NULL;
}

static int halt(uint32_t h, int state) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	if (c) { c->pos = played(c); c->since = 0; c->state = state; error = OK; }
	pthread_mutex_unlock(&lock);
	return c != NULL;
}

int BASS_ChannelPause(uint32_t h) { return halt(h, PAUSED); }
int BASS_ChannelStop(uint32_t h) { return halt(h, STOPPED); }

static float *attr(Chan *c, uint32_t a) {
	switch (a) { case 1: return &c->freq; case 2: return &c->volume; case 3: return &c->pan; }
	error = ERR_ILLPARAM;
	return NULL;
}

int BASS_ChannelSetAttribute(uint32_t h, uint32_t a, float v) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h); float *p = c ? attr(c, a) : NULL;
	if (p) { *p = v; error = OK; }
	pthread_mutex_unlock(&lock);
	return p != NULL;
}

/* slides take effect at once: there is no sound to ramp */
int BASS_ChannelSlideAttribute(uint32_t h, uint32_t a, float v, uint32_t time) { return BASS_ChannelSetAttribute(h, a, v); }

int BASS_ChannelGetAttribute(uint32_t h, uint32_t a, float *v) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h); float *p = c ? attr(c, a) : NULL;
	if (p) { *v = *p; error = OK; }
	pthread_mutex_unlock(&lock);
	return p != NULL;
}

uint32_t BASS_ChannelIsActive(uint32_t h) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	uint32_t r = STOPPED;
	if (c) { played(c); r = c->state; error = OK; }
	pthread_mutex_unlock(&lock);
	return r;
}

int64_t BASS_ChannelGetLength(uint32_t h, uint32_t mode) {
	int64_t r = -1;
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	if (c) {
		if (mode != 0) error = ERR_NOTAVAIL;
		else if (c->total < 0) error = ERR_NOTAVAIL;
		else { r = (int64_t)(length_seconds(c) * BYTES_PER_SEC); error = OK; }
	}
	pthread_mutex_unlock(&lock);
	return r;
}

int64_t BASS_ChannelGetPosition(uint32_t h, uint32_t mode) {
	int64_t r = -1;
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	if (c) {
		if (mode != 0) error = ERR_NOTAVAIL;
		else { r = (int64_t)(played(c) * BYTES_PER_SEC); error = OK; }
	}
	pthread_mutex_unlock(&lock);
	return r;
}

int BASS_ChannelSetPosition(uint32_t h, int64_t pos, uint32_t mode) {
	int ok = 0;
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	if (c) {
		double s = pos / BYTES_PER_SEC, len = length_seconds(c);
		if (mode != 0 || pos < 0 || (len >= 0 && s > len)) error = ERR_POSITION;
		else { c->pos = s; if (c->since > 0) c->since = now(); ok = 1; error = OK; }
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

double BASS_ChannelBytes2Seconds(uint32_t h, int64_t pos) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	pthread_mutex_unlock(&lock);
	if (!c) return -1;
	if (pos < 0) { error = ERR_ILLPARAM; return -1; }
	error = OK;
	return pos / BYTES_PER_SEC;
}

int64_t BASS_ChannelSeconds2Bytes(uint32_t h, double s) {
	pthread_mutex_lock(&lock);
	Chan *c = get(h);
	pthread_mutex_unlock(&lock);
	if (!c) return -1;
	if (s < 0) { error = ERR_ILLPARAM; return -1; }
	error = OK;
	return (int64_t)(s * BYTES_PER_SEC);
}
