/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): thumbnail processes. A process
 * lists the image files of a folder (by their extensions), or the files of a collection or a
 * script, gives each an ID and reports the list through the handler it was handed. Per ID it
 * answers what the file system can tell and keeps what is set on it. It decodes nothing.
 */
#define _GNU_SOURCE
#include "dppmw.h"

#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define MAX_ATTRIBUTE 16
static dpp_lister g_listers[MAX_ATTRIBUTE];

void dpp_register_lister(uint32_t attribute, dpp_lister lister)
{
    if (attribute < MAX_ATTRIBUTE)
        g_listers[attribute] = lister;
}

static dpp_lister lister_of(uint32_t attribute)
{
    return attribute < MAX_ATTRIBUTE ? g_listers[attribute] : NULL;
}

static void thumbnail_destroy(dpp_obj *o)
{
    dpp_thumbnail *t = (dpp_thumbnail *)o;
    for (size_t i = 0; i < t->count; i++)
        free(t->images[i].path);
    free(t->images);
    free(t->path);
    dpp_edit_forget(o);
}

static int is_raw(uint32_t type)
{
    return type == 1 || type == 2 || type == 7; /* Cr2, Crw, Cr3 */
}

/* what the file system tells about the file of an image: its path, its date (when it was last
 * written, in milliseconds since 1970), its size (the number of bytes, in digits), its pixel
 * size, which is its full view and, while none is set on it, its crop area, and the camera model
 * its header names */
static dpp_err file_prop(dpp_thumbnail *t, uint64_t id, uint32_t prop, dpp_buf *out)
{
    struct stat st;
    char text8[64];
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    wchar16 *path = image ? u16dup(image->path) : NULL;
    dpp_unlock();
    if (!path)
        return DPP_ERR_INVALID_THUMBNAILID;
    char *file = u16_to_utf8(path);
    dpp_err err = prop == 0x00010300 || stat(file, &st) == 0 ? DPP_ERR_OK : DPP_ERR_FILE_NOT_FOUND;
    if (err == DPP_ERR_OK && prop == 0x00010300) {
        dpp_buf_put(out, path, (u16len(path) + 1) * sizeof(wchar16));
    } else if (err == DPP_ERR_OK && prop == 0x00010007) {
        dpp_buf_u64(out, (uint64_t)st.st_mtim.tv_sec * 1000 + (uint64_t)st.st_mtim.tv_nsec / 1000000);
    } else if (err == DPP_ERR_OK && (prop == 0x00030002 || prop == 0x00030100)) {
        dpp_size size = dpp_file_image_size(file);
        dpp_rect whole = {0, 0, size.width, size.height};
        if (prop == 0x00030100)
            dpp_buf_put(out, &whole, sizeof whole);
        else
            dpp_buf_put(out, &size, sizeof size);
    } else if (err == DPP_ERR_OK) {
        if (prop == 0x00010008)
            dpp_file_model(file, text8);
        else
            snprintf(text8, sizeof text8, "%lld", (long long)st.st_size);
        wchar16 *text = u16_from_utf8(text8);
        dpp_buf_put(out, text, (u16len(text) + 1) * sizeof(wchar16));
        free(text);
    }
    free(file);
    free(path);
    return err;
}

/* what the file system tells about an image: whether the engine supports it and is a RAW */
static dpp_err thumbnail_get_prop(dpp_obj *o, uint64_t id, uint32_t prop, int32_t param, dpp_buf *out)
{
    dpp_thumbnail *t = (dpp_thumbnail *)o;
    int32_t value;
    (void)param;
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    uint32_t type = image ? image->type : 0;
    dpp_unlock();
    if (!image)
        return id ? DPP_ERR_INVALID_THUMBNAILID : DPP_ERR_PROPERTIES_UNAVAILABLE;
    switch (prop) {
    case 0x00010F00: /* PropID_IsSupportedFile */
        value = type != 0;
        break;
    case 0x00010F01: /* PropID_IsRawFile */
        value = is_raw(type);
        break;
    case 0x00010300: /* PropID_FilePath */
    case 0x00010007: /* PropID_DateTimeInMillis */
    case 0x000F0705: /* PropID_FileSizeString */
    case 0x00010008: /* PropID_ModelName */
    case 0x00030002: /* PropID_FullviewSize */
    case 0x00030100: /* PropID_ImageCropArea */
        return file_prop(t, id, prop, out);
    default:
        return DPP_ERR_PROPERTIES_UNAVAILABLE;
    }
    dpp_buf_put(out, &value, sizeof value);
    return DPP_ERR_OK;
}

/* a value set on an image makes a new image: its snapshots no longer match; the edit is recorded
 * for undo (recipe.c) */
static void thumbnail_prop_set(dpp_obj *o, uint64_t id, uint32_t prop, const void *old, uint32_t old_size)
{
    dpp_image *image = dpp_thumbnail_image((dpp_thumbnail *)o, id);
    if (image) {
        image->generation++;
        dpp_edit_prop_set(o, id, prop, old, old_size);
    }
}

