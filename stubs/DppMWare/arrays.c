/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the engine's arrays of numbers,
 * 64-bit numbers, strings, paths, points and AF frames.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>

static void array_destroy(dpp_obj *o)
{
    dpp_array *a = (dpp_array *)o;
    dpp_array_clear(a);
    free(a->items);
}

static void array_save(dpp_obj *o, dpp_buf *b)
{
    dpp_array *a = (dpp_array *)o;
    dpp_buf_u32(b, (uint32_t)a->count);
    for (size_t i = 0; i < a->count; i++) {
        if (dpp_array_is_text(o))
            dpp_buf_str(b, dpp_array_str(a, i));
        else
            dpp_buf_put(b, dpp_array_item(a, i), a->item_size);
    }
}

static int array_load(dpp_obj *o, dpp_reader *r)
{
    dpp_array *a = (dpp_array *)o;
    uint32_t n;
    if (!dpp_read_u32(r, &n))
        return 0;
    dpp_array_clear(a);
    for (uint32_t i = 0; i < n; i++) {
        if (dpp_array_is_text(o)) {
            wchar16 *s;
            if (!dpp_read_str(r, &s))
                return 0;
            dpp_array_add(a, &s);
        } else {
            if ((size_t)(r->end - r->p) < a->item_size)
                return 0;
            dpp_array_add(a, r->p);
            r->p += a->item_size;
        }
    }
    return 1;
}

#define ARRAY_KIND(name) {name, array_destroy, array_save, array_load}
const dpp_kind dpp_kind_number_array = ARRAY_KIND("number array");
const dpp_kind dpp_kind_number64_array = ARRAY_KIND("number64 array");
const dpp_kind dpp_kind_string_array = ARRAY_KIND("string array");
const dpp_kind dpp_kind_path_array = ARRAY_KIND("path array");
const dpp_kind dpp_kind_point_array = ARRAY_KIND("point array");
const dpp_kind dpp_kind_afframe_array = ARRAY_KIND("AF frame array");

int dpp_array_is_text(const dpp_obj *o)
{
    return o->kind == &dpp_kind_string_array || o->kind == &dpp_kind_path_array;
}

dpp_array *dpp_array_new(const dpp_kind *kind)
{
    dpp_array *a = dpp_new(kind, sizeof *a);
    if (kind == &dpp_kind_number_array)
        a->item_size = 4;
    else if (kind == &dpp_kind_number64_array)
        a->item_size = 8;
    else if (kind == &dpp_kind_point_array)
        a->item_size = 8;      /* DppPoint: x, y */
    else if (kind == &dpp_kind_afframe_array)
        a->item_size = 36;     /* DppAFFrame: four DppPoint corners and the focus flag */
    else
        a->item_size = sizeof(wchar16 *);
    return a;
}

dpp_array *dpp_array_get(const void *handle, const dpp_kind *kind)
{
    dpp_obj *o = dpp_get(handle, kind);
    if (!o || !o->kind || o->kind->destroy != array_destroy)
        return NULL;
    return (dpp_array *)o;
}

void dpp_array_add(dpp_array *a, const void *item)
{
    dpp_lock();
    if (a->count == a->cap) {
        a->cap = a->cap ? a->cap * 2 : 16;
        a->items = realloc(a->items, a->cap * a->item_size);
    }
    memcpy(a->items + a->count * a->item_size, item, a->item_size);
    a->count++;
    dpp_unlock();
}

void *dpp_array_item(dpp_array *a, size_t index)
{
    return a->items + index * a->item_size;
}

void dpp_array_add_str(dpp_array *a, const wchar16 *s)
{
    wchar16 *copy = u16dup(s);
    dpp_array_add(a, &copy);
}

const wchar16 *dpp_array_str(dpp_array *a, size_t index)
{
    return *(wchar16 **)dpp_array_item(a, index);
}

void dpp_array_clear(dpp_array *a)
{
    dpp_lock();
    if (dpp_array_is_text(&a->base))
        for (size_t i = 0; i < a->count; i++)
            free(*(wchar16 **)dpp_array_item(a, i));
    a->count = 0;
    dpp_unlock();
}

