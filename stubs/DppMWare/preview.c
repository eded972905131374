/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): preview processes. A preview
 * shows one image of a thumbnail process: it answers that image's properties, hands its edits on
 * to it (a preview copy keeps a recipe of its own), reports setup and image-ready events through
 * the handler it was handed, and develops every request into a blank image of the size asked
 * for. The crop and rotate and the copy stamp calls keep and return the rectangles and points
 * they are given, but for a ratio adjustment, which fits the rectangle to the ratio; a committed
 * copy stamp is kept on the image, as one step. It develops, paints, colour-manages and measures
 * nothing: its images stay blank. An image's full view is the pixel size of its file, and its
 * crop area, while none is set, the whole image.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>

typedef struct {
    dpp_point at;
    dpp_size size;
} rect;

typedef struct {
    int32_t x, y;
    uint32_t radius;
} circle;

typedef struct {
    double x, y;
} fpoint;

typedef struct {
    uint32_t width, height, components, depth;
} image_info;

/* the image objects (images.c) */
dpp_err DppMWCreateImage(uint32_t type, void *stream, dpp_size size, uint32_t bytes_per_line, void **out);
dpp_err DppMWGetImageInfo(void *image, image_info *out);
dpp_err DppMWWriteImageToStream(void *image, uint32_t type, uint32_t bytes_per_line, void *stream);
dpp_err DppMWCreateMemoryStream(uint32_t size, void **out);
dpp_err DppMWSeek(void *stream, int32_t offset, uint32_t origin);
/* recipe.c */
dpp_err DppMWSetRecipeWithIDEx(void *handle, uint64_t id, int32_t param, void *recipe);

#define IMG_BGR8  13 /* DPPMWare.DppTargetImageType */
#define IMG_BGR16 11

/* DPPMWare.cs property IDs */
#define PROP_FULLVIEW_SIZE    0x00030002U
#define PROP_IMAGE_CROP_AREA  0x00030100U
#define PROP_IS_IMAGE_CROPPED 0x000F0101U
#define PROP_COPY_STAMP_DATA  0x00020800U
#define PROP_DUST_DELETE_DATA 0x00020801U

/* the part-adjustment groups of an image: the slots of DPPMWare.DppPartAdjustmentDataInfo */
#define LAYERS 6

enum { STAMP, STAMP_LINE, DUST_DARK, DUST_LIGHT }; /* the dust ones: DUST_DARK + DppDustReductionType */

typedef struct {
    uint32_t kind;
    dpp_point src, dst;
} stamp;

typedef struct preview {
    dpp_obj base;
    void *thumb;          /* the thumbnail process, retained */
    uint64_t id;
    int own;              /* a copy: keeps its own recipe (property data under ID 0) */
    uint32_t type, cache, layer;
    dpp_size view;           /* CropRotateNotifyImageViewSize */
    uint32_t pen, radius, feather;
    stamp *stamps;        /* copy stamps and dust reductions; those before pos are applied */
    size_t count, cap, pos;
    struct preview *next;
} preview;

static preview *g_previews;

/* ---------------------------------------------------------------- the kind */

static void preview_destroy(dpp_obj *o)
{
    preview *p = (preview *)o;
    dpp_lock();
    for (preview **q = &g_previews; *q; q = &(*q)->next) {
        if (*q == p) {
            *q = p->next;
            break;
        }
    }
    dpp_unlock();
    dpp_edit_forget(o);
    dpp_obj *t = dpp_get(p->thumb, NULL);
    if (t)
        dpp_release(t);
    free(p->stamps);
}

/* a property of the image the preview shows, as its thumbnail process answers it */
static dpp_err image_prop(preview *p, uint32_t prop, int32_t param, dpp_buf *out)
{
    uint32_t type;
    int32_t size;
    dpp_err err = DppMWGetPropertySizeWithID(p->thumb, p->id, prop, param, &type, &size);
    if (err != DPP_ERR_OK)
        return err;
    uint8_t *data = malloc(size > 0 ? (size_t)size : 1);
    err = DppMWGetPropertyDataWithID(p->thumb, p->id, prop, param, size, data);
    if (err == DPP_ERR_OK)
        dpp_buf_put(out, data, (size_t)size);
    free(data);
    return err;
}

/* the full view of the image and its crop area (the preview copy's own); 1 when a crop area is
 * set, otherwise the crop area is the whole image */
