/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the plumbing that nearly every
 * job uses. Handles, reference counts, property data, buffers and strings, the event thread.
 */
#define _GNU_SOURCE
#include "dppmw.h"

#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define DPP_MAGIC 0x44505057U

/* ---------------------------------------------------------------- lock */

static pthread_mutex_t g_lock;
static pthread_once_t g_lock_once = PTHREAD_ONCE_INIT;

static void lock_init(void)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&g_lock, &a);
}

void dpp_lock(void)
{
    pthread_once(&g_lock_once, lock_init);
    pthread_mutex_lock(&g_lock);
}

void dpp_unlock(void)
{
    pthread_mutex_unlock(&g_lock);
}

/* ---------------------------------------------------------------- buffers */

void dpp_buf_put(dpp_buf *b, const void *p, size_t n)
{
    if (b->len + n > b->cap) {
        size_t cap = b->cap ? b->cap : 256;
        while (cap < b->len + n)
            cap *= 2;
        b->data = realloc(b->data, cap);
        b->cap = cap;
    }
    if (n)
        memcpy(b->data + b->len, p, n);
    b->len += n;
}

void dpp_buf_u32(dpp_buf *b, uint32_t v) { dpp_buf_put(b, &v, 4); }
void dpp_buf_u64(dpp_buf *b, uint64_t v) { dpp_buf_put(b, &v, 8); }

void dpp_buf_str(dpp_buf *b, const wchar16 *s)
{
    uint32_t n = s ? (uint32_t)u16len(s) : 0;
    dpp_buf_u32(b, n);
    dpp_buf_put(b, s, n * sizeof(wchar16));
}

void dpp_buf_free(dpp_buf *b)
{
    free(b->data);
    b->data = NULL;
    b->len = b->cap = 0;
}

int dpp_read(dpp_reader *r, void *p, size_t n)
{
    if ((size_t)(r->end - r->p) < n)
        return 0;
    memcpy(p, r->p, n);
    r->p += n;
    return 1;
}

int dpp_read_u32(dpp_reader *r, uint32_t *v) { return dpp_read(r, v, 4); }
int dpp_read_u64(dpp_reader *r, uint64_t *v) { return dpp_read(r, v, 8); }

int dpp_read_str(dpp_reader *r, wchar16 **s)
{
    uint32_t n;
    if (!dpp_read_u32(r, &n) || (size_t)(r->end - r->p) < (size_t)n * sizeof(wchar16))
        return 0;
    *s = calloc(n + 1, sizeof(wchar16));
    memcpy(*s, r->p, n * sizeof(wchar16));
    r->p += n * sizeof(wchar16);
    return 1;
}

/* ---------------------------------------------------------------- UTF-16 strings */

size_t u16len(const wchar16 *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    return n;
}

wchar16 *u16dup(const wchar16 *s)
{
    size_t n = u16len(s);
    wchar16 *d = malloc((n + 1) * sizeof(wchar16));
    memcpy(d, s, (n + 1) * sizeof(wchar16));
    return d;
}

int u16cmp(const wchar16 *a, const wchar16 *b)
{
    while (*a && *a == *b) {
        a++;
        b++;
    }
    return (int)*a - (int)*b;
}

wchar16 *u16_from_utf8(const char *s)
{
    size_t n = strlen(s), o = 0;
    wchar16 *d = malloc((n + 1) * sizeof(wchar16) * 2);
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            d[o++] = (wchar16)(0xD800 + (c >> 10));
            d[o++] = (wchar16)(0xDC00 + (c & 0x3FF));
        } else {
            d[o++] = (wchar16)c;
        }
    }
    d[o] = 0;
    return d;
}

