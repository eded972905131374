/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the composite and tool scripts
 * (HDR, HDR PQ, multiple exposure, focus stacking batch and tool, RAW burst mode tool, RAW movie
 * tool, extension DL tool) and the tool result scripts handed back to an image list.
 *
 * Each is a script of script.c: it keeps the files it is given with their recipes, and its own
 * properties, and serialises them. A tool script that is made from a thumbnail process and given
 * no files starts with the images of that list its tool takes (multiple exposure: all, RAW burst
 * mode: the RAW files, RAW movie: the RAW movies). A thumbnail process made for a tool script's
 * path attribute lists the files of the saved script (the image files of a folder it names). A
 * result script handed back to a list sets on each listed image it names the recipe it carries,
 * as an edit, and reports that image as changed; the files it names as saved into the listed
 * folder join the list. It composites nothing.
 */
#define _GNU_SOURCE
#include "tools.h"

#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define HDR_COMPOSITE          "hdr composite"
#define HDR_PQ_COMPOSITE       "hdr pq composite"
#define EXP_COMPOSITE          "exp composite"
#define FOCUS_STACKING_BATCH   "focus stacking batch"
#define FOCUS_STACKING_TOOL    "focus stacking tool"
#define RBM_TOOL               "rbm tool"
#define RAW_MOVIE_TOOL         "raw movie tool"
#define RAW_MOVIE_TOOL_RESULT  "raw movie tool result"
#define EXTENSION_DL_TOOL      "extension dl tool"

/* recipes (core.c, recipe.c), properties (core.c) */
dpp_err DppMWCreateRecipe(void **out);
dpp_err DppMWGetMemoryRecipeWithID(void *ref, uint64_t id, void *recipe);
dpp_err DppMWSetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param, int32_t size,
                                   const void *data);

dpp_obj *dpp_recipe_of(void *ref, uint64_t id)
{
    void *recipe = NULL;
    if (DppMWCreateRecipe(&recipe) != DPP_ERR_OK)
        return NULL;
    if (DppMWGetMemoryRecipeWithID(ref, id, recipe) != DPP_ERR_OK) {
        dpp_release(dpp_get(recipe, NULL));
        return NULL;
    }
    return dpp_get(recipe, NULL);
}

dpp_image *dpp_thumbnail_image_of_path(dpp_thumbnail *t, const wchar16 *path)
{
    for (size_t i = 0; i < t->count; i++)
        if (u16cmp(t->images[i].path, path) == 0)
            return &t->images[i];
    return NULL;
}

static int all_images(uint32_t type)
{
    (void)type;
    return 1;
}

/* a new script of that type; with a thumbnail process and takes, it holds the images of that list
 * that takes accepts, each with its recipe */
static dpp_err create(const char *type, void *process, int (*takes)(uint32_t), void **out)
{
    dpp_thumbnail *t = NULL;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (process && !(t = dpp_thumbnail_get(process)))
        return DPP_ERR_INVALID_HANDLE;
    dpp_script *s = dpp_script_new(type, out);
    if (t && takes) {
        dpp_lock();
        for (size_t i = 0; i < t->count; i++) {
            dpp_image *image = &t->images[i];
            if (takes(image->type)) {
                dpp_obj *recipe = dpp_recipe_of(t, image->id);
                dpp_script_add(s, image->path, NULL, 0, recipe);
                if (recipe)
                    dpp_release(recipe);
            }
        }
        dpp_unlock();
    }
    return DPP_ERR_OK;
}

static dpp_err add_file(void *script, const char *type, const wchar16 *src, const wchar16 *dst,
                        void *recipe)
{
    dpp_script *s = dpp_script_get(script, type);
    dpp_obj *r = NULL;
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!src)
        return DPP_ERR_INVALID_POINTER;
    if (recipe && !(r = dpp_get(recipe, &dpp_kind_recipe)))
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    dpp_script_add(s, src, dst, 0, r);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- composite scripts */

EXPORT dpp_err DppMWCreateHDRCompositeScript(void **out)
{
    return create(HDR_COMPOSITE, NULL, NULL, out);
}

EXPORT dpp_err DppMWAddFileToHDRCompositeScript(void *script, const wchar16 *path, void *recipe)
{
    return add_file(script, HDR_COMPOSITE, path, NULL, recipe);
}

EXPORT dpp_err DppMWCreateHDRPQCompositeScript(void **out)
{
    return create(HDR_PQ_COMPOSITE, NULL, NULL, out);
}