static int crop_area(preview *p, rect *out, dpp_size *full)
{
    dpp_obj *o = &p->base;
    uint64_t id = 0;
    *full = (dpp_size){0, 0};
    DppMWGetPropertyDataWithID(p->thumb, p->id, PROP_FULLVIEW_SIZE, 0, sizeof *full, full);
    *out = (rect){{0, 0}, *full};
    dpp_lock();
    dpp_preview_target(&p->base, &o, &id);
    dpp_prop *set = dpp_prop_find(o, id, PROP_IMAGE_CROP_AREA);
    if (set && set->size >= sizeof *out)
        memcpy(out, set->data, sizeof *out);
    dpp_unlock();
    return set != NULL;
}

/* what is not set on the preview is the image's; a copy without a crop area of its own shows the
 * whole image */
static dpp_err preview_get_prop(dpp_obj *o, uint64_t id, uint32_t prop, int32_t param, dpp_buf *out)
{
    preview *p = (preview *)o;
    rect crop;
    dpp_size full;
    (void)id;
    if (!(p->own && dpp_is_recipe_prop(prop))) {
        dpp_err err = image_prop(p, prop, param, out);
        if (err != DPP_ERR_PROPERTIES_UNAVAILABLE)
            return err;
    }
    if (prop != PROP_IS_IMAGE_CROPPED && prop != PROP_IMAGE_CROP_AREA)
        return DPP_ERR_PROPERTIES_UNAVAILABLE;
    int32_t cropped = crop_area(p, &crop, &full);
    if (prop == PROP_IS_IMAGE_CROPPED)
        dpp_buf_put(out, &cropped, sizeof cropped);
    else
        dpp_buf_put(out, &crop, sizeof crop);
    return DPP_ERR_OK;
}

/* a copy's edits are its own; the others' go to the image they show */
static void preview_prop_set(dpp_obj *o, uint64_t id, uint32_t prop, const void *old, uint32_t old_size)
{
    preview *p = (preview *)o;
    if (p->own) {
        dpp_edit_prop_set(o, id, prop, old, old_size);
        return;
    }
    dpp_prop *value = dpp_prop_find(o, id, prop);
    if (value) {
        DppMWSetPropertyDataWithID(p->thumb, p->id, prop, 0, (int32_t)value->size, value->data);
        dpp_prop_remove_id(o, id);
    }
}

const dpp_kind dpp_kind_preview = {"preview process", preview_destroy, NULL, NULL, preview_get_prop,
                                   preview_prop_set};

static preview *get_preview(const void *handle)
{
    return (preview *)dpp_get(handle, &dpp_kind_preview);
}

int dpp_preview_target(dpp_obj *o, dpp_obj **target, uint64_t *id)
{
    if (!o || o->kind != &dpp_kind_preview)
        return 0;
    preview *p = (preview *)o;
    *target = p->own ? o : dpp_get(p->thumb, NULL);
    *id = p->own ? 0 : p->id;
    return 1;
}

/* the previews of the image hear that its properties, and so its image, changed */
void dpp_preview_prop_changed(dpp_obj *thumb, uint64_t id)
{
    dpp_lock();
    for (preview *p = g_previews; p; p = p->next) {
        if (!p->own && p->thumb == (void *)thumb && p->id == id) {
            dpp_post_event(&p->base, EV_PROP_CHANGED, NULL, NULL, id, 0, NULL);
            dpp_post_event(&p->base, EV_IMAGE_CHANGED, NULL, NULL, id, 0, NULL);
        }
    }
    dpp_unlock();
}

static preview *new_preview(void *thumb, uint64_t id, dpp_event_handler handler, void *context)
{
    preview *p = dpp_new(&dpp_kind_preview, sizeof *p);
    dpp_retain(dpp_get(thumb, NULL));
    p->thumb = thumb;
    p->id = id;
    p->base.handler = handler;
    p->base.handler_context = context;
    p->base.generation = 1;
    dpp_lock();
    p->next = g_previews;
    g_previews = p;
    dpp_unlock();
    return p;
}

/* ---------------------------------------------------------------- images */

/* a blank image of the size asked for */
static dpp_err blank_image(int32_t width, int32_t height, void **out)
{
    void *stream;
    *out = NULL;
    if (width <= 0 || height <= 0)
        return DPP_ERR_INVALID_PARAMETER;
    uint32_t line = ((uint32_t)width * 3 + 3) / 4 * 4;
    dpp_err err = DppMWCreateMemoryStream(line * (uint32_t)height, &stream);
    if (err != DPP_ERR_OK)
        return err;
    uint8_t *row = calloc(line, 1);
    for (int32_t y = 0; y < height && err == DPP_ERR_OK; y++)
        err = dpp_stream_write(stream, row, line);
    free(row);
    if (err == DPP_ERR_OK)
        err = DppMWSeek(stream, 0, 1);
    if (err == DPP_ERR_OK)
        err = DppMWCreateImage(IMG_BGR8, stream, (dpp_size){width, height}, line, out);
    dpp_release(dpp_get(stream, NULL));
    return err;
}

