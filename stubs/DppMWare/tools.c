/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the tool processes (RAW burst
 * mode, focus stacking) and the tools' checks and per-image calls (focus stacking pick and
 * material, extension DL capability, lens-data download ID, RAW movie frame parameters).
 *
 * A tool process is made for one image of a thumbnail process (ID 0: the focused one). Like a
 * preview copy (preview.c) it starts with the image's recipe and keeps its own, with an edit
 * history, and answers the image's other properties; its preview image is blank, of the size asked
 * for. The RAW burst mode tool saves the frames of the range set in its burst info (the current
 * frame when none is set) from its own thread, one frame a step, reporting each step and the end
 * through the progress callback it is handed and stopping at a cancel; a saved file holds the
 * source file's bytes: one file at the path given, or one per frame beside the source
 * (<name>_<frame><ext>). Its result script names the source with the process's recipe, and the
 * files it saved.
 *
 * The checks answer from the files: focus stacking takes still images and needs two of them, DL
 * processing takes RAW files, and a lens-data download ID is what was set on an image (the
 * stand-in reads no lens data from a file: 0).
 */
#define _GNU_SOURCE
#include "tools.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define PROPID_RAW_BURST_MODE_INFO 0x00020C40U
#define PROPID_VPP_RGB_DATA        0x000F0740U

/* DPPMWare.cs, batch progress events: saving into one file, and saving separately */
#define EV_BATCH_TASK_PROGRESS  0x20
#define EV_BATCH_TASK_COMPLETED 0x21

#define IMG_BGR8 13 /* DPPMWare.DppTargetImageType */

typedef struct {
    uint32_t frame_count, start_index, end_index, current_index;
} burst_info;

/* the image objects (images.c), streams (streams.c), properties (core.c) */
dpp_err DppMWCreateImage(uint32_t type, void *stream, dpp_size size, uint32_t bytes_per_line, void **out);
dpp_err DppMWCreateMemoryStream(uint32_t size, void **out);
dpp_err DppMWSeek(void *stream, int32_t offset, uint32_t origin);
dpp_err DppMWGetPropertySizeWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                   uint32_t *out_type, int32_t *out_size);
dpp_err DppMWGetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param, int32_t size,
                                   void *out);

typedef struct {
    dpp_obj base;
    dpp_thumbnail *thumbnail; /* the list of the image it was made for, retained */
    uint64_t id;
    wchar16 *src;       /* the image's file */
    wchar16 **saved;    /* the files it saved */
    size_t nsaved;
    int saving;
} tool_process;

static void tool_destroy(dpp_obj *o)
{
    tool_process *p = (tool_process *)o;
    dpp_edit_forget(o);
    for (size_t i = 0; i < p->nsaved; i++)
        free(p->saved[i]);
    free(p->saved);
    free(p->src);
    dpp_release(&p->thumbnail->base);
}

/* a recipe property not set on the process is not there; the others are what the image answers */
static dpp_err tool_get_prop(dpp_obj *o, uint64_t id, uint32_t prop, int32_t param, dpp_buf *out)
{
    tool_process *p = (tool_process *)o;
    uint32_t type;
    int32_t size;
    if (id != 0 || dpp_is_recipe_prop(prop))
        return DPP_ERR_PROPERTIES_UNAVAILABLE;
    dpp_err err = DppMWGetPropertySizeWithID(p->thumbnail, p->id, prop, param, &type, &size);
    if (err != DPP_ERR_OK)
        return err;
    uint8_t *data = malloc(size > 0 ? (size_t)size : 1);
    err = DppMWGetPropertyDataWithID(p->thumbnail, p->id, prop, param, size, data);
    if (err == DPP_ERR_OK)
        dpp_buf_put(out, data, (size_t)size);
    free(data);
    return err;
}

static void tool_prop_set(dpp_obj *o, uint64_t id, uint32_t prop, const void *old, uint32_t old_size)
{
    dpp_edit_prop_set(o, id, prop, old, old_size);
}

static const dpp_kind kind_rbm = {"RAW burst mode tool process", tool_destroy, NULL, NULL,
                                  tool_get_prop, tool_prop_set};
static const dpp_kind kind_focus_stacking = {"focus stacking tool process", tool_destroy, NULL, NULL,
                                             tool_get_prop, tool_prop_set};