EXPORT dpp_err DppMWAddFileToHDRPQCompositeScript(void *script, const wchar16 *path, void *recipe)
{
    return add_file(script, HDR_PQ_COMPOSITE, path, NULL, recipe);
}

EXPORT dpp_err DppMWCreateExpCompositeScript(void *process, void **out)
{
    return create(EXP_COMPOSITE, process, all_images, out);
}

/* ---------------------------------------------------------------- focus stacking */

EXPORT dpp_err DppMWCreateFocusStackingBatchScript(void *process, void **out)
{
    return create(FOCUS_STACKING_BATCH, process, NULL, out);
}

EXPORT dpp_err DppMWAddFileToFocusStackingBatchScript(void *script, const wchar16 *path, void *recipe)
{
    return add_file(script, FOCUS_STACKING_BATCH, path, NULL, recipe);
}

EXPORT dpp_err DppMWCreateFocusStackingToolScript(void *process, void **out)
{
    return create(FOCUS_STACKING_TOOL, process, NULL, out);
}

/* the tool is handed the folder its results are in, as a file */
EXPORT dpp_err DppMWAddFileToFocusStackingToolScript(void *script, const wchar16 *path, void *recipe)
{
    return add_file(script, FOCUS_STACKING_TOOL, path, NULL, recipe);
}

/* ---------------------------------------------------------------- RAW burst mode, RAW movie */

static int raw(uint32_t type)
{
    return dpp_type_is_raw(type);
}

static int raw_movie(uint32_t type)
{
    return dpp_type_is_raw_movie(type);
}

EXPORT dpp_err DppMWCreateRBMToolScript(void *process, void **out)
{
    return create(RBM_TOOL, process, raw, out);
}

EXPORT dpp_err DppMWCreateRawMovieToolScript(void *process, void **out)
{
    return create(RAW_MOVIE_TOOL, process, raw_movie, out);
}

/* the images of the tool's list with their recipes; each entry keeps the flag in its type */
EXPORT dpp_err DppMWCreateRawMovieToolResultScript(void *process, int32_t needs_write_recipe, void **out)
{
    if (!process)
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = create(RAW_MOVIE_TOOL_RESULT, process, all_images, out);
    if (err == DPP_ERR_OK) {
        dpp_script *s = *out;
        for (size_t i = 0; i < s->count; i++)
            s->entries[i].type = needs_write_recipe != 0;
    }
    return err;
}

/* ---------------------------------------------------------------- extension DL tool */

EXPORT dpp_err DppMWCreateExtensionDLToolScript(void *process, void **out)
{
    return create(EXTENSION_DL_TOOL, process, NULL, out);
}

EXPORT dpp_err DppMWSetDLCheckFilePathToExtensionDLToolScript(void *script)
{
    return dpp_script_get(script, EXTENSION_DL_TOOL) ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}

EXPORT dpp_err DppMWAddFileToExtensionDLToolScript(void *script, const wchar16 *src, const wchar16 *dst,
                                                   void *recipe)
{
    if (!dst)
        return DPP_ERR_INVALID_POINTER;
    return add_file(script, EXTENSION_DL_TOOL, src, dst, recipe);
}

/* the buffer holds DPP_TRANSFER_BLOCK_SIZE bytes */
EXPORT dpp_err DppMWGetInputFileNameDLTool(void *script, int32_t index, wchar16 *out)
{
    dpp_script *s = dpp_script_get(script, EXTENSION_DL_TOOL);
    dpp_err err = DPP_ERR_INVALID_INDEX;
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    if (index >= 0 && (size_t)index < s->count)
        err = u16_copy_out(s->entries[index].src, out, DPP_TRANSFER_BLOCK_SIZE / sizeof(wchar16));
    dpp_unlock();
    return err;
}