/* the image develops at once; a request that hands a task context is reported ready through
 * the handler too, with that context (the scroll strips and the stamp views hand none) */
static dpp_err develop(preview *p, dpp_size size, void *task_context, void *snapshot, void **out)
{
    dpp_obj *snap = snapshot ? dpp_get(snapshot, NULL) : NULL;
    if (snapshot && !snap)
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = blank_image(size.width, size.height, out);
    if (err != DPP_ERR_OK || !task_context)
        return err;
    dpp_retain(dpp_get(*out, NULL));
    if (snap)
        dpp_retain(snap);
    dpp_post_event(&p->base, EV_READY_IMAGE, *out, snap, p->id, 0, task_context);
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- preview processes */

EXPORT dpp_err DppMWCreatePreviewProcess(void *thumb, uint64_t id, dpp_event_handler handler,
                                         void *context, void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    dpp_err err = dpp_thumbnail_check(thumb, id);
    if (err != DPP_ERR_OK)
        return err;
    *out = new_preview(thumb, id, handler, context);
    return DPP_ERR_OK;
}

/* a copy of the same image, with the recipe it has now and the one it was opened with */
EXPORT dpp_err DppMWCopyPreviewProcess(void *parent, dpp_event_handler handler, void *context, void **out)
{
    preview *from = get_preview(parent);
    dpp_obj *image = NULL;
    uint64_t id = 0;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (!from)
        return DPP_ERR_INVALID_HANDLE;
    preview *p = new_preview(from->thumb, from->id, handler, context);
    p->own = 1;
    p->type = from->type;
    dpp_preview_target(&from->base, &image, &id);
    dpp_edit_copy(&p->base, image, id);
    *out = p;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWSetPreviewProcessType(void *handle, uint32_t type)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    p->type = type;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWEnablePreviewImageCache(void *handle, int32_t enable)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    p->cache = enable != 0;
    return DPP_ERR_OK;
}

/* the thumbnail process (retained for the caller) and the ID of the image */
EXPORT dpp_err DppMWPreviewProcessCopyThumbnailProcessInfo(void *handle, void **out_thumb, uint64_t *out_id)
{
    preview *p = get_preview(handle);
    dpp_obj *tool = p ? NULL : dpp_get(handle, NULL), *thumb = NULL;
    uint64_t id = 0;
    if (!p && !(tool && dpp_tool_process_source(tool, &thumb, &id)))
        return DPP_ERR_INVALID_HANDLE;
    if (!out_thumb || !out_id)
        return DPP_ERR_INVALID_POINTER;
    if (p) {
        thumb = dpp_get(p->thumb, NULL);
        id = p->id;
    }
    dpp_retain(thumb);
    *out_thumb = thumb;
    *out_id = id;
    return DPP_ERR_OK;
}

/* the image's properties are ready (param2: 1 when the image is not one the engine reads), then
 * the setup is complete */
EXPORT dpp_err DppMWRequestPreviewSetup(void *handle)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    dpp_image *image = dpp_thumbnail_image(dpp_thumbnail_get(p->thumb), p->id);
    uint64_t invalid = !image || image->type == 0;
    dpp_post_event(&p->base, EV_READY_PROPERTY, NULL, NULL, p->id, invalid, NULL);
    dpp_post_event(&p->base, EV_PREVIEW_SETUP, NULL, NULL, 0, 0, NULL);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWRequestAdditionalPreviewSetup(void *handle, uint32_t param)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    dpp_post_event(&p->base, EV_PREVIEW_SETUP, NULL, NULL, param, 0, NULL);
    return DPP_ERR_OK;
}

/* develops the view rectangle at its size */
EXPORT dpp_err DppMWProcessPreviewImageEx(void *handle, rect view, uint32_t action, int32_t param,
                                          void *task_context, void *snapshot, void **out)
{
    preview *p = get_preview(handle);
    (void)action;
    (void)param;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    return develop(p, view.size, task_context, snapshot, out);
}

