/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): what the library calls to keep
 * the image list of a thumbnail process up to date. A refresh reads the folder (or the source of
 * the list) again and reports the files that came and went, then the images that changed; the
 * library can ask for the 'image changed' event of images. The stand-in keeps no cache: its cached
 * files are none, and releasing them does nothing. Processing has finished by the time it could be
 * stopped.
 */
#include "dppmw.h"

#include <stdlib.h>

/* DPPMWare.DppRefreshMode */
#define REFRESH_ALL      (-1)
#define REFRESH_DISPLAY  0
#define REFRESH_RESOURCE 1

/* DPPMWare.DppMWCallImageChangedCallbackParam: None, Thumbnail, Preview, AllRequestedImages */
#define CHANGED_THUMBNAIL 1
#define CHANGED_ALL       3

/* takes the image at that index out of the list; call with the lock held */
static void remove_image(dpp_thumbnail *t, size_t index)
{
    dpp_image *image = &t->images[index];
    dpp_image *pair = image->pair ? dpp_thumbnail_image(t, image->pair) : NULL;
    if (pair)
        pair->pair = 0;
    dpp_prop_remove_id(&t->base, image->id);
    free(image->path);
    for (size_t i = index + 1; i < t->count; i++)
        t->images[i - 1] = t->images[i];
    t->count--;
}

/* the image has changed: a snapshot of it taken before no longer matches; then the event */
static void image_changed(dpp_thumbnail *t, uint64_t id)
{
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    if (image)
        image->generation++;
    dpp_unlock();
    if (image)
        dpp_thumbnail_post_image(t, EV_IMAGE_CHANGED, id, NULL, NULL);
}

/* reads the source of the list again; files gone are reported deleted, new files added */
static dpp_err rescan(dpp_thumbnail *t)
{
    dpp_array *paths = dpp_array_new(&dpp_kind_path_array);
    dpp_err err = dpp_thumbnail_list(t->path, t->attribute, paths);
    uint64_t *gone = NULL, *added = NULL;
    size_t n_gone = 0, n_added = 0;
    if (err != DPP_ERR_OK) {
        dpp_release(&paths->base);
        return err;
    }
    dpp_lock();
    gone = malloc((t->count + 1) * sizeof *gone);
    added = malloc((paths->count + 1) * sizeof *added);
    for (size_t i = t->count; i-- > 0;) {
        size_t j = 0;
        while (j < paths->count && u16cmp(dpp_array_str(paths, j), t->images[i].path) != 0)
            j++;
        if (j == paths->count) {
            gone[n_gone++] = t->images[i].id;
            remove_image(t, i);
        }
    }
    for (size_t j = 0; j < paths->count; j++) {
        size_t i = 0;
        while (i < t->count && u16cmp(dpp_array_str(paths, j), t->images[i].path) != 0)
            i++;
        if (i == t->count)
            added[n_added++] = dpp_thumbnail_add(t, dpp_array_str(paths, j));
    }
    /* a list that changed is a new list: snapshots of the old one no longer match */
    if (n_gone || n_added)
        t->base.generation++;
    dpp_unlock();
    if (n_gone)
        dpp_thumbnail_post_list(t, EV_LIST_DELETED, gone, n_gone);
    if (n_added)
        dpp_thumbnail_post_list(t, EV_LIST_ADDED, added, n_added);
    free(gone);
    free(added);
    dpp_release(&paths->base);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWRefreshEx(void *handle, int32_t mode)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err = DPP_ERR_OK;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (mode != REFRESH_ALL && mode != REFRESH_DISPLAY && mode != REFRESH_RESOURCE)
        return DPP_ERR_INVALID_PARAMETER;
    if (mode == REFRESH_ALL && t->enumerated)
        err = rescan(t);
    if (err == DPP_ERR_OK && mode != REFRESH_RESOURCE) {
        dpp_lock();
        size_t n = t->count;
        uint64_t *ids = malloc((n + 1) * sizeof *ids);
        for (size_t i = 0; i < n; i++)
            ids[i] = t->images[i].id;
        dpp_unlock();
        for (size_t i = 0; i < n; i++)
            image_changed(t, ids[i]);
        free(ids);
    }
    return err;
}

/* the IDs of a 64-bit number array, each one an image of the process; NULL with *err set if not */
static uint64_t *ids_of(dpp_thumbnail *t, void *array, size_t *n, dpp_err *err)
{
    dpp_array *a = dpp_array_get(array, &dpp_kind_number64_array);
    uint64_t *ids;
    if (!a) {
        *err = DPP_ERR_INVALID_HANDLE;
        return NULL;
    }
    dpp_lock();
    *n = a->count;
    ids = malloc((a->count + 1) * sizeof *ids);
    *err = DPP_ERR_OK;
    for (size_t i = 0; i < a->count; i++) {
        ids[i] = *(uint64_t *)dpp_array_item(a, i);
        if (!dpp_thumbnail_image(t, ids[i]))
            *err = DPP_ERR_INVALID_THUMBNAILID;
    }
    dpp_unlock();
    if (*err != DPP_ERR_OK) {
        free(ids);
        return NULL;
    }
    return ids;
}

EXPORT dpp_err DppMWCallImageChangedCallback(void *handle, void *array, uint32_t param)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err;
    size_t n;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (param > CHANGED_ALL)
        return DPP_ERR_INVALID_PARAMETER;
    uint64_t *ids = ids_of(t, array, &n, &err);
    if (!ids)
        return err;
    /* the previews of these images are processes of their own */
    if (param == CHANGED_THUMBNAIL || param == CHANGED_ALL)
        for (size_t i = 0; i < n; i++)
            image_changed(t, ids[i]);
    free(ids);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWStopProcessing(void *handle, void *array)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err;
    size_t n;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    uint64_t *ids = ids_of(t, array, &n, &err);
    free(ids);
    return err;
}

EXPORT dpp_err DppMWGetCachedFileSize(void *handle, double *out)
{
    if (!dpp_thumbnail_get(handle))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = 0;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetCachedFileSizeEx(void *handle, uint32_t cache_type, double *out)
{
    (void)cache_type;
    return DppMWGetCachedFileSize(handle, out);
}

EXPORT dpp_err DppMWReleaseCacheEx(void *handle, uint32_t cache_types)
{
    (void)cache_types;
    return dpp_thumbnail_get(handle) ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}
