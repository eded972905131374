/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): what the library calls around
 * sorting and filtering an image list. A file operation is started and ended in pairs; the
 * 'property sync mode' of an image is entered and left in pairs; a request for the properties of
 * an image is answered by the 'property ready' event. The stand-in parses nothing: the properties
 * it has are ready at once. It keeps the file operation as data of the process, under an ID and a
 * property number of its own, and the images in sync mode in a list of its own.
 */
#include "dppmw.h"

#include <stdlib.h>

/* where a process keeps its file operation: an ID that no image has, a property number of its own */
#define FILE_OPERATION_ID   0xFFFFFFFFFFFFFFE0ULL
#define FILE_OPERATION_PROP 0xFFFFFFE0U

/* DPPMWare.DppFileOperation: FilterSort = 1, Commit = 2 */
static int is_file_operation(int32_t operation)
{
    return operation == 1 || operation == 2;
}

static int32_t get_int(dpp_obj *o, uint64_t id, uint32_t prop)
{
    dpp_prop *p = dpp_prop_find(o, id, prop);
    return p && p->size == sizeof(int32_t) ? *(int32_t *)p->data : 0;
}

EXPORT dpp_err DppMWStartFileOperation(void *handle, int32_t operation, int32_t filter_mask, int32_t sort_key)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err = DPP_ERR_OK;
    (void)filter_mask;
    (void)sort_key;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!is_file_operation(operation))
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    if (get_int(&t->base, FILE_OPERATION_ID, FILE_OPERATION_PROP))
        err = DPP_ERR_INVALID_SEQUENCE;
    else
        dpp_prop_put(&t->base, FILE_OPERATION_ID, FILE_OPERATION_PROP, &operation, sizeof operation);
    dpp_unlock();
    return err;
}

/* ends the operation that was started; a cancelled one ends the same way */
EXPORT dpp_err DppMWEndFileOperation(void *handle, int32_t operation, int32_t cancelled)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_err err = DPP_ERR_OK;
    int32_t none = 0;
    (void)cancelled;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!is_file_operation(operation))
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    if (get_int(&t->base, FILE_OPERATION_ID, FILE_OPERATION_PROP) != operation)
        err = DPP_ERR_INVALID_SEQUENCE;
    else
        dpp_prop_put(&t->base, FILE_OPERATION_ID, FILE_OPERATION_PROP, &none, sizeof none);
    dpp_unlock();
    return err;
}

/* the images in sync mode: the object, the ID and how often the mode was entered */
typedef struct sync_entry {
    const dpp_obj *o;
    uint64_t id;
    int depth;
    struct sync_entry *next;
} sync_entry;
static sync_entry *g_sync;

/* the object behind the handle has that ID (any ID, when it is not a thumbnail process) */
static dpp_err check(void *handle, uint64_t id)
{
    dpp_obj *o = dpp_get(handle, NULL);
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    if (o->kind == &dpp_kind_thumbnail && !dpp_thumbnail_image((dpp_thumbnail *)o, id))
        return DPP_ERR_INVALID_THUMBNAILID;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWEnterGetPropertySyncMode(void *handle, uint64_t id)
{
    sync_entry *e;
    dpp_lock();
    dpp_err err = check(handle, id);
    if (err == DPP_ERR_OK) {
        for (e = g_sync; e && !(e->o == handle && e->id == id); e = e->next)
            ;
        if (!e) {
            e = calloc(1, sizeof *e);
            e->o = handle;
            e->id = id;
            e->next = g_sync;
            g_sync = e;
        }
        e->depth++;
    }
    dpp_unlock();
    return err;
}

EXPORT dpp_err DppMWLeaveGetPropertySyncMode(void *handle, uint64_t id)
{
    sync_entry **e;
    dpp_lock();
    dpp_err err = check(handle, id);
    if (err == DPP_ERR_OK) {
        for (e = &g_sync; *e && !((*e)->o == handle && (*e)->id == id); e = &(*e)->next)
            ;
        if (!*e) {
            err = DPP_ERR_INVALID_SEQUENCE;
        } else if (--(*e)->depth == 0) {
            sync_entry *done = *e;
            *e = done->next;
            free(done);
        }
    }
    dpp_unlock();
    return err;
}

/* the properties of an image are ready at once: the 'property ready' event says so */
EXPORT dpp_err DppMWRequestProperty(void *handle, uint64_t id)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    dpp_thumbnail_post_image(dpp_thumbnail_get(handle), EV_READY_PROPERTY, id, NULL, NULL);
    return DPP_ERR_OK;
}