int dpp_tool_process_source(dpp_obj *o, dpp_obj **thumb, uint64_t *id)
{
    if (o->kind != &kind_rbm && o->kind != &kind_focus_stacking)
        return 0;
    *thumb = &((tool_process *)o)->thumbnail->base;
    *id = ((tool_process *)o)->id;
    return 1;
}

static dpp_err create_tool(const dpp_kind *kind, void *process, uint64_t id, dpp_event_handler handler,
                           void *context, dpp_progress_cb progress, void *progress_context, void **out)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    dpp_image *image = id ? dpp_thumbnail_image(t, id)
                          : t->focus < t->count ? &t->images[t->focus] : NULL;
    if (!image) {
        dpp_unlock();
        return DPP_ERR_INVALID_THUMBNAILID;
    }
    tool_process *p = dpp_new(kind, sizeof *p);
    dpp_retain(&t->base);
    p->thumbnail = t;
    p->id = image->id;
    p->src = u16dup(image->path);
    p->base.handler = handler;
    p->base.handler_context = context;
    p->base.progress = progress;
    p->base.progress_context = progress_context;
    p->base.generation = 1;
    dpp_edit_copy(&p->base, &t->base, image->id);
    dpp_unlock();
    *out = p;
    return DPP_ERR_OK;
}

/* a blank image of the size asked for (the size of the rectangle shown, or the full view) */
static dpp_err process_image(void *handle, const dpp_kind *kind, dpp_size size, dpp_rect rect, void **out)
{
    void *stream;
    if (!dpp_get(handle, kind))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    dpp_size image = {rect.width > 0 ? rect.width : size.width, rect.height > 0 ? rect.height : size.height};
    if (image.width <= 0 || image.height <= 0)
        return DPP_ERR_INVALID_PARAMETER;
    uint32_t line = ((uint32_t)image.width * 3 + 3) / 4 * 4;
    dpp_err err = DppMWCreateMemoryStream(line * (uint32_t)image.height, &stream);
    if (err != DPP_ERR_OK)
        return err;
    uint8_t *row = calloc(line, 1);
    for (int32_t y = 0; y < image.height && err == DPP_ERR_OK; y++)
        err = dpp_stream_write(stream, row, line);
    free(row);
    if (err == DPP_ERR_OK)
        err = DppMWSeek(stream, 0, 1);
    if (err == DPP_ERR_OK)
        err = DppMWCreateImage(IMG_BGR8, stream, image, line, out);
    dpp_release(dpp_get(stream, NULL));
    return err;
}

/* ---------------------------------------------------------------- RAW burst mode tool */

EXPORT dpp_err DppMWCreateRBMToolProcess(void *process, uint64_t id, dpp_event_handler handler,
                                         void *context, void **out)
{
    return create_tool(&kind_rbm, process, id, handler, context, NULL, NULL, out);
}

EXPORT dpp_err DppMWProcessRBMToolImage(void *handle, uint32_t ratio, dpp_size size, dpp_rect rect,
                                        uint32_t action, int32_t param, void *task_context,
                                        void *snapshot, void **out)
{
    (void)ratio, (void)action, (void)param, (void)task_context, (void)snapshot;
    return process_image(handle, &kind_rbm, size, rect, out);
}

typedef struct {
    wchar16 *dst;           /* the file to save into; NULL: one file per frame */
    uint32_t first, count;  /* the frames */
    uint32_t done;
    wchar16 *last;          /* the file saved last */
} save_job;

/* <folder>/<name>_<frame><ext> beside the source */
static wchar16 *frame_path(const wchar16 *src, uint32_t frame)
{
    char *p = u16_to_utf8(src);
    char *slash = strrchr(p, '/');
    char *dot = strrchr(p, '.');
    const char *ext = dot && (!slash || dot > slash) ? dot : "";
    size_t stem = ext[0] ? (size_t)(dot - p) : strlen(p);
    char *out = malloc(stem + strlen(ext) + 16);
    snprintf(out, stem + strlen(ext) + 16, "%.*s_%u%s", (int)stem, p, frame, ext);
    wchar16 *w = u16_from_utf8(out);
    free(out);
    free(p);
    return w;
}

