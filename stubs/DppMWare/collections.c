/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the bookmarked folders and the
 * named collections of files. Both live for the life of the process, in memory. A collection is a
 * name, a type (DPPMWare.DppMWCollectionType; every collection made here is of the default type)
 * and the paths of its files; a thumbnail process made for a collection name (path attribute
 * Collection) lists those paths through the lister registered below. The engine's refusals are
 * kept: a name or bookmark that exists already, one that isn't there, a file that isn't there or
 * isn't an image file, an ID that isn't in the thumbnail process.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef struct {
    wchar16 **items;
    size_t count, cap;
} strlist;

static void strlist_add(strlist *l, const wchar16 *s)
{
    if (l->count == l->cap) {
        l->cap = l->cap ? l->cap * 2 : 16;
        l->items = realloc(l->items, l->cap * sizeof *l->items);
    }
    l->items[l->count++] = u16dup(s);
}

static long strlist_find(const strlist *l, const wchar16 *s)
{
    for (size_t i = 0; i < l->count; i++)
        if (u16cmp(l->items[i], s) == 0)
            return (long)i;
    return -1;
}

static void strlist_remove(strlist *l, size_t i)
{
    free(l->items[i]);
    memmove(&l->items[i], &l->items[i + 1], (l->count - i - 1) * sizeof *l->items);
    l->count--;
}

/* ---------------------------------------------------------------- bookmarks */

static strlist g_bookmarks;

static int is_dir(const wchar16 *path)
{
    struct stat st;
    char *p = u16_to_utf8(path);
    int ok = stat(p, &st) == 0 && S_ISDIR(st.st_mode);
    free(p);
    return ok;
}

EXPORT dpp_err DppMWAddFolderToBookmark(const wchar16 *path)
{
    dpp_err err = DPP_ERR_OK;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    if (!is_dir(path))
        return DPP_ERR_DIR_NOT_FOUND;
    dpp_lock();
    if (strlist_find(&g_bookmarks, path) >= 0)
        err = DPP_ERR_DIR_ENTRY_EXISTS;
    else
        strlist_add(&g_bookmarks, path);
    dpp_unlock();
    return err;
}

/* a bookmark can be taken off after its folder is gone */
EXPORT dpp_err DppMWRemoveFolderFromBookmark(const wchar16 *path)
{
    dpp_err err = DPP_ERR_OK;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    long i = strlist_find(&g_bookmarks, path);
    if (i < 0)
        err = DPP_ERR_DIR_ENTRY_NOT_FOUND;
    else
        strlist_remove(&g_bookmarks, (size_t)i);
    dpp_unlock();
    return err;
}

