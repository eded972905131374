/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): batch output. Batch scripts
 * (files with their destinations, checked against the files on disk and the batches still to
 * run), batch processes that run a saved batch or rename script, batch tasks that apply what was
 * set on them to images of a thumbnail process, batch wrappers (the RAW movie cut), extension DL
 * tool processes that run a saved extension DL tool script, and saving one image as another file.
 *
 * A process runs on a thread of its own: for each item it does the file operation its script or
 * calls name, reports progress through the callback it was handed, and ends with a completion,
 * a cancelled one when DppMWCancelProcess or the callback asked for it (an extension DL tool
 * process runs on the caller's thread instead, reporting through its list view callback). It
 * develops nothing: a converted, cut or DL-processed destination is written as an empty file;
 * saving an image as another file copies the file.
 */
#include "dppmw.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* from core.c */
dpp_err DppMWSetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                   int32_t size, const void *data);

/* the on/off state of a property is kept as 4-byte property data under its ID with the state
 * bit set, as recipe.c keeps it */
#define STATE_ID(id) ((id) | 0x8000000000000000ULL)

/* DPPMWare.DppImageType */
#define IMAGE_JPEG 0x01
#define IMAGE_TIFF8 0x10
#define IMAGE_TIFF16 0x11
#define IMAGE_HEIF 0x12
#define IMAGE_DPX 0x13

/* DPPMWare.cs, batch task events */
#define EV_TASK_PROGRESS 0x20
#define EV_TASK_COMPLETED 0x21

#define FILE_TYPE_CRM 9 /* dpp_file_type */
#define TASK_COMBINE_RAW_JPEG 0x0002

/* ---------------------------------------------------------------- per-handle natives */

/* ---------------------------------------------------------------- files */

static int same_path(const wchar16 *a, const wchar16 *b)
{
    return a && b && u16cmp(a, b) == 0;
}

/* creates the folder a file goes in */
static void make_parent(const char *path)
{
    char *p = strdup(path);
    char *slash = strrchr(p, '/');
    if (slash && slash != p) {
        *slash = 0;
        dpp_mkdirs(p);
    }
    free(p);
}

/* a destination of a batch or a cut: an empty file, as nothing is developed */
static dpp_err write_destination(const wchar16 *src, const wchar16 *dst)
{
    char *s = u16_to_utf8(src), *d = u16_to_utf8(dst);
    dpp_err err = DPP_ERR_OK;
    for (char *c = d; *c; c++)
        if (*c == '\\')
            *c = '/'; /* a Windows folder separator, as the engine takes it */
    if (!dpp_file_exists(s)) {
        err = DPP_ERR_FILE_NOT_FOUND;
    } else {
        make_parent(d);
        FILE *f = fopen(d, "wb");
        if (!f)
            err = DPP_ERR_FILE_OPEN_ERROR;
        else if (fclose(f) != 0)
            err = DPP_ERR_FILE_WRITE_ERROR;
    }
    free(s);
    free(d);
    return err;
}

dpp_err dpp_move_file(const wchar16 *from, const wchar16 *to)
{
    char *f = u16_to_utf8(from), *t = u16_to_utf8(to);
    dpp_err err = DPP_ERR_OK;
    if (strcmp(f, t) != 0) {
        if (dpp_file_exists(f)) {
            if (dpp_file_exists(t))
                err = DPP_ERR_FILE_ALREADY_EXISTS;
            else if (rename(f, t) != 0)
                err = DPP_ERR_FILE_IO_ERROR;
        } else if (!dpp_file_exists(t)) {
            err = DPP_ERR_FILE_NOT_FOUND;
        }
    }
    free(f);
    free(t);
    return err;
}

/* ---------------------------------------------------------------- batch scripts */