static dpp_err copy_file(const wchar16 *src, const wchar16 *dst)
{
    char *s = u16_to_utf8(src), *d = u16_to_utf8(dst);
    FILE *in = fopen(s, "rb"), *out = NULL;
    dpp_err err = DPP_ERR_OK;
    if (!in)
        err = DPP_ERR_FILE_NOT_FOUND;
    else if (!(out = fopen(d, "wb")))
        err = DPP_ERR_FILE_OPEN_ERROR;
    else {
        char buf[8192];
        size_t n;
        while ((n = fread(buf, 1, sizeof buf, in)) > 0)
            if (fwrite(buf, 1, n, out) != n)
                err = DPP_ERR_FILE_WRITE_ERROR;
    }
    if (out && fclose(out) != 0)
        err = DPP_ERR_FILE_WRITE_ERROR;
    if (in)
        fclose(in);
    free(s);
    free(d);
    return err;
}

static void save_end(tool_process *p, save_job *job, dpp_err err)
{
    uint32_t event = job->dst ? EV_BATCH_COMPLETED : EV_BATCH_TASK_COMPLETED;
    uint32_t percent = job->count ? job->done * 100 / job->count : 100;
    dpp_post_progress(&p->base, event, p->src, job->last, err, job->done, job->count, percent);
    dpp_lock();
    p->saving = 0;
    dpp_unlock();
    free(job->dst);
    free(job->last);
    free(job);
}

/* one frame a step, on the process's own thread; the progress of a step is reported before the
 * next step runs, so a cancel it asks for stops the save there */
static void save_step(dpp_obj *o, void *arg)
{
    tool_process *p = (tool_process *)o;
    save_job *job = arg;
    if (o->cancel) {
        save_end(p, job, DPP_ERR_OPERATION_CANCELLED);
        return;
    }
    if (job->done == job->count) {
        save_end(p, job, DPP_ERR_OK);
        return;
    }
    dpp_err err = DPP_ERR_OK;
    wchar16 *dst = job->dst ? u16dup(job->dst) : frame_path(p->src, job->first + job->done);
    /* one file holds every frame: it is written with the last one */
    if (!job->dst || job->done + 1 == job->count) {
        err = copy_file(p->src, dst);
        if (err == DPP_ERR_OK) {
            dpp_lock();
            p->saved = realloc(p->saved, (p->nsaved + 1) * sizeof *p->saved);
            p->saved[p->nsaved++] = u16dup(dst);
            dpp_unlock();
        }
    }
    free(job->last);
    job->last = dst;
    if (err != DPP_ERR_OK) {
        save_end(p, job, err);
        return;
    }
    job->done++;
    dpp_post_progress(o, job->dst ? EV_BATCH_PROGRESS : EV_BATCH_TASK_PROGRESS, p->src, dst, DPP_ERR_OK,
                      job->done, job->count, job->done * 100 / job->count);
    dpp_post_call(o, save_step, job);
}

