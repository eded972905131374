/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): memory and file streams, and
 * the serialisation of engine objects into them.
 */
#include "dppmw.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { MEMORY, POINTER, FILE_STREAM };

typedef struct {
    dpp_obj base;
    int type;
    uint8_t *data;      /* MEMORY: owned and growable; POINTER: the caller's buffer */
    size_t len, cap, pos;
    FILE *file;
    char *path;
    uint32_t disposition, access;
} stream;

static void stream_destroy(dpp_obj *o)
{
    stream *s = (stream *)o;
    if (s->type == MEMORY)
        free(s->data);
    if (s->file)
        fclose(s->file);
    free(s->path);
}

const dpp_kind dpp_kind_stream = {"stream", stream_destroy};

static stream *get_stream(const void *handle)
{
    return (stream *)dpp_get(handle, &dpp_kind_stream);
}

EXPORT dpp_err DppMWCreateMemoryStream(uint32_t size, void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    stream *s = dpp_new(&dpp_kind_stream, sizeof *s);
    s->type = MEMORY;
    s->cap = size ? size : 1;
    s->data = malloc(s->cap);
    *out = s;
    return DPP_ERR_OK;
}

/* a stream over the caller's buffer: reads and writes go to that memory, which it never grows */
EXPORT dpp_err DppMWCreateMemoryStreamFromPointer(void *buffer, uint32_t size, void **out)
{
    if (!out || !buffer)
        return DPP_ERR_INVALID_POINTER;
    stream *s = dpp_new(&dpp_kind_stream, sizeof *s);
    s->type = POINTER;
    s->data = buffer;
    s->len = s->cap = size;
    *out = s;
    return DPP_ERR_OK;
}

/* DppFileCreateDisposition: CreateNew, CreateAlways, OpenExisting, OpenAlways, TruncateExisting;
 * DppAccess: Read, Write, ReadWrite */
static dpp_err open_file(stream *s)
{
    FILE *existing = fopen(s->path, "rb");
    const char *mode;
    if (existing)
        fclose(existing);
    switch (s->disposition) {
    case 0: /* CreateNew */
        if (existing)
            return DPP_ERR_FILE_ALREADY_EXISTS;
        mode = "w+b";
        break;
    case 1: /* CreateAlways */
        mode = "w+b";
        break;
    case 2: /* OpenExisting */
        if (!existing)
            return DPP_ERR_FILE_NOT_FOUND;
        mode = s->access == 0 ? "rb" : "r+b";
        break;
    case 3: /* OpenAlways */
        mode = existing ? (s->access == 0 ? "rb" : "r+b") : "w+b";
        break;
    case 4: /* TruncateExisting */
        if (!existing)
            return DPP_ERR_FILE_NOT_FOUND;
        mode = "w+b";
        break;
    default:
        return DPP_ERR_INVALID_PARAMETER;
    }
    s->file = fopen(s->path, mode);
    return s->file ? DPP_ERR_OK : DPP_ERR_FILE_OPEN_ERROR;
}

EXPORT dpp_err DppMWCreateFileStream(const wchar16 *path, uint32_t disposition, uint32_t access,
                                     void **out)
{
    if (!path || !out)
        return DPP_ERR_INVALID_POINTER;
    stream *s = dpp_new(&dpp_kind_stream, sizeof *s);
    s->type = FILE_STREAM;
    s->path = u16_to_utf8(path);
    s->disposition = disposition;
    s->access = access;
    dpp_err err = open_file(s);
    if (err != DPP_ERR_OK) {
        dpp_release(&s->base);
        *out = NULL;
        return err;
    }
    *out = s;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWOpen(void *handle)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (s->type != FILE_STREAM || s->file) {
        s->pos = 0;
        if (s->file)
            fseek(s->file, 0, SEEK_SET);
        return DPP_ERR_OK;
    }
    if (s->disposition == 1 || s->disposition == 0)
        s->disposition = 2; /* reopening what was created */
    return open_file(s);
}