const dpp_kind dpp_kind_thumbnail = {"thumbnail process", thumbnail_destroy, NULL, NULL,
                                     thumbnail_get_prop, thumbnail_prop_set};

static uint32_t image_generation(dpp_obj *process, uint64_t id)
{
    if (process->kind == &dpp_kind_thumbnail) {
        dpp_image *image = dpp_thumbnail_image((dpp_thumbnail *)process, id);
        return image ? image->generation : 0;
    }
    return process->generation;
}

dpp_thumbnail *dpp_thumbnail_get(const void *handle)
{
    return (dpp_thumbnail *)dpp_get(handle, &dpp_kind_thumbnail);
}

dpp_err dpp_thumbnail_check(const void *handle, uint64_t id)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    int known = dpp_thumbnail_image(t, id) != NULL;
    dpp_unlock();
    return known ? DPP_ERR_OK : DPP_ERR_INVALID_THUMBNAILID;
}

dpp_image *dpp_thumbnail_image(dpp_thumbnail *t, uint64_t id)
{
    for (size_t i = 0; i < t->count; i++)
        if (t->images[i].id == id)
            return &t->images[i];
    return NULL;
}

/* the file name without its folder and extension, compared without case */
static int same_stem(const wchar16 *a, const wchar16 *b)
{
    char *x = u16_to_utf8(a), *y = u16_to_utf8(b);
    char *dx = strrchr(x, '.'), *dy = strrchr(y, '.');
    int same = 0;
    if (dx && dy && dx - x == dy - y) {
        *dx = *dy = 0;
        same = strcasecmp(x, y) == 0;
    }
    free(x);
    free(y);
    return same;
}

uint64_t dpp_thumbnail_add(dpp_thumbnail *t, const wchar16 *path)
{
    char *p = u16_to_utf8(path);
    dpp_image image = {0};
    image.id = ++t->next_id;
    image.path = u16dup(path);
    image.type = dpp_file_type(p);
    image.generation = 1;
    free(p);
    /* a RAW and a JPEG of the same name are a pair */
    for (size_t i = 0; i < t->count; i++) {
        dpp_image *other = &t->images[i];
        if (!other->pair && ((is_raw(image.type) && other->type == 4) ||
                             (image.type == 4 && is_raw(other->type))) &&
            same_stem(image.path, other->path)) {
            image.pair = other->id;
            other->pair = image.id;
            break;
        }
    }
    if (t->count == t->cap) {
        t->cap = t->cap ? t->cap * 2 : 32;
        t->images = realloc(t->images, t->cap * sizeof *t->images);
    }
    t->images[t->count++] = image;
    return image.id;
}

void *dpp_thumbnail_snapshot(dpp_thumbnail *t, uint64_t id)
{
    void *snapshot = NULL;
    DppMWCreateProcessSnapshot(t, id, &snapshot);
    return snapshot;
}

void dpp_thumbnail_post_list(dpp_thumbnail *t, uint32_t event, const uint64_t *ids, size_t n)
{
    dpp_array *array = dpp_array_new(&dpp_kind_number64_array);
    for (size_t i = 0; i < n; i++)
        dpp_array_add(array, &ids[i]);
    dpp_post_event(&t->base, event, array, dpp_thumbnail_snapshot(t, 0), n, 0, NULL);
}