char *u16_to_utf8(const wchar16 *s)
{
    size_t n = u16len(s), o = 0;
    char *d = malloc(n * 4 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            d[o++] = (char)c;
        } else if (c < 0x800) {
            d[o++] = (char)(0xC0 | (c >> 6));
            d[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            d[o++] = (char)(0xE0 | (c >> 12));
            d[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            d[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            d[o++] = (char)(0xF0 | (c >> 18));
            d[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            d[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            d[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    d[o] = 0;
    return d;
}

dpp_err u16_copy_out(const wchar16 *s, wchar16 *out, uint32_t cch)
{
    size_t n = u16len(s);
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    if (n + 1 > cch)
        return DPP_ERR_INVALID_LENGTH;
    memcpy(out, s, (n + 1) * sizeof(wchar16));
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- handles */

#define BUCKETS 4096
typedef struct slot {
    dpp_obj *o;
    struct slot *next;
} slot;
static slot *g_table[BUCKETS];

static size_t bucket(const void *p)
{
    return ((uintptr_t)p >> 4) % BUCKETS;
}

void *dpp_new(const dpp_kind *kind, size_t size)
{
    dpp_obj *o = calloc(1, size);
    slot *s = malloc(sizeof *s);
    o->magic = DPP_MAGIC;
    o->kind = kind;
    o->refs = 1;
    pthread_cond_init(&o->cond, NULL);
    dpp_lock();
    s->o = o;
    s->next = g_table[bucket(o)];
    g_table[bucket(o)] = s;
    dpp_unlock();
    return o;
}

dpp_obj *dpp_get(const void *handle, const dpp_kind *kind)
{
    dpp_obj *found = NULL;
    if (!handle)
        return NULL;
    dpp_lock();
    for (slot *s = g_table[bucket(handle)]; s; s = s->next) {
        if ((const void *)s->o == handle) {
            if (s->o->magic == DPP_MAGIC && (!kind || s->o->kind == kind))
                found = s->o;
            break;
        }
    }
    dpp_unlock();
    return found;
}

void dpp_retain(dpp_obj *o)
{
    dpp_lock();
    o->refs++;
    dpp_unlock();
}

static int stop_thread(dpp_obj *o);

static void destroy(dpp_obj *o)
{
    if (o->kind && o->kind->destroy)
        o->kind->destroy(o);
    dpp_props_free(o);
    pthread_cond_destroy(&o->cond);
    free(o);
}

void dpp_release(dpp_obj *o)
{
    dpp_lock();
    if (--o->refs > 0) {
        dpp_unlock();
        return;
    }
    for (slot **s = &g_table[bucket(o)]; *s; s = &(*s)->next) {
        if ((*s)->o == o) {
            slot *dead = *s;
            *s = dead->next;
            free(dead);
            break;
        }
    }
    o->magic = 0;
    dpp_unlock();
    if (!stop_thread(o))
        destroy(o);
}

/* ---------------------------------------------------------------- properties */

dpp_prop *dpp_prop_find(dpp_obj *o, uint64_t id, uint32_t prop)
{
    for (dpp_prop *p = o->props; p; p = p->next)
        if (p->id == id && p->prop == prop)
            return p;
    return NULL;
}

void dpp_prop_put(dpp_obj *o, uint64_t id, uint32_t prop, const void *data, uint32_t size)
{
    dpp_prop *p = dpp_prop_find(o, id, prop);
    if (!p) {
        p = calloc(1, sizeof *p);
        p->id = id;
        p->prop = prop;
        p->next = o->props;
        o->props = p;
    }
    free(p->data);
    p->data = malloc(size ? size : 1);
    if (size)
        memcpy(p->data, data, size);
    p->size = size;
}

void dpp_prop_remove_id(dpp_obj *o, uint64_t id)
{
    for (dpp_prop **p = &o->props; *p;) {
        if ((*p)->id == id) {
            dpp_prop *dead = *p;
            *p = dead->next;
            free(dead->data);
            free(dead);
        } else {
            p = &(*p)->next;
        }
    }
}

void dpp_props_copy(dpp_obj *dst, uint64_t dst_id, dpp_obj *src, uint64_t src_id)
{
    for (dpp_prop *p = src->props; p; p = p->next)
        if (p->id == src_id)
            dpp_prop_put(dst, dst_id, p->prop, p->data, p->size);
}

void dpp_props_free(dpp_obj *o)
{
    while (o->props) {
        dpp_prop *p = o->props;
        o->props = p->next;
        free(p->data);
        free(p);
    }
}

void dpp_props_save(dpp_obj *o, dpp_buf *b)
{
    uint32_t n = 0;
    for (dpp_prop *p = o->props; p; p = p->next)
        n++;
    dpp_buf_u32(b, n);
    for (dpp_prop *p = o->props; p; p = p->next) {
        dpp_buf_u64(b, p->id);
        dpp_buf_u32(b, p->prop);
        dpp_buf_u32(b, p->size);
        dpp_buf_put(b, p->data, p->size);
    }
}

int dpp_props_load(dpp_obj *o, dpp_reader *r)
{
    uint32_t n;
    if (!dpp_read_u32(r, &n))
        return 0;
    for (uint32_t i = 0; i < n; i++) {
        uint64_t id;
        uint32_t prop, size;
        if (!dpp_read_u64(r, &id) || !dpp_read_u32(r, &prop) || !dpp_read_u32(r, &size) ||
            (size_t)(r->end - r->p) < size)
            return 0;
        dpp_prop_put(o, id, prop, r->p, size);
        r->p += size;
    }
    return 1;
}

/* ---------------------------------------------------------------- the event thread */

struct dpp_event {
    int type; /* 0 event, 1 progress, 2 call */
    uint32_t event;
    void *ref, *snapshot, *task_context;
    uint64_t p1, p2;
    wchar16 *src, *dst;
    uint32_t error, current, count, percent;
    void (*fn)(dpp_obj *, void *);
    void *arg;
    dpp_event *next;
};

static void free_event(dpp_event *e)
{
    if (e->type == 0) {
        /* the event owned one reference to each; the library retains what it keeps */
        dpp_obj *ref = dpp_get(e->ref, NULL), *snap = dpp_get(e->snapshot, NULL);
        if (ref)
            dpp_release(ref);
        if (snap)
            dpp_release(snap);
    }
    free(e->src);
    free(e->dst);
    free(e);
}

static void *event_thread(void *arg)
{
    dpp_obj *o = arg;
    dpp_lock();
    for (;;) {
        while (!o->queue_head && !o->thread_stop)
            pthread_cond_wait(&o->cond, &g_lock);
        if (!o->queue_head)
            break;
        dpp_event *e = o->queue_head;
        o->queue_head = e->next;
        if (!o->queue_head)
            o->queue_tail = NULL;
        dpp_event_handler handler = o->handler;
        void *hctx = o->handler_context;
        dpp_progress_cb progress = o->progress;
        void *pctx = o->progress_context;
        dpp_unlock();
        if (e->type == 0) {
            if (handler)
                handler(e->event, o, e->ref, e->snapshot, e->p1, e->p2, hctx, e->task_context);
        } else if (e->type == 1 && progress) {
            int32_t cancel = 0;
            progress(e->event, e->src, e->dst, e->error, e->current, e->count, e->percent, pctx,
                     &cancel);
            if (cancel)
                o->cancel = 1;
        } else if (e->type == 2) {
            e->fn(o, e->arg);
        }
        free_event(e);
        dpp_lock();
        if (o->destroy_on_exit) {
            /* released from within that callback: the object ends with its thread */
            dpp_unlock();
            destroy(o);
            return NULL;
        }
    }
    o->thread_running = 0;
    dpp_unlock();
    return NULL;
}

static void post(dpp_obj *o, dpp_event *e)
{
    dpp_lock();
    if (o->queue_tail)
        o->queue_tail->next = e;
    else
        o->queue_head = e;
    o->queue_tail = e;
    if (!o->thread_running) {
        o->thread_running = 1;
        o->thread_stop = 0;
        pthread_create(&o->thread, NULL, event_thread, o);
    }
    pthread_cond_broadcast(&o->cond);
    dpp_unlock();
}

void dpp_post_event(dpp_obj *o, uint32_t event, void *ref, void *snapshot, uint64_t p1, uint64_t p2,
                    void *task_context)
{
    dpp_event *e = calloc(1, sizeof *e);
    e->type = 0;
    e->event = event;
    e->ref = ref;
    e->snapshot = snapshot;
    e->p1 = p1;
    e->p2 = p2;
    e->task_context = task_context;
    post(o, e);
}

void dpp_post_progress(dpp_obj *o, uint32_t event, const wchar16 *src, const wchar16 *dst,
                       uint32_t error, uint32_t current, uint32_t count, uint32_t percent)
{
    dpp_event *e = calloc(1, sizeof *e);
    e->type = 1;
    e->event = event;
    e->src = src ? u16dup(src) : NULL;
    e->dst = dst ? u16dup(dst) : NULL;
    e->error = error;
    e->current = current;
    e->count = count;
    e->percent = percent;
    post(o, e);
}

void dpp_post_call(dpp_obj *o, void (*fn)(dpp_obj *, void *), void *arg)
{
    dpp_event *e = calloc(1, sizeof *e);
    e->type = 2;
    e->fn = fn;
    e->arg = arg;
    post(o, e);
}

/* A released object's thread is stopped: pending events are dropped, and when the release comes
 * from another thread, the one running now is waited for. Returns 1 when the release comes from
 * the object's own thread (from a callback); that thread then destroys the object. */
static int stop_thread(dpp_obj *o)
{
    dpp_lock();
    int running = o->thread_running;
    o->thread_stop = 1;
    while (o->queue_head) {
        dpp_event *e = o->queue_head;
        o->queue_head = e->next;
        free_event(e);
    }
    o->queue_tail = NULL;
    pthread_cond_broadcast(&o->cond);
    dpp_unlock();
    if (running) {
        if (pthread_equal(pthread_self(), o->thread)) {
            pthread_detach(o->thread);
            o->destroy_on_exit = 1;
            return 1;
        }
        pthread_join(o->thread, NULL);
    }
    return 0;
}

/* ---------------------------------------------------------------- files */

/* the pixel size of an image whose file tells none (README) */
#define NOMINAL_WIDTH 6000
#define NOMINAL_HEIGHT 4000

static const struct {
    const char *ext;
    uint32_t type;
} g_types[] = {
    {"cr2", 1}, {"crw", 2}, {"tif", 3}, {"tiff", 3}, {"jpg", 4}, {"jpeg", 4}, {"mov", 5},
    {"mp4", 6}, {"cr3", 7}, {"heif", 8}, {"heic", 8}, {"hif", 8}, {"crm", 9},
};

uint32_t dpp_file_type(const char *utf8_path)
{
    const char *dot = strrchr(utf8_path, '.');
    const char *slash = strrchr(utf8_path, '/');
    if (!dot || (slash && slash > dot))
        return 0;
    for (size_t i = 0; i < sizeof g_types / sizeof g_types[0]; i++)
        if (strcasecmp(dot + 1, g_types[i].ext) == 0)
            return g_types[i].type;
    return 0;
}

int dpp_file_exists(const char *utf8_path)
{
    struct stat st;
    return stat(utf8_path, &st) == 0 && S_ISREG(st.st_mode);
}

static uint32_t get16(const uint8_t *p, int big)
{
    return big ? (uint32_t)p[0] << 8 | p[1] : (uint32_t)p[1] << 8 | p[0];
}

static uint32_t get32(const uint8_t *p, int big)
{
    return big ? get16(p, 1) << 16 | get16(p + 2, 1) : get16(p + 2, 0) << 16 | get16(p, 0);
}

/* what the header of an image file tells */
typedef struct {
    uint32_t width, height;
    char model[64];
} file_header;

/* IFD0 of the TIFF structure at base (its byte order mark): the ImageWidth and ImageLength
 * entries, each a SHORT or LONG, and the Model entry (ASCII) */
static void read_tiff(FILE *f, long base, file_header *h)
{
    uint8_t b[12];
    if (fseek(f, base, SEEK_SET) != 0 || fread(b, 1, 8, f) != 8 ||
        (memcmp(b, "II*\0", 4) != 0 && memcmp(b, "MM\0*", 4) != 0))
        return;
    int big = b[0] == 'M';
    if (fseek(f, base + (long)get32(b + 4, big), SEEK_SET) != 0 || fread(b, 1, 2, f) != 2)
        return;
    for (uint32_t n = get16(b, big); n-- && fread(b, 1, 12, f) == 12;) {
        uint32_t tag = get16(b, big), count = get32(b + 4, big);
        uint32_t value = get16(b + 2, big) == 3 ? get16(b + 8, big) : get32(b + 8, big);
        size_t len = count < sizeof h->model ? count : sizeof h->model - 1;
        if (tag == 0x100) {
            h->width = value;
        } else if (tag == 0x101) {
            h->height = value;
        } else if (tag == 0x110 && count <= 4) {
            memcpy(h->model, b + 8, len);
        } else if (tag == 0x110) {
            long next = ftell(f);
            if (fseek(f, base + (long)value, SEEK_SET) != 0 || fread(h->model, 1, len, f) != len)
                memset(h->model, 0, sizeof h->model);
            fseek(f, next, SEEK_SET);
        }
    }
}

static file_header read_header(const char *utf8_path)
{
    file_header h = {0};
    uint8_t b[10];
    FILE *f = fopen(utf8_path, "rb");
    if (f && fread(b, 1, 2, f) == 2 && b[0] == 0xFF && b[1] == 0xD8) {
        /* a JPEG: the segments (marker, length) up to the frame header SOFn, which holds the
         * precision, the height and the width; an Exif segment (APP1) holds a TIFF structure */
        for (long at = 2; fseek(f, at, SEEK_SET) == 0 && fread(b, 1, 4, f) == 4 && b[0] == 0xFF;
             at += 2 + (long)get16(b + 2, 1)) {
            if (b[1] >= 0xC0 && b[1] <= 0xCF && b[1] != 0xC4 && b[1] != 0xC8 && b[1] != 0xCC) {
                if (fread(b, 1, 5, f) == 5) {
                    h.height = get16(b + 1, 1);
                    h.width = get16(b + 3, 1);
                }
                break;
            }
            if (b[1] == 0xE1 && fread(b + 4, 1, 6, f) == 6 && memcmp(b + 4, "Exif\0\0", 6) == 0)
                read_tiff(f, at + 10, &h);
        }
    } else if (f) {
        /* a TIFF-based file */
        read_tiff(f, 0, &h);
    }
    if (f)
        fclose(f);
    return h;
}

dpp_size dpp_file_image_size(const char *utf8_path)
{
    file_header h = read_header(utf8_path);
    return h.width && h.height ? (dpp_size){(int32_t)h.width, (int32_t)h.height}
                               : (dpp_size){NOMINAL_WIDTH, NOMINAL_HEIGHT};
}

void dpp_file_model(const char *utf8_path, char model[64])
{
    memcpy(model, read_header(utf8_path).model, 64);
}

int dpp_mkdirs(const char *utf8_path)
{
    char *p = strdup(utf8_path);
    for (char *s = p + 1; *s; s++) {
        if (*s == '/') {
            *s = 0;
            mkdir(p, 0755);
            *s = '/';
        }
    }
    int ok = mkdir(p, 0755) == 0 || errno == EEXIST;
    free(p);
    return ok;
}

/* ---------------------------------------------------------------- start and stop, handles */

static int g_initialized;

EXPORT dpp_err DppMWInitialize(void)
{
    dpp_lock();
    g_initialized++;
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWTerminate(void)
{
    dpp_err err = DPP_ERR_OK;
    dpp_lock();
    if (g_initialized > 0)
        g_initialized--;
    else
        err = DPP_ERR_INVALID_SEQUENCE;
    dpp_unlock();
    return err;
}

/* the engine reads its resources again; the stand-in keeps none */
EXPORT dpp_err DppMWRefreshResourceData(void)
{
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWRetain(void *ref)
{
    dpp_obj *o = dpp_get(ref, NULL);
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    dpp_retain(o);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWRelease(void *ref)
{
    dpp_obj *o = dpp_get(ref, NULL);
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    dpp_release(o);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWClearProcessEventHandler(void *handle)
{
    dpp_obj *o = dpp_get(handle, NULL);
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    o->handler = NULL;
    o->handler_context = NULL;
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCancelProcess(void *handle)
{
    dpp_obj *o = dpp_get(handle, NULL);
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    o->cancel = 1;
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWClearProcessProgressCallback(void *handle)
{
    dpp_obj *o = dpp_get(handle, NULL);
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    o->progress = NULL;
    o->progress_context = NULL;
    dpp_unlock();
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- property data */

/* a string property is declared with the transfer block size; only the text is kept */
static uint32_t stored_size(const void *data, int32_t size)
{
    if (size == DPP_TRANSFER_BLOCK_SIZE) {
        const wchar16 *s = data;
        uint32_t n = 0;
        while (n < DPP_TRANSFER_BLOCK_SIZE / 2 - 1 && s[n])
            n++;
        return (n + 1) * sizeof(wchar16);
    }
    return (uint32_t)size;
}

static dpp_err get_prop(dpp_obj *o, uint64_t id, uint32_t prop, int32_t param, dpp_buf *out)
{
    dpp_lock();
    dpp_prop *p = dpp_prop_find(o, id, prop);
    if (p) {
        dpp_buf_put(out, p->data, p->size);
        dpp_unlock();
        return DPP_ERR_OK;
    }
    dpp_unlock();
    if (o->kind && o->kind->get_prop)
        return o->kind->get_prop(o, id, prop, param, out);
    return DPP_ERR_PROPERTIES_UNAVAILABLE;
}

dpp_err DppMWGetPropertySizeWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                   uint32_t *out_type, int32_t *out_size)
{
    dpp_obj *o = dpp_get(ref, NULL);
    dpp_buf b = {0};
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = get_prop(o, id, prop, param, &b);
    if (out_type)
        *out_type = 0;
    if (out_size)
        *out_size = err == DPP_ERR_OK ? (int32_t)b.len : 0;
    dpp_buf_free(&b);
    return err;
}

EXPORT dpp_err DppMWGetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                          int32_t size, void *out)
{
    dpp_obj *o = dpp_get(ref, NULL);
    dpp_buf b = {0};
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    if (!out || size < 0)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_err err = get_prop(o, id, prop, param, &b);
    if (err == DPP_ERR_OK) {
        size_t n = b.len < (size_t)size ? b.len : (size_t)size;
        memcpy(out, b.data, n);
        memset((uint8_t *)out + n, 0, (size_t)size - n);
    }
    dpp_buf_free(&b);
    return err;
}

EXPORT dpp_err DppMWSetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                          int32_t size, const void *data)
{
    dpp_obj *o = dpp_get(ref, NULL);
    (void)param;
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    if (size < 0 || (size > 0 && !data))
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    dpp_prop *p = dpp_prop_find(o, id, prop);
    uint32_t old_size = p ? p->size : 0;
    void *old = p ? malloc(old_size ? old_size : 1) : NULL;
    if (p && old_size)
        memcpy(old, p->data, old_size);
    dpp_prop_put(o, id, prop, data, stored_size(data, size));
    if (o->kind && o->kind->prop_set)
        o->kind->prop_set(o, id, prop, old, old_size);
    dpp_unlock();
    free(old);
    return DPP_ERR_OK;
}

/* the engine-wide settings and the system recipe live on one object of their own */
static const dpp_kind kind_system = {"system"};
static dpp_obj *g_system;

static dpp_obj *system_obj(void)
{
    dpp_lock();
    if (!g_system)
        g_system = dpp_new(&kind_system, sizeof(dpp_obj));
    dpp_unlock();
    return g_system;
}

EXPORT dpp_err DppMWGetSystemPropertyData(uint32_t prop, int32_t param, uint32_t size, void *out)
{
    return DppMWGetPropertyDataWithID(system_obj(), 0, prop, param, (int32_t)size, out);
}

/* ---------------------------------------------------------------- recipes */

const dpp_kind dpp_kind_recipe = {"recipe"};

EXPORT dpp_err DppMWCreateRecipe(void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = dpp_new(&dpp_kind_recipe, sizeof(dpp_obj));
    return DPP_ERR_OK;
}

/* The system recipe: the engine's own (ref NULL), or the one a script or process carries. It is
 * kept as property data under an ID of its own. */
#define SYSTEM_RECIPE_ID 0xFFFFFFFFFFFFFFF0ULL

EXPORT dpp_err DppMWSetSystemRecipe(void *ref, void *recipe)
{
    dpp_obj *o = ref ? dpp_get(ref, NULL) : system_obj();
    dpp_obj *r = dpp_get(recipe, &dpp_kind_recipe);
    if (!o || !r)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    dpp_prop_remove_id(o, SYSTEM_RECIPE_ID);
    dpp_props_copy(o, SYSTEM_RECIPE_ID, r, 0);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetSystemRecipe(void *ref, void *recipe)
{
    dpp_obj *o = ref ? dpp_get(ref, NULL) : system_obj();
    dpp_obj *r = dpp_get(recipe, &dpp_kind_recipe);
    if (!o || !r)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    dpp_props_free(r);
    dpp_props_copy(r, 0, o, SYSTEM_RECIPE_ID);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- snapshots */

typedef struct {
    dpp_obj base;
    void *process;
    uint64_t id;
    uint32_t generation;  /* of the process when the snapshot was taken */
    uint32_t image_generation; /* of the image, when the process keeps one per ID */
    void *afframes;       /* its AF frame array (empty), made when first asked for */
} snapshot;

uint32_t (*dpp_image_generation)(dpp_obj *process, uint64_t id);

static void snapshot_destroy(dpp_obj *o)
{
    snapshot *s = (snapshot *)o;
    dpp_obj *a = dpp_get(s->afframes, NULL);
    if (a)
        dpp_release(a);
}

/* a snapshot answers the properties of what it was taken of, as that answers them */
static dpp_err snapshot_get_prop(dpp_obj *o, uint64_t id, uint32_t prop, int32_t param, dpp_buf *out)
{
    snapshot *s = (snapshot *)o;
    dpp_obj *p = dpp_get(s->process, NULL);
    (void)id;
    return p ? get_prop(p, s->id, prop, param, out) : DPP_ERR_PROPERTIES_UNAVAILABLE;
}

static const dpp_kind kind_snapshot_real = {"snapshot", snapshot_destroy, NULL, NULL, snapshot_get_prop};

EXPORT dpp_err DppMWCreateProcessSnapshot(void *process, uint64_t id, void **out)
{
    dpp_obj *p = dpp_get(process, NULL);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    snapshot *s = dpp_new(&kind_snapshot_real, sizeof *s);
    dpp_lock();
    s->process = process;
    s->id = id;
    s->generation = p->generation;
    s->image_generation = dpp_image_generation ? dpp_image_generation(p, id) : p->generation;
    dpp_unlock();
    *out = s;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWProcessSnapshotCompare(void *s1, void *s2, uint32_t type, int32_t *out_same)
{
    snapshot *a = (snapshot *)dpp_get(s1, &kind_snapshot_real);
    snapshot *b = (snapshot *)dpp_get(s2, &kind_snapshot_real);
    if (!a || !b)
        return DPP_ERR_INVALID_HANDLE;
    if (!out_same)
        return DPP_ERR_INVALID_POINTER;
    /* 1: the enumerated list (the process), 2 and 3: the image of that ID, 0: the process */
    if (type == 1)
        *out_same = a->process == b->process && a->generation == b->generation;
    else if (type == 0)
        *out_same = a->process == b->process;
    else
        *out_same = a->process == b->process && a->id == b->id &&
                    a->image_generation == b->image_generation;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetAFFrameArrayFromSnapshot(void *snap, void **out)
{
    snapshot *s = (snapshot *)dpp_get(snap, &kind_snapshot_real);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_obj *a = dpp_get(s->afframes, NULL);
    if (!a) {
        a = (dpp_obj *)dpp_array_new(&dpp_kind_afframe_array);
        s->afframes = a;
    }
    dpp_retain(a);
    *out = a;
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- data folder, file validity */

EXPORT dpp_err DppMWCopyDPP4DataFolderpath(uint32_t cch, wchar16 *out)
{
    const char *home = getenv("HOME");
    char path[4096];
    snprintf(path, sizeof path, "%s/.local/share/DppMWare", home && *home ? home : "/tmp");
    dpp_mkdirs(path);
    wchar16 *w = u16_from_utf8(path);
    dpp_err err = u16_copy_out(w, out, cch);
    free(w);
    return err;
}

EXPORT dpp_err DppMWIsValidFile(const wchar16 *path, int32_t *out_valid)
{
    if (!path || !out_valid)
        return DPP_ERR_INVALID_POINTER;
    char *p = u16_to_utf8(path);
    *out_valid = 0;
    dpp_err err = DPP_ERR_OK;
    if (!dpp_file_exists(p))
        err = DPP_ERR_FILE_NOT_FOUND;
    else
        *out_valid = dpp_file_type(p) != 0;
    free(p);
    return err;
}