EXPORT dpp_err DppMWGetSelectFileCountDLTool(void *script, int32_t *out)
{
    dpp_script *s = dpp_script_get(script, EXTENSION_DL_TOOL);
    if (!s)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = (int32_t)s->count;
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- tool lists */

static const struct {
    uint32_t attribute;
    const char *type;
} g_listed[] = {
    {PATH_EXP_COMPOSITE_SCRIPT, EXP_COMPOSITE},
    {PATH_RBM_TOOL_SCRIPT, RBM_TOOL},
    {PATH_FOCUS_STACKING_BATCH_SCRIPT, FOCUS_STACKING_BATCH},
    {PATH_FOCUS_STACKING_TOOL_SCRIPT, FOCUS_STACKING_TOOL},
    {PATH_RAW_MOVIE_TOOL_SCRIPT, RAW_MOVIE_TOOL},
    {PATH_EXTENSION_DL_TOOL_SCRIPT, EXTENSION_DL_TOOL},
};

static int is_folder(const wchar16 *path)
{
    struct stat st;
    char *p = u16_to_utf8(path);
    int folder = stat(p, &st) == 0 && S_ISDIR(st.st_mode);
    free(p);
    return folder;
}

/* the files of a saved script of the attribute's type */
static dpp_err list_script(const wchar16 *path, uint32_t attribute, dpp_array *paths)
{
    const char *type = NULL;
    dpp_err err;
    for (size_t i = 0; i < sizeof g_listed / sizeof g_listed[0]; i++)
        if (g_listed[i].attribute == attribute)
            type = g_listed[i].type;
    dpp_script *s = dpp_script_load(path, &err);
    if (!s)
        return err;
    if (!type || strcmp(s->type, type) != 0)
        err = DPP_ERR_FILE_FORMAT_UNRECOGNIZED;
    for (size_t i = 0; err == DPP_ERR_OK && i < s->count; i++) {
        if (is_folder(s->entries[i].src))
            err = dpp_thumbnail_list(s->entries[i].src, PATH_FOLDER, paths);
        else
            dpp_array_add_str(paths, s->entries[i].src);
    }
    dpp_release(&s->base);
    return err;
}

__attribute__((constructor)) static void register_listers(void)
{
    for (size_t i = 0; i < sizeof g_listed / sizeof g_listed[0]; i++)
        dpp_register_lister(g_listed[i].attribute, list_script);
}

/* ---------------------------------------------------------------- tool results */

/* whether path names a file directly in folder */
static int in_folder(const wchar16 *folder, const wchar16 *path)
{
    char *f = u16_to_utf8(folder), *p = u16_to_utf8(path);
    char *slash = strrchr(p, '/');
    size_t n = strlen(f);
    while (n > 1 && f[n - 1] == '/')
        n--;
    int in = slash && (size_t)(slash - p) == n && strncmp(f, p, n) == 0;
    free(f);
    free(p);
    return in;
}

static int saved_image(const wchar16 *path)
{
    char *p = u16_to_utf8(path);
    int image = dpp_file_type(p) && dpp_file_exists(p);
    free(p);
    return image;
}

static void add_id(uint64_t *ids, size_t *n, uint64_t id)
{
    for (size_t i = 0; i < *n; i++)
        if (ids[i] == id)
            return;
    ids[(*n)++] = id;
}

static dpp_err apply_result(void *process, const wchar16 *path)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_err err;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    dpp_script *s = dpp_script_load(path, &err);
    if (!s)
        return err;
    uint64_t *changed = malloc((s->count + 1) * sizeof *changed);
    uint64_t *added = malloc((s->count + 1) * sizeof *added);
    size_t nchanged = 0, nadded = 0;
    dpp_lock();
    for (size_t i = 0; i < s->count; i++) {
        dpp_entry *e = &s->entries[i];
        dpp_image *image = e->src ? dpp_thumbnail_image_of_path(t, e->src) : NULL;
        if (image) {
            uint64_t id = image->id;
            /* set as the engine's call sets each value: an edit of the image that its previews hear */
            for (dpp_prop *p = s->base.props; p; p = p->next)
                if (p->id == i + 1)
                    DppMWSetPropertyDataWithID(t, id, p->prop, 0, (int32_t)p->size, p->data);
            dpp_thumbnail_image(t, id)->generation++;
            add_id(changed, &nchanged, id);
        }
        if (e->dst && t->attribute == PATH_FOLDER && in_folder(t->path, e->dst) &&
            !dpp_thumbnail_image_of_path(t, e->dst) && saved_image(e->dst))
            added[nadded++] = dpp_thumbnail_add(t, e->dst);
    }
    dpp_unlock();
    for (size_t i = 0; i < nchanged; i++)
        dpp_thumbnail_post_image(t, EV_IMAGE_CHANGED, changed[i], NULL, NULL);
    if (nadded)
        dpp_thumbnail_post_list(t, EV_LIST_ADDED, added, nadded);
    free(changed);
    free(added);
    dpp_release(&s->base);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWSetRBMToolResultScript(void *process, const wchar16 *path)
{
    return apply_result(process, path);
}

EXPORT dpp_err DppMWSetRawMovieToolResultScript(void *process, const wchar16 *path)
{
    return apply_result(process, path);
}

EXPORT dpp_err DppMWSetDPRAWToolResultScript(void *process, const wchar16 *path)
{
    return apply_result(process, path);
}