/* adds the bookmarked folders, in the order they were added, to a path array */
EXPORT dpp_err DppMWGetBookmarkFolderList(void *array)
{
    dpp_array *a = dpp_array_get(array, &dpp_kind_path_array);
    if (!a)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    for (size_t i = 0; i < g_bookmarks.count; i++)
        dpp_array_add_str(a, g_bookmarks.items[i]);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- collections */

#define COLLECTION_DEFAULT 0 /* DPPMWare.DppMWCollectionType.Default */

typedef struct {
    wchar16 *name;
    uint32_t type;
    strlist files;
} collection;

static collection *g_collections;
static size_t g_count, g_cap;

/* the collection of that name, NULL when there is none (call with the lock held) */
static collection *find(const wchar16 *name)
{
    for (size_t i = 0; i < g_count; i++)
        if (u16cmp(g_collections[i].name, name) == 0)
            return &g_collections[i];
    return NULL;
}

EXPORT dpp_err DppMWCreateCollection(const wchar16 *name)
{
    dpp_err err = DPP_ERR_OK;
    if (!name)
        return DPP_ERR_INVALID_POINTER;
    if (!*name)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    if (find(name)) {
        err = DPP_ERR_DIR_ENTRY_EXISTS;
    } else {
        if (g_count == g_cap) {
            g_cap = g_cap ? g_cap * 2 : 8;
            g_collections = realloc(g_collections, g_cap * sizeof *g_collections);
        }
        collection c = {u16dup(name), COLLECTION_DEFAULT, {0}};
        g_collections[g_count++] = c;
    }
    dpp_unlock();
    return err;
}

EXPORT dpp_err DppMWDeleteCollection(const wchar16 *name)
{
    if (!name)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    collection *c = find(name);
    if (c) {
        free(c->name);
        while (c->files.count)
            strlist_remove(&c->files, c->files.count - 1);
        free(c->files.items);
        memmove(c, c + 1, (size_t)(g_collections + g_count - c - 1) * sizeof *c);
        g_count--;
    }
    dpp_unlock();
    return c ? DPP_ERR_OK : DPP_ERR_DIR_ENTRY_NOT_FOUND;
}

EXPORT dpp_err DppMWRenameCollection(const wchar16 *name, const wchar16 *new_name)
{
    dpp_err err = DPP_ERR_OK;
    if (!name || !new_name)
        return DPP_ERR_INVALID_POINTER;
    if (!*new_name)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    collection *c = find(name);
    if (!c) {
        err = DPP_ERR_DIR_ENTRY_NOT_FOUND;
    } else if (find(new_name)) {
        err = DPP_ERR_DIR_ENTRY_EXISTS;
    } else {
        free(c->name);
        c->name = u16dup(new_name);
    }
    dpp_unlock();
    return err;
}

/* adds the names of the collections, in the order they were made, to a string array */
EXPORT dpp_err DppMWGetCollectionList(void *array)
{
    dpp_array *a = dpp_array_get(array, &dpp_kind_string_array);
    if (!a)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    for (size_t i = 0; i < g_count; i++)
        dpp_array_add_str(a, g_collections[i].name);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* a file a collection can hold: one that exists and is an image file of the engine */
static dpp_err check_file(const wchar16 *path)
{
    char *p = u16_to_utf8(path);
    dpp_err err = !dpp_file_exists(p)  ? DPP_ERR_FILE_NOT_FOUND
                  : !dpp_file_type(p) ? DPP_ERR_FILE_FORMAT_UNRECOGNIZED
                                      : DPP_ERR_OK;
    free(p);
    return err;
}

/* Adds the files to the collection, each once; none is added when one of them can't be. */
static dpp_err add_files(const wchar16 *name, const wchar16 *const *paths, size_t n)
{
    dpp_err err = DPP_ERR_OK;
    if (!name)
        return DPP_ERR_INVALID_POINTER;
    for (size_t i = 0; i < n && err == DPP_ERR_OK; i++)
        err = paths[i] ? check_file(paths[i]) : DPP_ERR_INVALID_POINTER;
    dpp_lock();
    collection *c = find(name);
    if (!c)
        err = DPP_ERR_DIR_ENTRY_NOT_FOUND;
    if (err == DPP_ERR_OK)
        for (size_t i = 0; i < n; i++)
            if (strlist_find(&c->files, paths[i]) < 0)
                strlist_add(&c->files, paths[i]);
    dpp_unlock();
    return err;
}

static dpp_err add_array(const wchar16 *name, dpp_array *paths)
{
    dpp_lock();
    const wchar16 **items = malloc((paths->count + 1) * sizeof *items);
    for (size_t i = 0; i < paths->count; i++)
        items[i] = dpp_array_str(paths, i);
    dpp_err err = add_files(name, items, paths->count);
    dpp_unlock();
    free(items);
    return err;
}

EXPORT dpp_err DppMWAddFileToCollection(const wchar16 *name, const wchar16 *path)
{
    return add_files(name, &path, 1);
}

EXPORT dpp_err DppMWAddFilesToCollection(const wchar16 *name, void *array)
{
    dpp_array *paths = dpp_array_get(array, &dpp_kind_path_array);
    return paths ? add_array(name, paths) : DPP_ERR_INVALID_HANDLE;
}

/* adds what a thumbnail process of that folder (or other source) would list */
EXPORT dpp_err DppMWAddAllFilesInFolderToCollection(const wchar16 *name, const wchar16 *source,
                                                    uint32_t attribute)
{
    if (!name || !source)
        return DPP_ERR_INVALID_POINTER;
    dpp_array *paths = dpp_array_new(&dpp_kind_path_array);
    dpp_err err = dpp_thumbnail_list(source, attribute, paths);
    if (err == DPP_ERR_OK)
        err = add_array(name, paths);
    dpp_release(&paths->base);
    return err;
}

/* takes an image out of a thumbnail process, and out of its partner's pair (lock held) */
static void remove_image(dpp_thumbnail *t, dpp_image *image)
{
    dpp_image *pair = image->pair ? dpp_thumbnail_image(t, image->pair) : NULL;
    if (pair)
        pair->pair = 0;
    free(image->path);
    memmove(image, image + 1, (size_t)(t->images + t->count - image - 1) * sizeof *image);
    t->count--;
}

/* Takes the images of these IDs out of the collection a thumbnail process lists, and out of the
 * process, which reports them deleted as it does for a folder. */
EXPORT dpp_err DppMWRemoveFilesFromCollection(void *handle, void *array)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_array *ids = dpp_array_get(array, &dpp_kind_number64_array);
    dpp_err err = DPP_ERR_OK;
    if (!t || !ids)
        return DPP_ERR_INVALID_HANDLE;
    if (t->attribute != PATH_COLLECTION)
        return DPP_ERR_NOT_SUPPORTED;
    dpp_lock();
    collection *c = find(t->path);
    if (!c)
        err = DPP_ERR_DIR_ENTRY_NOT_FOUND;
    for (size_t i = 0; i < ids->count && err == DPP_ERR_OK; i++)
        if (!dpp_thumbnail_image(t, *(uint64_t *)dpp_array_item(ids, i)))
            err = DPP_ERR_INVALID_THUMBNAILID;
    uint64_t *removed = malloc((ids->count + 1) * sizeof *removed);
    size_t n = 0;
    for (size_t i = 0; i < ids->count && err == DPP_ERR_OK; i++) {
        uint64_t id = *(uint64_t *)dpp_array_item(ids, i);
        dpp_image *image = dpp_thumbnail_image(t, id);
        if (!image)
            continue; /* named twice */
        long f = strlist_find(&c->files, image->path);
        if (f >= 0)
            strlist_remove(&c->files, (size_t)f);
        remove_image(t, image);
        removed[n++] = id;
    }
    if (n) {
        t->base.generation++;
        dpp_thumbnail_post_list(t, EV_LIST_DELETED, removed, n);
    }
    dpp_unlock();
    free(removed);
    return err;
}

static dpp_err with_collection(const wchar16 *name, void *out, int what)
{
    if (!name || !out)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    collection *c = find(name);
    if (c)
        *(uint32_t *)out = what ? c->type : (uint32_t)c->files.count;
    dpp_unlock();
    return c ? DPP_ERR_OK : DPP_ERR_DIR_ENTRY_NOT_FOUND;
}

EXPORT dpp_err DppMWGetCollectionFileCount(const wchar16 *name, uint32_t *out_count)
{
    return with_collection(name, out_count, 0);
}

EXPORT dpp_err DppMWGetCollectionType(const wchar16 *name, uint32_t *out_type)
{
    return with_collection(name, out_type, 1);
}

/* the name of the first collection of that type */
EXPORT dpp_err DppMWCopyCollectionNameForType(uint32_t type, uint32_t cch, wchar16 *out)
{
    dpp_err err = DPP_ERR_DIR_ENTRY_NOT_FOUND;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    for (size_t i = 0; i < g_count; i++)
        if (g_collections[i].type == type) {
            err = u16_copy_out(g_collections[i].name, out, cch);
            break;
        }
    dpp_unlock();
    return err;
}

/* the files of a collection, for a thumbnail process made for its name */
static dpp_err list_collection(const wchar16 *name, uint32_t attribute, dpp_array *paths)
{
    (void)attribute;
    dpp_lock();
    collection *c = find(name);
    if (c)
        for (size_t i = 0; i < c->files.count; i++)
            dpp_array_add_str(paths, c->files.items[i]);
    dpp_unlock();
    return c ? DPP_ERR_OK : DPP_ERR_DIR_ENTRY_NOT_FOUND;
}

__attribute__((constructor)) static void register_collections(void)
{
    dpp_register_lister(PATH_COLLECTION, list_collection);
}