static dpp_err save(void *handle, dpp_progress_cb progress, void *context, const wchar16 *dst)
{
    tool_process *p = (tool_process *)dpp_get(handle, &kind_rbm);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    if (p->saving) {
        dpp_unlock();
        return DPP_ERR_INVALID_SEQUENCE;
    }
    save_job *job = calloc(1, sizeof *job);
    dpp_prop *prop = dpp_prop_find(&p->base, 0, PROPID_RAW_BURST_MODE_INFO);
    burst_info info = {0};
    if (prop && prop->size >= sizeof info)
        memcpy(&info, prop->data, sizeof info);
    if (prop && info.end_index >= info.start_index) {
        job->first = info.start_index;
        job->count = info.end_index - info.start_index + 1;
    } else {
        job->first = info.current_index;
        job->count = 1;
    }
    job->dst = dst ? u16dup(dst) : NULL;
    p->saving = 1;
    p->base.cancel = 0;
    p->base.progress = progress;
    p->base.progress_context = context;
    dpp_unlock();
    dpp_post_call(&p->base, save_step, job);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWSaveAsRBMFile(void *handle, dpp_progress_cb progress, void *context, const wchar16 *dst)
{
    if (!dst)
        return DPP_ERR_INVALID_POINTER;
    return save(handle, progress, context, dst);
}

EXPORT dpp_err DppMWSaveSeparatelyAsRBMFile(void *handle, dpp_progress_cb progress, void *context)
{
    return save(handle, progress, context, NULL);
}

EXPORT dpp_err DppMWCreateRBMToolResultScript(void *handle, void **out)
{
    tool_process *p = (tool_process *)dpp_get(handle, &kind_rbm);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_script *s = dpp_script_new("rbm tool result", out);
    dpp_obj *recipe = dpp_recipe_of(p, 0);
    dpp_lock();
    for (size_t i = 0; i < (p->nsaved ? p->nsaved : 1); i++)
        dpp_script_add(s, p->src, p->nsaved ? p->saved[i] : NULL, 0, recipe);
    dpp_unlock();
    if (recipe)
        dpp_release(recipe);
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- focus stacking */

EXPORT dpp_err DppMWCreateFocusStackingToolProcess(void *process, uint64_t id, dpp_event_handler handler,
                                                   void *context, dpp_progress_cb progress,
                                                   void *progress_context, void **out)
{
    return create_tool(&kind_focus_stacking, process, id, handler, context, progress, progress_context, out);
}

EXPORT dpp_err DppMWProcessFocusStackingToolImage(void *handle, uint32_t ratio, dpp_size size, dpp_rect rect,
                                                  uint32_t action, uint32_t param, void *task_context,
                                                  void *snapshot, void **out)
{
    (void)ratio, (void)action, (void)param, (void)task_context, (void)snapshot;
    return process_image(handle, &kind_focus_stacking, size, rect, out);
}

/* the type of an image of a thumbnail process; 0 with *found 0 when it lists no such ID */
static uint32_t type_of(dpp_thumbnail *t, uint64_t id, int *found)
{
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    uint32_t type = image ? image->type : 0;
    dpp_unlock();
    *found = image != NULL;
    return type;
}

EXPORT dpp_err DppMWCanFocusStacking(void *process, uint64_t base, uint64_t target)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    int found_base, found_target;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    uint32_t base_type = type_of(t, base, &found_base), target_type = type_of(t, target, &found_target);
    if (!found_base || !found_target)
        return DPP_ERR_INVALID_THUMBNAILID;
    return dpp_type_is_still(base_type) && dpp_type_is_still(target_type) ? DPP_ERR_OK
                                                                           : DPP_ERR_NOT_SUPPORTED;
}

/* picks the still images of those given, in their order; fewer than two can't be stacked */
EXPORT dpp_err DppMWGetFocusStakingParam(void *process, void *in_ids, void *out_ids, int32_t *complex,
                                         int32_t *bokeh, int32_t *smooth, int32_t *auto_bright)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_array *in = dpp_array_get(in_ids, &dpp_kind_number64_array);
    dpp_array *out = dpp_array_get(out_ids, &dpp_kind_number64_array);
    if (!t || !in || !out)
        return DPP_ERR_INVALID_HANDLE;
    if (!complex || !bokeh || !smooth || !auto_bright)
        return DPP_ERR_INVALID_POINTER;
    *complex = *bokeh = *smooth = *auto_bright = 0;
    uint64_t *picked = malloc((in->count + 1) * sizeof *picked);
    size_t n = 0;
    for (size_t i = 0; i < in->count; i++) {
        uint64_t id = *(uint64_t *)dpp_array_item(in, i);
        int found;
        if (dpp_type_is_still(type_of(t, id, &found)) && found)
            picked[n++] = id;
    }
    if (n >= 2)
        for (size_t i = 0; i < n; i++)
            dpp_array_add(out, &picked[i]);
    free(picked);
    return n >= 2 ? DPP_ERR_OK : DPP_ERR_NOT_SUPPORTED;
}

/* whether the folder holds a file of the image's name, and of its size */
EXPORT dpp_err DppMWGetFocusStackingMaterialInfo(void *process, uint64_t id, const wchar16 *folder,
                                                 int32_t *same_name, int32_t *same_size)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    struct stat image_st, folder_st, material_st;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!folder || !same_name || !same_size)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(t, id);
    char *path = image ? u16_to_utf8(image->path) : NULL;
    dpp_unlock();
    if (!path)
        return DPP_ERR_INVALID_THUMBNAILID;
    char *dir = u16_to_utf8(folder);
    dpp_err err = DPP_ERR_OK;
    if (stat(dir, &folder_st) != 0 || !S_ISDIR(folder_st.st_mode)) {
        err = DPP_ERR_DIR_NOT_FOUND;
    } else {
        const char *name = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
        size_t len = strlen(dir) + strlen(name) + 2;
        char *material = malloc(len);
        snprintf(material, len, "%s/%s", dir, name);
        *same_name = dpp_file_exists(material);
        *same_size = *same_name && stat(path, &image_st) == 0 && stat(material, &material_st) == 0 &&
                     image_st.st_size == material_st.st_size;
        free(material);
    }
    free(dir);
    free(path);
    return err;
}

/* ---------------------------------------------------------------- extension DL tool, lens data */