EXPORT dpp_err DppMWClose(void *handle)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (s->file) {
        fclose(s->file);
        s->file = NULL;
    }
    return DPP_ERR_OK;
}

static dpp_err write_at(stream *s, const void *p, size_t n, size_t *written)
{
    *written = 0;
    if (s->type == FILE_STREAM) {
        if (!s->file)
            return DPP_ERR_STREAM_NOT_OPEN;
        if (s->access == 0)
            return DPP_ERR_FILE_WRITE_ERROR;
        *written = fwrite(p, 1, n, s->file);
        return *written == n ? DPP_ERR_OK : DPP_ERR_FILE_WRITE_ERROR;
    }
    if (s->pos + n > s->cap) {
        if (s->type == POINTER) {
            n = s->cap > s->pos ? s->cap - s->pos : 0;
        } else {
            while (s->pos + n > s->cap)
                s->cap *= 2;
            s->data = realloc(s->data, s->cap);
        }
    }
    memcpy(s->data + s->pos, p, n);
    s->pos += n;
    if (s->pos > s->len)
        s->len = s->pos;
    *written = n;
    return DPP_ERR_OK;
}

dpp_err dpp_stream_write(void *handle, const void *p, size_t n)
{
    stream *s = get_stream(handle);
    size_t written;
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = write_at(s, p, n, &written);
    if (err == DPP_ERR_OK && written != n)
        err = DPP_ERR_STREAM_END_OF_STREAM;
    return err;
}

dpp_err dpp_stream_read_all(void *handle, dpp_buf *b)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (s->type == FILE_STREAM) {
        uint8_t chunk[8192];
        size_t n;
        if (!s->file)
            return DPP_ERR_STREAM_NOT_OPEN;
        while ((n = fread(chunk, 1, sizeof chunk, s->file)) > 0)
            dpp_buf_put(b, chunk, n);
        return ferror(s->file) ? DPP_ERR_FILE_READ_ERROR : DPP_ERR_OK;
    }
    if (s->pos < s->len)
        dpp_buf_put(b, s->data + s->pos, s->len - s->pos);
    s->pos = s->len;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWWrite(void *handle, uint32_t size, const void *buffer, uint32_t *out_written)
{
    stream *s = get_stream(handle);
    size_t written;
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!buffer || !out_written)
        return DPP_ERR_INVALID_POINTER;
    dpp_err err = write_at(s, buffer, size, &written);
    *out_written = (uint32_t)written;
    return err;
}

EXPORT dpp_err DppMWRead(void *handle, uint32_t size, void *buffer, uint32_t *out_read)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!buffer || !out_read)
        return DPP_ERR_INVALID_POINTER;
    if (s->type == FILE_STREAM) {
        if (!s->file)
            return DPP_ERR_STREAM_NOT_OPEN;
        *out_read = (uint32_t)fread(buffer, 1, size, s->file);
        return ferror(s->file) ? DPP_ERR_FILE_READ_ERROR : DPP_ERR_OK;
    }
    size_t n = s->pos < s->len ? s->len - s->pos : 0;
    if (n > size)
        n = size;
    memcpy(buffer, s->data + s->pos, n);
    s->pos += n;
    *out_read = (uint32_t)n;
    return DPP_ERR_OK;
}