/* develops the source rectangle at the destination size */
EXPORT dpp_err DppMWProcessPreviewImage(void *handle, rect view, rect src, dpp_size dst, uint32_t action,
                                        int32_t param, void *task_context, void *snapshot, void **out)
{
    preview *p = get_preview(handle);
    (void)view;
    (void)src;
    (void)action;
    (void)param;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    return develop(p, dst, task_context, snapshot, out);
}

/* DPPMWare.DppRGB of a point of the full view: the blank image is black everywhere */
EXPORT dpp_err DppMWGetFullviewRGB(void *handle, uint64_t id, dpp_point at, uint32_t *out)
{
    (void)id;
    (void)at;
    if (!get_preview(handle))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    out[0] = 8;
    out[1] = out[2] = out[3] = 0;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetPartAdjustmentGroupCount(void *handle, void **out)
{
    if (!get_preview(handle))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = (void *)(uintptr_t)LAYERS;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWSelectPartAdjustmentGroup(void *handle, uint32_t index)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (index >= LAYERS)
        return DPP_ERR_INVALID_INDEX;
    p->layer = index;
    return DPP_ERR_OK;
}

/* the part of an image in the rectangle, as a new image */
EXPORT dpp_err DppMWPartialImage(void *image, rect part, void **out)
{
    image_info info;
    void *stream;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    dpp_err err = DppMWGetImageInfo(image, &info);
    if (err != DPP_ERR_OK)
        return err;
    if (part.at.x < 0 || part.at.y < 0 || part.size.width <= 0 || part.size.height <= 0 ||
        (uint32_t)(part.at.x + part.size.width) > info.width ||
        (uint32_t)(part.at.y + part.size.height) > info.height)
        return DPP_ERR_INVALID_PARAMETER;
    uint32_t pixel = info.depth > 8 ? 6 : 3, line = info.width * pixel;
    err = DppMWCreateMemoryStream(line * info.height, &stream);
    if (err == DPP_ERR_OK)
        err = DppMWWriteImageToStream(image, pixel == 3 ? IMG_BGR8 : IMG_BGR16, line, stream);
    if (err == DPP_ERR_OK)
        err = DppMWSeek(stream, (int32_t)(part.at.y * line + part.at.x * pixel), 1);
    if (err == DPP_ERR_OK)
        err = DppMWCreateImage(pixel == 3 ? IMG_BGR8 : IMG_BGR16, stream, part.size, line, out);
    dpp_obj *s = dpp_get(stream, NULL);
    if (s)
        dpp_release(s);
    return err;
}

/* paints nothing: the warning colours are checked, the blank image is left as it is */
EXPORT dpp_err DppMWApplyWarningColorToImage(void *image, int32_t shadow, uint32_t shadow_bits,
                                             uint32_t shadow_threshold, const void *shadow_color,
                                             int32_t highlight, uint32_t highlight_bits,
                                             uint32_t highlight_threshold, const void *highlight_color)
{
    image_info info;
    (void)shadow_bits;
    (void)shadow_threshold;
    (void)highlight_bits;
    (void)highlight_threshold;
    dpp_err err = DppMWGetImageInfo(image, &info);
    if (err != DPP_ERR_OK)
        return err;
    if ((shadow && !shadow_color) || (highlight && !highlight_color))
        return DPP_ERR_INVALID_POINTER;
    return DPP_ERR_OK;
}

/* applies nothing: the image and the profile file are checked, the blank image is left as it is */
EXPORT dpp_err DppMWApplyMonitorProfile(void *image, uint32_t intent, const wchar16 *profile)
{
    image_info info;
    (void)intent;
    dpp_err err = DppMWGetImageInfo(image, &info);
    if (err != DPP_ERR_OK)
        return err;
    if (!profile)
        return DPP_ERR_INVALID_POINTER;
    char *path = u16_to_utf8(profile);
    int exists = dpp_file_exists(path);
    free(path);
    return exists ? DPP_ERR_OK : DPP_ERR_FILE_NOT_FOUND;
}

/* ---------------------------------------------------------------- crop and rotate */

EXPORT dpp_err DppMWCropRotateNotifyImageViewSize(void *handle, dpp_size view)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (view.width < 0 || view.height < 0)
        return DPP_ERR_INVALID_PARAMETER;
    p->view = view;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCropRotateProcessCropRotateImage(void *handle, double angle, void **out_image,
                                                     dpp_size *out_full, rect *out_valid, int32_t *out_user_crop)
{
    preview *p = get_preview(handle);
    (void)angle;
    if (!out_image || !out_full || !out_valid || !out_user_crop)
        return DPP_ERR_INVALID_POINTER;
    *out_image = NULL;
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = blank_image(p->view.width, p->view.height, out_image);
    if (err != DPP_ERR_OK)
        return err;
    *out_user_crop = crop_area(p, out_valid, out_full);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCropRotateGetCropRotateInfo(void *handle, dpp_size *out_full, rect *out_valid, int32_t *out_user_crop)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (!out_full || !out_valid || !out_user_crop)
        return DPP_ERR_INVALID_POINTER;
    *out_user_crop = crop_area(p, out_valid, out_full);
    return DPP_ERR_OK;
}

/* the image developed for the tool has the view's size */
EXPORT dpp_err DppMWCropRotateGetCropRotateInfoEx(void *handle, double angle, dpp_size *out_full,
                                                  dpp_size *out_image, rect *out_valid, int32_t *out_user_crop)
{
    preview *p = get_preview(handle);
    (void)angle;
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (!out_full || !out_image || !out_valid || !out_user_crop)
        return DPP_ERR_INVALID_POINTER;
    *out_user_crop = crop_area(p, out_valid, out_full);
    *out_image = p->view;
    return DPP_ERR_OK;
}

/* whether the point is on the image, which fills the view */
EXPORT dpp_err DppMWCropRotateCheckPosition(void *handle, dpp_point at, int32_t *out)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = at.x >= 0 && at.y >= 0 && at.x < p->view.width && at.y < p->view.height;
    return DPP_ERR_OK;
}

