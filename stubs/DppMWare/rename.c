/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): batch rename. A rename script
 * lists images of a thumbnail process (with their RAW or JPEG partner when asked), each with its
 * path as it stands as source and destination. A rename result, a saved rename script or a list
 * of IDs with their new paths, moves the files, gives the images their new paths and makes the
 * thumbnail process report the renamed list.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>

EXPORT dpp_err DppMWCreateRenameScript(void *process, void *id_array, int32_t combine_raw_jpeg,
                                       void **out)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_array *ids = dpp_array_get(id_array, &dpp_kind_number64_array);
    if (!t || !ids)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    dpp_script *s = dpp_script_new("rename", NULL);
    dpp_lock();
    for (size_t i = 0; i < ids->count; i++) {
        dpp_image *image = dpp_thumbnail_image(t, *(uint64_t *)dpp_array_item(ids, i));
        if (!image) {
            dpp_unlock();
            dpp_release(&s->base);
            return DPP_ERR_INVALID_THUMBNAILID;
        }
        dpp_image *pair =
            combine_raw_jpeg && image->pair ? dpp_thumbnail_image(t, image->pair) : NULL;
        for (int k = 0; k < 2; k++) {
            dpp_image *add = k ? pair : image;
            int listed = 0;
            for (size_t j = 0; add && !listed && j < s->count; j++)
                listed = u16cmp(s->entries[j].src, add->path) == 0;
            if (add && !listed)
                dpp_script_add(s, add->path, add->path, add->type, NULL);
        }
    }
    dpp_unlock();
    *out = s;
    return DPP_ERR_OK;
}

/* moves an image's file to its new path and gives the image that path; call with the lock held */
static dpp_err rename_image(dpp_image *image, const wchar16 *path)
{
    dpp_err err = dpp_move_file(image->path, path);
    if (err == DPP_ERR_OK) {
        char *to = u16_to_utf8(path);
        free(image->path);
        image->path = u16dup(path);
        image->type = dpp_file_type(to);
        image->generation++;
        free(to);
    }
    return err;
}

/* the list changed: the process reports the IDs renamed */
static void report(dpp_thumbnail *t, const uint64_t *ids, size_t n)
{
    dpp_lock();
    t->base.generation++;
    dpp_unlock();
    dpp_thumbnail_post_list(t, EV_LIST_RENAMED, ids, n);
}

/* a saved rename script: each listed image whose path is a source goes to its destination */
EXPORT dpp_err DppMWSetRenameResultScript(void *process, const wchar16 *path)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_err err = DPP_ERR_OK;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    dpp_script *s = dpp_script_load(path, &err);
    if (!s)
        return err;
    if (strcmp(s->type, "rename") != 0) {
        dpp_release(&s->base);
        return DPP_ERR_FILE_FORMAT_UNRECOGNIZED;
    }
    uint64_t *ids = malloc((s->count + 1) * sizeof *ids);
    size_t n = 0;
    dpp_lock();
    for (size_t i = 0; i < s->count && err == DPP_ERR_OK; i++) {
        for (size_t j = 0; j < t->count; j++) {
            if (u16cmp(t->images[j].path, s->entries[i].src) == 0) {
                err = rename_image(&t->images[j], s->entries[i].dst);
                if (err == DPP_ERR_OK)
                    ids[n++] = t->images[j].id;
                break;
            }
        }
    }
    dpp_unlock();
    if (n)
        report(t, ids, n);
    free(ids);
    dpp_release(&s->base);
    return err;
}

EXPORT dpp_err DppMWSetRenameResultThumbnailProcess(void *process, void *id_array, void *path_array)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_array *ids = dpp_array_get(id_array, &dpp_kind_number64_array);
    dpp_array *paths = dpp_array_get(path_array, &dpp_kind_path_array);
    dpp_err err = DPP_ERR_OK;
    if (!t || !ids || !paths)
        return DPP_ERR_INVALID_HANDLE;
    if (ids->count != paths->count)
        return DPP_ERR_INVALID_PARAMETER;
    uint64_t *renamed = malloc((ids->count + 1) * sizeof *renamed);
    size_t n = 0;
    dpp_lock();
    for (size_t i = 0; i < ids->count && err == DPP_ERR_OK; i++) {
        uint64_t id = *(uint64_t *)dpp_array_item(ids, i);
        dpp_image *image = dpp_thumbnail_image(t, id);
        err = image ? rename_image(image, dpp_array_str(paths, i)) : DPP_ERR_INVALID_THUMBNAILID;
        if (err == DPP_ERR_OK)
            renamed[n++] = id;
    }
    dpp_unlock();
    if (n)
        report(t, renamed, n);
    free(renamed);
    return err;
}