/* the file's type; DPP_ERR_FILE_NOT_FOUND when there is no such file */
static dpp_err file_type(const wchar16 *file, uint32_t *type)
{
    if (!file)
        return DPP_ERR_INVALID_POINTER;
    char *p = u16_to_utf8(file);
    dpp_err err = dpp_file_exists(p) ? DPP_ERR_OK : DPP_ERR_FILE_NOT_FOUND;
    *type = dpp_file_type(p);
    free(p);
    return err;
}

static dpp_err can_dl(const wchar16 *file, int32_t *out)
{
    uint32_t type;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = 0;
    dpp_err err = file_type(file, &type);
    if (err == DPP_ERR_OK)
        *out = dpp_type_is_raw(type);
    return err;
}

EXPORT dpp_err DppMWCanDLProcess(const wchar16 *file, int32_t *out)
{
    return can_dl(file, out);
}

EXPORT dpp_err DppMWCanDLResize(const wchar16 *file, int32_t *out)
{
    return can_dl(file, out);
}

typedef struct {
    int32_t can_dl_process, support_nlo, support_dlo, has_dlo_lens_data;
    uint32_t lens_download_id;
} dl_support_info;

EXPORT dpp_err DppMWGetDLSupportInfo(const wchar16 *file, dl_support_info *out)
{
    int32_t can;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    memset(out, 0, sizeof *out);
    dpp_err err = can_dl(file, &can);
    if (err == DPP_ERR_OK)
        out->can_dl_process = out->support_nlo = out->support_dlo = can;
    return err;
}

EXPORT dpp_err DppMWCanDLResizeForImageServer(void *process, uint64_t id, int32_t *out)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    int found;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = dpp_type_is_raw(type_of(t, id, &found));
    return found ? DPP_ERR_OK : DPP_ERR_INVALID_THUMBNAILID;
}

EXPORT dpp_err DppMWGetLensDownloadID(const wchar16 *file, uint32_t *out)
{
    uint32_t type;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = 0;
    return file_type(file, &type);
}

/* ---------------------------------------------------------------- RAW movie frames */

/* the frame parameters made and not yet released: process, ID and the caller's parameter block */
typedef struct movie_param {
    void *process;
    uint64_t id;
    void *params;
    struct movie_param *next;
} movie_param;

static movie_param *g_movie_params;

static dpp_err raw_movie_image(void *process, uint64_t id)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    int found;
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    uint32_t type = type_of(t, id, &found);
    if (!found)
        return DPP_ERR_INVALID_THUMBNAILID;
    return dpp_type_is_raw_movie(type) ? DPP_ERR_OK : DPP_ERR_NOT_SUPPORTED;
}

EXPORT dpp_err DppMWCreateRawMovieParam(void *process, uint64_t id, void *meta, void *params,
                                        uint32_t wparam, int32_t lparam)
{
    (void)meta, (void)wparam, (void)lparam;
    dpp_err err = raw_movie_image(process, id);
    if (err != DPP_ERR_OK)
        return err;
    if (!params)
        return DPP_ERR_INVALID_POINTER;
    movie_param *m = calloc(1, sizeof *m);
    m->process = process;
    m->id = id;
    m->params = params;
    dpp_lock();
    m->next = g_movie_params;
    g_movie_params = m;
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWReleaseRawMovieParam(void *process, uint64_t id, void *meta, void *params,
                                         uint32_t wparam, int32_t lparam)
{
    (void)meta, (void)wparam, (void)lparam;
    dpp_err err = raw_movie_image(process, id);
    if (err != DPP_ERR_OK)
        return err;
    err = DPP_ERR_INVALID_SEQUENCE;
    dpp_lock();
    for (movie_param **m = &g_movie_params; *m; m = &(*m)->next) {
        if ((*m)->process == process && (*m)->id == id && (*m)->params == params) {
            movie_param *dead = *m;
            *m = dead->next;
            free(dead);
            err = DPP_ERR_OK;
            break;
        }
    }
    dpp_unlock();
    return err;
}

/* the frame's RGB data: kept on the image as PropID_VPP_RGBData (the pointer handed in) */
EXPORT dpp_err DppMWSetVppRgbData(void *process, uint64_t id, void *rgb)
{
    dpp_err err = raw_movie_image(process, id);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    dpp_prop_put(&dpp_thumbnail_get(process)->base, id, PROPID_VPP_RGB_DATA, &rgb, sizeof rgb);
    dpp_unlock();
    return DPP_ERR_OK;
}