/* the adjustments keep the point, rectangle or mask they are given */
EXPORT dpp_err DppMWCropRotateAdjustPosition(void *handle, dpp_point fixed, dpp_point *io)
{
    (void)fixed;
    if (!get_preview(handle))
        return DPP_ERR_INVALID_HANDLE;
    return io ? DPP_ERR_OK : DPP_ERR_INVALID_POINTER;
}

EXPORT dpp_err DppMWCropRotateAdjustXY(void *handle, rect current, rect *io)
{
    (void)current;
    if (!get_preview(handle))
        return DPP_ERR_INVALID_HANDLE;
    return io ? DPP_ERR_OK : DPP_ERR_INVALID_POINTER;
}

EXPORT dpp_err DppMWCropRotateAdjustWH(void *handle, rect current, rect *io)
{
    (void)current;
    if (!get_preview(handle))
        return DPP_ERR_INVALID_HANDLE;
    return io ? DPP_ERR_OK : DPP_ERR_INVALID_POINTER;
}

EXPORT dpp_err DppMWCropRotateAdjustCircularMask(void *handle, circle current, circle *out)
{
    if (!get_preview(handle))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = current;
    return DPP_ERR_OK;
}

/* the largest rectangle of the ratio handed in (width x to height y) inside the one given, on
 * its centre; a free crop (ratio list 0) keeps it */