EXPORT dpp_err DppMWCreateBatchScript(void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_script_new("batch", out);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWAddFileToBatchScript(void *script, const wchar16 *src, const wchar16 *dst,
                                         uint32_t type, void *recipe)
{
    dpp_script *s = dpp_script_get(script, "batch");
    dpp_obj *r = recipe ? dpp_get(recipe, &dpp_kind_recipe) : NULL;
    if (!s || (recipe && !r))
        return DPP_ERR_INVALID_HANDLE;
    if (!src || !dst)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    dpp_script_add(s, src, dst, type, r);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* the destinations of the batch scripts saved at these paths (those that can be read) */
static dpp_array *running_destinations(void *paths)
{
    dpp_array *in = dpp_array_get(paths, &dpp_kind_path_array);
    dpp_array *dsts = dpp_array_new(&dpp_kind_path_array);
    for (size_t i = 0; in && i < in->count; i++) {
        dpp_err err;
        dpp_script *s = dpp_script_load(dpp_array_str(in, i), &err);
        if (!s)
            continue;
        for (size_t j = 0; j < s->count; j++)
            if (s->entries[j].dst)
                dpp_array_add_str(dsts, s->entries[j].dst);
        dpp_release(&s->base);
    }
    return dsts;
}

/* a destination is taken when a file is there or a batch still to run writes it */
static int taken(const wchar16 *dst, dpp_array *running)
{
    char *d = u16_to_utf8(dst);
    int yes = dpp_file_exists(d);
    free(d);
    for (size_t i = 0; !yes && i < running->count; i++)
        yes = same_path(dst, dpp_array_str(running, i));
    return yes;
}

/* sorts the sources of the script by whether their destination is free */
EXPORT dpp_err DppMWCheckBatchDestinationFilepath(void *script, void *running_scripts,
                                                  void *out_valid, void *out_invalid)
{
    dpp_script *s = dpp_script_get(script, "batch");
    dpp_array *valid = dpp_array_get(out_valid, &dpp_kind_path_array);
    dpp_array *invalid = dpp_array_get(out_invalid, &dpp_kind_path_array);
    if (!s || !valid || !invalid || !dpp_array_get(running_scripts, &dpp_kind_path_array))
        return DPP_ERR_INVALID_HANDLE;
    dpp_array *running = running_destinations(running_scripts);
    dpp_lock();
    for (size_t i = 0; i < s->count; i++) {
        dpp_entry *e = &s->entries[i];
        int bad = taken(e->dst, running);
        for (size_t j = 0; !bad && j < i; j++)
            bad = same_path(e->dst, s->entries[j].dst);
        dpp_array_add_str(bad ? invalid : valid, e->src);
    }
    dpp_unlock();
    dpp_release(&running->base);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCheckSaveFilepathWithBatchScripts(const wchar16 *src, void *dst_paths,
                                                      void *running_scripts, int32_t *out_valid)
{
    dpp_array *dsts = dpp_array_get(dst_paths, &dpp_kind_path_array);
    if (!dsts || !dpp_array_get(running_scripts, &dpp_kind_path_array))
        return DPP_ERR_INVALID_HANDLE;
    if (!src || !out_valid)
        return DPP_ERR_INVALID_POINTER;
    dpp_array *running = running_destinations(running_scripts);
    int bad = 0;
    for (size_t i = 0; !bad && i < dsts->count; i++)
        bad = taken(dpp_array_str(dsts, i), running);
    dpp_release(&running->base);
    *out_valid = !bad;
    return DPP_ERR_OK;
}

/* DPPMWare.DppSize, passed by value */
/* the size of the image's pixel data at that output type, uncompressed: an upper bound */
EXPORT dpp_err DppMWEstimateFileSize(uint32_t type, dpp_size size, uint64_t *out)
{
    uint64_t bytes;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    switch (type) {
    case IMAGE_JPEG:
    case IMAGE_TIFF8:
        bytes = 3;
        break;
    case IMAGE_TIFF16:
    case IMAGE_HEIF:
    case IMAGE_DPX:
        bytes = 6;
        break;
    default:
        return DPP_ERR_INVALID_PARAMETER;
    }
    if (size.width <= 0 || size.height <= 0)
        return DPP_ERR_INVALID_PARAMETER;
    *out = (uint64_t)size.width * (uint64_t)size.height * bytes;
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- processes */

enum { BATCH, TASK, WRAPPER };

typedef struct {
    dpp_obj base;
    int what;
    dpp_script *script;      /* BATCH: the script it runs; WRAPPER: the cuts added to it */
    dpp_thumbnail *process;  /* TASK: the thumbnail process of its images, retained */
    uint64_t *ids;           /* TASK: the images */
    size_t id_count;
    size_t *items;           /* TASK: the first image of each item (a combined pair is one) */
    size_t item_count;
    int started;
    dpp_err first_error;
    uint32_t ev_progress, ev_completed;
} batch_process;

static void process_destroy(dpp_obj *o)
{
    batch_process *b = (batch_process *)o;
    if (b->script)
        dpp_release(&b->script->base);
    if (b->process)
        dpp_release(&b->process->base);
    free(b->ids);
    free(b->items);
}

static const dpp_kind kind_batch = {"batch process", process_destroy};
static const dpp_kind kind_task = {"batch task process", process_destroy};
static const dpp_kind kind_wrapper = {"batch wrapper process", process_destroy};

dpp_script *dpp_batch_script(dpp_obj *o)
{
    return o->kind == &kind_batch ? ((batch_process *)o)->script : NULL;
}

static batch_process *process_new(const dpp_kind *kind, int what, dpp_progress_cb cb, void *context)
{
    batch_process *b = dpp_new(kind, sizeof *b);
    b->what = what;
    b->base.progress = cb;
    b->base.progress_context = context;
    b->ev_progress = what == TASK ? EV_TASK_PROGRESS : EV_BATCH_PROGRESS;
    b->ev_completed = what == TASK ? EV_TASK_COMPLETED : EV_BATCH_COMPLETED;
    return b;
}

static size_t item_total(batch_process *b)
{
    return b->what == TASK ? b->item_count : b->script->count;
}

/* a batch task applies what was set on its item 0 (values, states) to each image of the item */
static dpp_err apply_task(batch_process *b, size_t item, wchar16 **src)
{
    size_t first = b->items[item];
    size_t end = item + 1 < b->item_count ? b->items[item + 1] : b->id_count;
    dpp_err err = DPP_ERR_OK;
    dpp_lock();
    for (size_t i = first; i < end && err == DPP_ERR_OK; i++) {
        dpp_image *image = dpp_thumbnail_image(b->process, b->ids[i]);
        if (!image) {
            err = DPP_ERR_INVALID_THUMBNAILID;
            break;
        }
        if (i == first)
            *src = u16dup(image->path);
        for (dpp_prop *p = b->base.props; p && err == DPP_ERR_OK; p = p->next) {
            if (p->id == 0)
                err = DppMWSetPropertyDataWithID(b->process, b->ids[i], p->prop, 0,
                                                 (int32_t)p->size, p->data);
            else if (p->id == STATE_ID(0))
                err = DppMWSetPropertyDataWithID(b->process, STATE_ID(b->ids[i]), p->prop, 0,
                                                 (int32_t)p->size, p->data);
        }
    }
    dpp_unlock();
    return err;
}

/* one item of a process, then the next on the process's own thread; a completion at the end */
static void run_item(dpp_obj *o, void *arg)
{
    batch_process *b = (batch_process *)o;
    size_t i = (size_t)(uintptr_t)arg, n = item_total(b);
    wchar16 *src = NULL, *dst = NULL;
    dpp_err err = DPP_ERR_OK;
    dpp_lock();
    int cancel = o->cancel;
    dpp_unlock();
    if (cancel || i >= n) {
        dpp_post_progress(o, b->ev_completed, NULL, NULL,
                          cancel ? DPP_ERR_OPERATION_CANCELLED : b->first_error, i, (uint32_t)n,
                          n ? (uint32_t)(i * 100 / n) : 100);
        return;
    }
    if (b->what == TASK) {
        err = apply_task(b, i, &src);
    } else {
        dpp_lock();
        dpp_entry *e = &b->script->entries[i];
        src = u16dup(e->src);
        dst = u16dup(e->dst);
        int rename = strcmp(b->script->type, "rename") == 0;
        dpp_unlock();
        err = rename ? dpp_move_file(src, dst) : write_destination(src, dst);
    }
    if (err != DPP_ERR_OK && b->first_error == DPP_ERR_OK)
        b->first_error = err;
    dpp_post_progress(o, b->ev_progress, src, dst, err, (uint32_t)(i + 1), (uint32_t)n,
                      (uint32_t)((i + 1) * 100 / n));
    free(src);
    free(dst);
    dpp_post_call(o, run_item, (void *)(uintptr_t)(i + 1));
}

static dpp_err execute(void *handle, const dpp_kind *kind)
{
    batch_process *b = (batch_process *)dpp_get(handle, kind);
    if (!b)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    int started = b->started;
    b->started = 1;
    dpp_unlock();
    if (started)
        return DPP_ERR_INVALID_SEQUENCE;
    dpp_post_call(&b->base, run_item, (void *)(uintptr_t)0);
    return DPP_ERR_OK;
}

/* ---- batch process: runs a saved batch script (a destination file per file) or rename script */

/* a process of that kind that runs the saved script at path, when the script is of the type named
 * (or of other_type, when not NULL) */
static dpp_err create_script_process(const dpp_kind *kind, const char *type, const char *other_type,
                                     const wchar16 *path, dpp_progress_cb cb, void *context,
                                     void **out)
{
    dpp_err err;
    if (!path || !out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    dpp_script *s = dpp_script_load(path, &err);
    if (!s)
        return err;
    if (strcmp(s->type, type) != 0 && (!other_type || strcmp(s->type, other_type) != 0)) {
        dpp_release(&s->base);
        return DPP_ERR_NOT_SUPPORTED;
    }
    batch_process *b = process_new(kind, BATCH, cb, context);
    b->script = s;
    /* the process carries what the script was set up with (options, system recipe) */
    dpp_lock();
    for (dpp_prop *p = s->base.props; p; p = p->next)
        dpp_prop_put(&b->base, p->id, p->prop, p->data, p->size);
    dpp_unlock();
    *out = b;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCreateBatchProcess(const wchar16 *path, dpp_progress_cb cb, void *context,
                                       void **out)
{
    return create_script_process(&kind_batch, "batch", "rename", path, cb, context, out);
}

EXPORT dpp_err DppMWExecuteBatch(void *handle)
{
    return execute(handle, &kind_batch);
}

/* ---- extension DL tool process: runs a saved extension DL tool script; with the list view, it
 * writes each destination, in order, and reports its source and destination through the list
 * view callback before it returns */

static const dpp_kind kind_dl_tool = {"extension DL tool process", process_destroy};

/* DPPMWare.DppListViewCallback */
typedef uint32_t (*dpp_list_view_cb)(const wchar16 *src, const wchar16 *dst);

EXPORT dpp_err DppMWCreateExtensionDLToolProcess(const wchar16 *path, dpp_progress_cb cb,
                                                 void *context, void **out)
{
    return create_script_process(&kind_dl_tool, "extension dl tool", NULL, path, cb, context, out);
}

EXPORT dpp_err DppMWExecuteExtensionDLToolListView(void *handle, dpp_list_view_cb list_view)
{
    batch_process *b = (batch_process *)dpp_get(handle, &kind_dl_tool);
    dpp_err err = DPP_ERR_OK;
    if (!b)
        return DPP_ERR_INVALID_HANDLE;
    for (size_t i = 0; i < b->script->count && err == DPP_ERR_OK; i++) {
        dpp_entry *e = &b->script->entries[i];
        err = write_destination(e->src, e->dst);
        if (err == DPP_ERR_OK && list_view)
            list_view(e->src, e->dst);
    }
    return err;
}

/* ---- batch task: applies a recipe or property states to images of a thumbnail process */

EXPORT dpp_err DppMWCreateBatchTaskProcessEx(void *process, void *id_array, void *param_array,
                                             dpp_progress_cb cb, void *context, void **out)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_array *ids = dpp_array_get(id_array, &dpp_kind_number64_array);
    dpp_array *params = dpp_array_get(param_array, &dpp_kind_number_array);
    if (!t || !ids || !params)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (ids->count != params->count)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    for (size_t i = 0; i < ids->count; i++) {
        if (!dpp_thumbnail_image(t, *(uint64_t *)dpp_array_item(ids, i))) {
            dpp_unlock();
            return DPP_ERR_INVALID_THUMBNAILID;
        }
    }
    batch_process *b = process_new(&kind_task, TASK, cb, context);
    b->ids = malloc((ids->count + 1) * sizeof *b->ids);
    b->items = malloc((ids->count + 1) * sizeof *b->items);
    for (size_t i = 0; i < ids->count; i++)
        b->ids[i] = *(uint64_t *)dpp_array_item(ids, i);
    b->id_count = ids->count;
    /* a RAW and its JPEG, both flagged to be combined, are one item */
    for (size_t i = 0; i < ids->count; i++) {
        b->items[b->item_count++] = i;
        int32_t flag = *(int32_t *)dpp_array_item(params, i);
        if (i + 1 < ids->count && (flag & TASK_COMBINE_RAW_JPEG) &&
            (*(int32_t *)dpp_array_item(params, i + 1) & TASK_COMBINE_RAW_JPEG) &&
            dpp_thumbnail_image(t, b->ids[i])->pair == b->ids[i + 1])
            i++;
    }
    dpp_unlock();
    dpp_retain(&t->base);
    b->process = t;
    *out = b;
    return DPP_ERR_OK;
}

/* a progress window is wanted when there is more than one item to go through */
EXPORT dpp_err DppMWNeedBatchTaskProgressWindow(void *handle, int32_t *out_need)
{
    batch_process *b = (batch_process *)dpp_get(handle, &kind_task);
    if (!b)
        return DPP_ERR_INVALID_HANDLE;
    if (!out_need)
        return DPP_ERR_INVALID_POINTER;
    *out_need = b->item_count > 1;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWExecuteBatchTask(void *handle)
{
    return execute(handle, &kind_task);
}

/* ---- batch wrapper: the RAW movie cut, a destination file per movie added */

/* DPPMWare.DppMWBatchWrapperType: CutRawMovieCurrent, CutRawMovieInOut */
EXPORT dpp_err DppMWCreateBatchWrapperProcess(uint32_t type, dpp_progress_cb cb, void *context,
                                              void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (type != 1 && type != 2)
        return DPP_ERR_INVALID_PARAMETER;
    batch_process *b = process_new(&kind_wrapper, WRAPPER, cb, context);
    b->script = dpp_script_new("cut", NULL);
    *out = b;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWAddDstPathToBatchWrapper(void *handle, void *process, uint64_t id,
                                             uint32_t type, const wchar16 *dst)
{
    batch_process *b = (batch_process *)dpp_get(handle, &kind_wrapper);
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_err err = DPP_ERR_OK;
    if (!b || !t)
        return DPP_ERR_INVALID_HANDLE;
    if (!dst)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    if (!image)
        err = DPP_ERR_INVALID_THUMBNAILID;
    else if (image->type != FILE_TYPE_CRM)
        err = DPP_ERR_NOT_SUPPORTED; /* only a RAW movie is cut */
    else
        dpp_script_add(b->script, image->path, dst, type, NULL);
    dpp_unlock();
    return err;
}

EXPORT dpp_err DppMWExecuteBatchWrapper(void *handle)
{
    return execute(handle, &kind_wrapper);
}

/* ---------------------------------------------------------------- save as */

/* a batch saves an image whose sides a JPEG holds: 65535 pixels at the most */
EXPORT dpp_err DppMWIsValidForBatchSave(void *process, uint64_t id, int32_t *out_valid)
{
    dpp_size size;
    if (!out_valid)
        return DPP_ERR_INVALID_POINTER;
    dpp_err err = DppMWGetPropertyDataWithID(process, id, 0x00030002U /* PropID_FullviewSize */,
                                             0, sizeof size, &size);
    *out_valid = err == DPP_ERR_OK && size.width <= 65535 && size.height <= 65535;
    return err;
}

/* saves the image's file under another path: a copy, as the stand-in keeps no image data; saved
 * already when the path names the image's own file */
EXPORT dpp_err DppMWSaveImageFileAs(void *process, uint64_t id, const wchar16 *path)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    if (!t)
        return dpp_get(process, NULL) ? DPP_ERR_NOT_SUPPORTED : DPP_ERR_INVALID_HANDLE;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    char *src = image ? u16_to_utf8(image->path) : NULL;
    dpp_unlock();
    if (!src)
        return DPP_ERR_INVALID_THUMBNAILID;
    char *dst = u16_to_utf8(path);
    dpp_err err = DPP_ERR_OK;
    struct stat a, b;
    FILE *in = NULL, *out = NULL;
    if (stat(src, &a) == 0 && stat(dst, &b) == 0 && a.st_dev == b.st_dev && a.st_ino == b.st_ino) {
        /* the image's own file: nothing to copy */
    } else if (!(in = fopen(src, "rb"))) {
        err = DPP_ERR_FILE_NOT_FOUND;
    } else if (!(out = fopen(dst, "wb"))) {
        err = DPP_ERR_FILE_OPEN_ERROR;
    } else {
        char chunk[8192];
        size_t n;
        while (err == DPP_ERR_OK && (n = fread(chunk, 1, sizeof chunk, in)) > 0)
            if (fwrite(chunk, 1, n, out) != n)
                err = DPP_ERR_FILE_WRITE_ERROR;
        if (ferror(in))
            err = DPP_ERR_FILE_READ_ERROR;
    }
    if (in)
        fclose(in);
    if (out && fclose(out) != 0 && err == DPP_ERR_OK)
        err = DPP_ERR_FILE_WRITE_ERROR;
    free(src);
    free(dst);
    return err;
}