void dpp_thumbnail_post_image(dpp_thumbnail *t, uint32_t event, uint64_t id, void *ref,
                              void *task_context)
{
    dpp_post_event(&t->base, event, ref, dpp_thumbnail_snapshot(t, id), id, 0, task_context);
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* the image files directly in a folder, by name */
static dpp_err list_folder(const wchar16 *folder, dpp_array *paths)
{
    char *dir = u16_to_utf8(folder);
    DIR *d = opendir(dir);
    char **names = NULL;
    size_t n = 0, cap = 0;
    struct dirent *e;
    if (!d) {
        free(dir);
        return DPP_ERR_DIR_NOT_FOUND;
    }
    while ((e = readdir(d)) != NULL) {
        size_t len = strlen(dir) + strlen(e->d_name) + 2;
        char *full = malloc(len);
        snprintf(full, len, "%s/%s", dir, e->d_name);
        if (dpp_file_type(full) && dpp_file_exists(full)) {
            if (n == cap)
                names = realloc(names, (cap = cap ? cap * 2 : 32) * sizeof *names);
            names[n++] = full;
        } else {
            free(full);
        }
    }
    closedir(d);
    qsort(names, n, sizeof *names, by_name);
    for (size_t i = 0; i < n; i++) {
        wchar16 *w = u16_from_utf8(names[i]);
        dpp_array_add_str(paths, w);
        free(w);
        free(names[i]);
    }
    free(names);
    free(dir);
    return DPP_ERR_OK;
}

dpp_err dpp_thumbnail_list(const wchar16 *path, uint32_t attribute, dpp_array *paths)
{
    if (attribute == PATH_FOLDER)
        return list_folder(path, paths);
    return lister_of(attribute) ? lister_of(attribute)(path, attribute, paths) : DPP_ERR_NOT_SUPPORTED;
}

EXPORT dpp_err DppMWCreateThumbnailProcess(const wchar16 *path, uint32_t attribute,
                                           dpp_event_handler handler, void *context, void **out)
{
    if (!path || !out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (attribute == PATH_FOLDER) {
        struct stat st;
        char *p = u16_to_utf8(path);
        int ok = stat(p, &st) == 0 && S_ISDIR(st.st_mode);
        free(p);
        if (!ok)
            return DPP_ERR_DIR_NOT_FOUND;
    } else if (!lister_of(attribute)) {
        return DPP_ERR_NOT_SUPPORTED;
    }
    dpp_thumbnail *t = dpp_new(&dpp_kind_thumbnail, sizeof *t);
    dpp_image_generation = image_generation;
    t->path = u16dup(path);
    t->attribute = attribute;
    t->base.handler = handler;
    t->base.handler_context = context;
    t->base.generation = 1;
    *out = t;
    return DPP_ERR_OK;
}

/* lists the files of the source and reports them all as one completed list */
EXPORT dpp_err DppMWEnumThumbnail(void *handle)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_array *paths;
    dpp_err err;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    paths = dpp_array_new(&dpp_kind_path_array);
    err = dpp_thumbnail_list(t->path, t->attribute, paths);
    if (err == DPP_ERR_OK) {
        uint64_t *ids = malloc((paths->count + 1) * sizeof *ids);
        size_t n = 0;
        dpp_lock();
        for (size_t i = 0; i < paths->count; i++)
            ids[n++] = dpp_thumbnail_add(t, dpp_array_str(paths, i));
        t->enumerated = 1;
        dpp_unlock();
        dpp_thumbnail_post_list(t, EV_LIST_COMPLETED, ids, n);
        free(ids);
    }
    dpp_release(&paths->base);
    return err;
}

EXPORT dpp_err DppMWStopEnumThumbnail(void *handle)
{
    return dpp_thumbnail_get(handle) ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}

EXPORT dpp_err DppMWResumeEnumThumbnail(void *handle)
{
    return dpp_thumbnail_get(handle) ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}

EXPORT dpp_err DppMWGetThumbnailIDList(void *handle, void *out_array)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_array *a = dpp_array_get(out_array, &dpp_kind_number64_array);
    if (!t || !a)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    for (size_t i = 0; i < t->count; i++)
        dpp_array_add(a, &t->images[i].id);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(
    void *handle, uint64_t id, uint32_t cch, wchar16 *out, uint64_t *out_type)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err = DPP_ERR_INVALID_THUMBNAILID;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    if (image) {
        err = u16_copy_out(image->path, out, cch);
        if (out_type)
            *out_type = image->type;
    }
    dpp_unlock();
    return err;
}

/* the partner of a RAW or a JPEG; ID 0 when it has none */
static dpp_err pair_of(void *handle, uint64_t id, int want_raw, uint64_t *out)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err = DPP_ERR_INVALID_THUMBNAILID;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = 0;
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    if (image) {
        dpp_image *pair = image->pair ? dpp_thumbnail_image(t, image->pair) : NULL;
        if (pair && (want_raw ? is_raw(pair->type) : pair->type == 4))
            *out = pair->id;
        err = DPP_ERR_OK;
    }
    dpp_unlock();
    return err;
}

EXPORT dpp_err DppMWJpegFileHasCR2File(void *handle, uint64_t jpeg, uint64_t *out_raw)
{
    return pair_of(handle, jpeg, 1, out_raw);
}

EXPORT dpp_err DppMWCR2FileHasJpegFile(void *handle, uint64_t raw, uint64_t *out_jpeg)
{
    return pair_of(handle, raw, 0, out_jpeg);
}

static dpp_err set_id(void *handle, uint64_t id, int which)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err = DPP_ERR_INVALID_THUMBNAILID;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    if (dpp_thumbnail_image(t, id)) {
        if (which)
            t->candidate = id;
        else
            t->pinned = id;
        err = DPP_ERR_OK;
    }
    dpp_unlock();
    return err;
}

EXPORT dpp_err DppMWThumbnailProcessSetPinnedImageID(void *handle, uint64_t id)
{
    return set_id(handle, id, 0);
}

EXPORT dpp_err DppMWThumbnailProcessSetCandidateImageID(void *handle, uint64_t id)
{
    return set_id(handle, id, 1);
}

EXPORT dpp_err DppMWSetDisplayOrderThumbnailIDList(void *handle, void *array)
{
    if (!dpp_thumbnail_get(handle))
        return DPP_ERR_INVALID_HANDLE;
    return dpp_array_get(array, &dpp_kind_number64_array) ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}

EXPORT dpp_err DppMWSetThumbnailRegionWithIndex(void *handle, uint32_t start, uint32_t end)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    t->region_start = start;
    t->region_end = end;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWThumbnailProcessSetFocusIndex(void *handle, uint32_t index)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    t->focus = index;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWThumbnailProcessHasTooManyThumbnails(void *handle, int32_t *out)
{
    if (!dpp_thumbnail_get(handle))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = 0;
    return DPP_ERR_OK;
}