EXPORT dpp_err DppMWCropRotateAdjustRatio(void *handle, uint32_t ratio_list, fpoint ratio, rect *io)
{
    if (!get_preview(handle))
        return DPP_ERR_INVALID_HANDLE;
    if (!io)
        return DPP_ERR_INVALID_POINTER;
    if (ratio_list == 0 || ratio.x <= 0 || ratio.y <= 0)
        return DPP_ERR_OK;
    double width = io->size.width, height = io->size.height;
    if (width * ratio.y > height * ratio.x)
        width = height * ratio.x / ratio.y;
    else
        height = width * ratio.y / ratio.x;
    dpp_size fit = {(int32_t)(width + 0.5), (int32_t)(height + 0.5)};
    io->at.x += (io->size.width - fit.width) / 2;
    io->at.y += (io->size.height - fit.height) / 2;
    io->size = fit;
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- copy stamp */

EXPORT dpp_err DppMWSetCopyStampMaskEx(void *handle, uint32_t pen, uint32_t radius, uint32_t feather)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    p->pen = pen;
    p->radius = radius;
    p->feather = feather;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWSetCopyStampMask(void *handle, uint32_t pen, uint32_t radius)
{
    return DppMWSetCopyStampMaskEx(handle, pen, radius, 0);
}

/* the image of the stamp area: blank, of the destination size */
static dpp_err stamp_image(dpp_size dst, void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    return blank_image(dst.width, dst.height, out);
}

/* a new stamp drops the ones undone */
static dpp_err add_stamp(void *handle, uint32_t kind, dpp_point src, dpp_point dst, dpp_size size, void **out)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = stamp_image(size, out);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    if (p->pos == p->cap)
        p->stamps = realloc(p->stamps, (p->cap = p->cap ? p->cap * 2 : 16) * sizeof *p->stamps);
    p->stamps[p->pos++] = (stamp){kind, src, dst};
    p->count = p->pos;
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWApplyCopyStamp(void *handle, dpp_point src, dpp_point dst, rect area, dpp_size size, void **out)
{
    (void)area;
    return add_stamp(handle, STAMP, src, dst, size, out);
}

EXPORT dpp_err DppMWApplyLineCopyStamp(void *handle, dpp_point src, dpp_point dst, rect area, dpp_size size, void **out)
{
    (void)area;
    return add_stamp(handle, STAMP_LINE, src, dst, size, out);
}

EXPORT dpp_err DppMWApplyDustReduction(void *handle, uint32_t mode, dpp_point at, rect area, dpp_size size, void **out)
{
    (void)area;
    if (mode > 1)
        return DPP_ERR_INVALID_PARAMETER;
    return add_stamp(handle, DUST_DARK + mode, at, at, size, out);
}

/* moves the applied stamps: undo (-1), redo (+1), revert (back to none), apply all */
static dpp_err move_stamps(void *handle, int how, dpp_size size, void **out)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    int can = how < 0 ? p->pos > 0 : how == 1 ? p->pos < p->count : 1;
    dpp_unlock();
    if (!can)
        return DPP_ERR_INVALID_SEQUENCE;
    dpp_err err = stamp_image(size, out);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    if (how == -1)
        p->pos--;
    else if (how == 1)
        p->pos++;
    else if (how == 0)
        p->pos = p->count = 0;
    else
        p->pos = p->count;
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWUndoCopyStamp(void *handle, rect area, dpp_size size, void **out)
{
    (void)area;
    return move_stamps(handle, -1, size, out);
}

EXPORT dpp_err DppMWRedoCopyStamp(void *handle, rect area, dpp_size size, void **out)
{
    (void)area;
    return move_stamps(handle, 1, size, out);
}

EXPORT dpp_err DppMWRevertCopyStamp(void *handle, rect area, dpp_size size, void **out)
{
    (void)area;
    return move_stamps(handle, 0, size, out);
}

EXPORT dpp_err DppMWApplyAllCopyStamp(void *handle, rect area, dpp_size size, void **out)
{
    (void)area;
    return move_stamps(handle, 2, size, out);
}

/* C bool out-params: can apply dust delete data (the stand-in has none), revert, undo, redo,
 * apply all */
EXPORT dpp_err DppMWGetCopyStampCapability(void *handle, int32_t *ddd, int32_t *revert, int32_t *undo,
                                           int32_t *redo, int32_t *all)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    if (!ddd || !revert || !undo || !redo || !all)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    *ddd = 0;
    *revert = p->count > 0;
    *undo = p->pos > 0;
    *redo = *all = p->pos < p->count;
    dpp_unlock();
    return DPP_ERR_OK;
}

/* the applied stamps go to the image as one step: its copy stamp data (copy stamps and lines) and
 * dust delete data (dust reductions), each a count followed by the stamps */
EXPORT dpp_err DppMWCommitCopyStamp(void *handle)
{
    preview *p = get_preview(handle);
    if (!p)
        return DPP_ERR_INVALID_HANDLE;
    dpp_obj *recipe = dpp_new(&dpp_kind_recipe, sizeof(dpp_obj));
    dpp_lock();
    for (int dust = 0; dust < 2; dust++) {
        dpp_buf b = {0};
        uint32_t n = 0;
        for (size_t i = 0; i < p->pos; i++)
            n += (p->stamps[i].kind >= DUST_DARK) == dust;
        dpp_buf_u32(&b, n);
        for (size_t i = 0; i < p->pos; i++)
            if ((p->stamps[i].kind >= DUST_DARK) == dust)
                dpp_buf_put(&b, &p->stamps[i], sizeof p->stamps[i]);
        if (n)
            dpp_prop_put(recipe, 0, dust ? PROP_DUST_DELETE_DATA : PROP_COPY_STAMP_DATA, b.data,
                         (uint32_t)b.len);
        dpp_buf_free(&b);
    }
    p->pos = p->count = 0;
    dpp_unlock();
    dpp_err err = DppMWSetRecipeWithIDEx(handle, 0, 0, recipe);
    dpp_release(recipe);
    return err;
}