static dpp_err create(const dpp_kind *kind, void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = dpp_array_new(kind);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCreateNumberArray(void **out) { return create(&dpp_kind_number_array, out); }
EXPORT dpp_err DppMWCreateNumber64Array(void **out) { return create(&dpp_kind_number64_array, out); }
EXPORT dpp_err DppMWCreatePathArray(void **out) { return create(&dpp_kind_path_array, out); }
EXPORT dpp_err DppMWCreateStringArray(void **out) { return create(&dpp_kind_string_array, out); }
EXPORT dpp_err DppMWCreatePointArray(void **out) { return create(&dpp_kind_point_array, out); }

static dpp_err add(const void *handle, const dpp_kind *kind, const void *item)
{
    dpp_array *a = dpp_array_get(handle, kind);
    if (!a)
        return DPP_ERR_INVALID_HANDLE;
    dpp_array_add(a, item);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWAddNumberArrayItem(void *array, int32_t value)
{
    return add(array, &dpp_kind_number_array, &value);
}

EXPORT dpp_err DppMWAddNumber64ArrayItem(void *array, uint64_t value)
{
    return add(array, &dpp_kind_number64_array, &value);
}

EXPORT dpp_err DppMWAddPointArrayItem(void *array, dpp_point value)
{
    return add(array, &dpp_kind_point_array, &value);
}

static dpp_err add_text(void *array, const dpp_kind *kind, const wchar16 *s)
{
    dpp_array *a = dpp_array_get(array, kind);
    if (!a)
        return DPP_ERR_INVALID_HANDLE;
    if (!s)
        return DPP_ERR_INVALID_POINTER;
    dpp_array_add_str(a, s);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWAddPathArrayItem(void *array, const wchar16 *path)
{
    return add_text(array, &dpp_kind_path_array, path);
}

EXPORT dpp_err DppMWGetArrayCount(void *array, int32_t *out)
{
    dpp_array *a = dpp_array_get(array, NULL);
    if (!a)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = (int32_t)a->count;
    return DPP_ERR_OK;
}

static dpp_err get(const void *array, const dpp_kind *kind, int64_t index, void *out)
{
    dpp_array *a = dpp_array_get(array, kind);
    if (!a)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    if (index < 0 || (size_t)index >= a->count)
        return DPP_ERR_INVALID_INDEX;
    memcpy(out, dpp_array_item(a, (size_t)index), a->item_size);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetNumberArrayItem(void *array, uint32_t index, uint32_t *out)
{
    return get(array, &dpp_kind_number_array, index, out);
}

EXPORT dpp_err DppMWGetNumber64ArrayItem(void *array, int32_t index, uint64_t *out)
{
    return get(array, &dpp_kind_number64_array, index, out);
}

EXPORT dpp_err DppMWGetPointArrayItem(void *array, int32_t index, void *out)
{
    return get(array, &dpp_kind_point_array, index, out);
}

EXPORT dpp_err DppMWGetAFFrameArrayItem(void *array, int32_t index, void *out)
{
    return get(array, &dpp_kind_afframe_array, index, out);
}

/* the string stays the array's; the caller reads it and frees nothing */
EXPORT dpp_err DppMWGetStringArrayItem(void *array, int32_t index, const wchar16 **out)
{
    dpp_array *a = dpp_array_get(array, NULL);
    if (!a || !dpp_array_is_text(&a->base))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    if (index < 0 || (size_t)index >= a->count)
        return DPP_ERR_INVALID_INDEX;
    *out = dpp_array_str(a, (size_t)index);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCopyPathArrayItem(void *array, int32_t index, int32_t cch, wchar16 *out)
{
    const wchar16 *s;
    dpp_err err = DppMWGetStringArrayItem(array, index, &s);
    if (err != DPP_ERR_OK)
        return err;
    return u16_copy_out(s, out, cch < 0 ? 0 : (uint32_t)cch);
}
