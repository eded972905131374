/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): develop processes, each for one
 * image file given by its path, and the fitting of an image into a view. A develop process keeps
 * what is set on it and hands it back; its thumbnail shows the whole image, of the file's pixel
 * size; the images it makes are blank images of the size asked for. It develops and decodes
 * nothing.
 */
#include "dppmw.h"

#include <stdlib.h>

typedef struct {
    dpp_obj base;
    wchar16 *path;
} develop_process;

static void develop_destroy(dpp_obj *o)
{
    free(((develop_process *)o)->path);
}

/* PropID_ThumbnailDisplayArea: the whole image */
static dpp_err develop_get_prop(dpp_obj *o, uint64_t id, uint32_t prop, int32_t param, dpp_buf *out)
{
    (void)id;
    (void)param;
    if (prop != 0x00030150U)
        return DPP_ERR_PROPERTIES_UNAVAILABLE;
    char *path = u16_to_utf8(((develop_process *)o)->path);
    dpp_size size = dpp_file_image_size(path);
    dpp_rect whole = {0, 0, size.width, size.height};
    free(path);
    dpp_buf_put(out, &whole, sizeof whole);
    return DPP_ERR_OK;
}

static const dpp_kind kind_develop = {"develop process", develop_destroy, NULL, NULL, develop_get_prop};

/* the callback and its context are kept; a develop process of this stand-in reports no progress */
EXPORT dpp_err DppMWCreateDevelopProcess(const wchar16 *path, dpp_progress_cb callback, void *context,
                                         void **out)
{
    if (!path || !out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    char *p = u16_to_utf8(path);
    int exists = dpp_file_exists(p);
    uint32_t type = dpp_file_type(p);
    free(p);
    if (!exists)
        return DPP_ERR_FILE_NOT_FOUND;
    if (!type)
        return DPP_ERR_FILE_FORMAT_UNRECOGNIZED;
    develop_process *d = dpp_new(&kind_develop, sizeof *d);
    d->path = u16dup(path);
    d->base.progress = callback;
    d->base.progress_context = context;
    *out = d;
    return DPP_ERR_OK;
}

/* DPPMWare.DppImageSource: FullView, Thumbnail, Preview, DCFThumbnail; the image is blank */
EXPORT dpp_err DppMWProcessImage(void *handle, uint32_t source, dpp_rect src, dpp_size size, void **out)
{
    (void)src;
    if (!dpp_get(handle, &kind_develop))
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (source > 3 || size.width <= 0 || size.height <= 0)
        return DPP_ERR_INVALID_PARAMETER;
    *out = dpp_image_object_new((uint32_t)size.width, (uint32_t)size.height);
    return DPP_ERR_OK;
}

/* The largest rectangle of the image's proportions that fits in the view, centred in it, and the
 * scale from the image to that rectangle. */
EXPORT dpp_err DppMWCalculateImageFitRect(dpp_size view, dpp_size image, dpp_rect *out, double *out_ratio)
{
    if (!out || !out_ratio)
        return DPP_ERR_INVALID_POINTER;
    if (view.width <= 0 || view.height <= 0 || image.width <= 0 || image.height <= 0)
        return DPP_ERR_INVALID_PARAMETER;
    double sx = (double)view.width / image.width, sy = (double)view.height / image.height;
    double scale = sx < sy ? sx : sy;
    out->width = (int32_t)(image.width * scale + 0.5);
    out->height = (int32_t)(image.height * scale + 0.5);
    if (out->width > view.width)
        out->width = view.width;
    if (out->height > view.height)
        out->height = view.height;
    out->x = (view.width - out->width) / 2;
    out->y = (view.height - out->height) / 2;
    *out_ratio = scale;
    return DPP_ERR_OK;
}