/* DppSeekOrigin: Cur = 0, Begin = 1, End = 2 */
EXPORT dpp_err DppMWSeek(void *handle, int32_t offset, uint32_t origin)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (origin > 2)
        return DPP_ERR_INVALID_PARAMETER;
    if (s->type == FILE_STREAM) {
        if (!s->file)
            return DPP_ERR_STREAM_NOT_OPEN;
        static const int whence[] = {SEEK_CUR, SEEK_SET, SEEK_END};
        return fseek(s->file, offset, whence[origin]) == 0 ? DPP_ERR_OK : DPP_ERR_STREAM_SEEK_ERROR;
    }
    int64_t base = origin == 0 ? (int64_t)s->pos : origin == 1 ? 0 : (int64_t)s->len;
    if (base + offset < 0 || base + offset > (int64_t)s->len)
        return DPP_ERR_STREAM_SEEK_ERROR;
    s->pos = (size_t)(base + offset);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetPosition(void *handle, uint32_t *out)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    if (s->type == FILE_STREAM) {
        if (!s->file)
            return DPP_ERR_STREAM_NOT_OPEN;
        *out = (uint32_t)ftell(s->file);
    } else {
        *out = (uint32_t)s->pos;
    }
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetPointer(void *handle, void **out)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    if (s->type == FILE_STREAM)
        return DPP_ERR_NOT_SUPPORTED;
    *out = s->data;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetLength(void *handle, uint32_t *out)
{
    stream *s = get_stream(handle);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    if (s->type == FILE_STREAM) {
        long here, end;
        if (!s->file)
            return DPP_ERR_STREAM_NOT_OPEN;
        here = ftell(s->file);
        fseek(s->file, 0, SEEK_END);
        end = ftell(s->file);
        fseek(s->file, here, SEEK_SET);
        *out = (uint32_t)end;
    } else {
        *out = (uint32_t)s->len;
    }
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- serialisation */

static const char MAGIC[4] = {'D', 'P', 'P', 'S'};

void dpp_serialize(dpp_obj *o, dpp_buf *b)
{
    const char *name = o->kind ? o->kind->name : "";
    dpp_buf_put(b, MAGIC, 4);
    dpp_buf_u32(b, (uint32_t)strlen(name));
    dpp_buf_put(b, name, strlen(name));
    dpp_lock();
    dpp_props_save(o, b);
    if (o->kind && o->kind->save)
        o->kind->save(o, b);
    dpp_unlock();
}

dpp_err dpp_deserialize(dpp_obj *o, const uint8_t *data, size_t len)
{
    dpp_reader r = {data, data + len};
    char magic[4], name[128];
    uint32_t n;
    const char *want = o->kind ? o->kind->name : "";
    if (!dpp_read(&r, magic, 4) || memcmp(magic, MAGIC, 4) != 0 || !dpp_read_u32(&r, &n) ||
        n >= sizeof name || !dpp_read(&r, name, n))
        return DPP_ERR_FILE_FORMAT_UNRECOGNIZED;
    name[n] = 0;
    if (strcmp(name, want) != 0)
        return DPP_ERR_FILE_FORMAT_UNRECOGNIZED;
    dpp_lock();
    dpp_props_free(o);
    int ok = dpp_props_load(o, &r) && (!o->kind || !o->kind->load || o->kind->load(o, &r));
    o->generation++;
    dpp_unlock();
    return ok ? DPP_ERR_OK : DPP_ERR_FILE_FORMAT_UNRECOGNIZED;
}

dpp_err dpp_load_file(dpp_obj *o, const wchar16 *path)
{
    void *s;
    dpp_buf b = {0};
    dpp_err err = DppMWCreateFileStream(path, 2, 0, &s);
    if (err != DPP_ERR_OK)
        return err;
    err = dpp_stream_read_all(s, &b);
    if (err == DPP_ERR_OK)
        err = dpp_deserialize(o, b.data, b.len);
    dpp_buf_free(&b);
    dpp_release(dpp_get(s, NULL));
    return err;
}

EXPORT dpp_err DppMWSerialize(void *ref, void *stream_handle)
{
    dpp_obj *o = dpp_get(ref, NULL);
    dpp_buf b = {0};
    if (!o || !get_stream(stream_handle))
        return DPP_ERR_INVALID_HANDLE;
    dpp_serialize(o, &b);
    dpp_err err = dpp_stream_write(stream_handle, b.data, b.len);
    dpp_buf_free(&b);
    return err;
}

EXPORT dpp_err DppMWDeserialize(void *stream_handle, void *ref)
{
    dpp_obj *o = dpp_get(ref, NULL);
    dpp_buf b = {0};
    if (!o || !get_stream(stream_handle))
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = dpp_stream_read_all(stream_handle, &b);
    if (err == DPP_ERR_OK)
        err = dpp_deserialize(o, b.data, b.len);
    dpp_buf_free(&b);
    return err;
}
