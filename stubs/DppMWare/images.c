/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): engine images. An image has a
 * size and RGB samples: blank (all 0) when the engine would have made it (a thumbnail, a resized
 * or a developed image), or the samples it was handed when it is made from data. It converts
 * nothing but the order and width of the samples (RGB or BGR, 8 or 16 bits) on the way in and out.
 * Also the thumbnail images of a thumbnail process, reported through its handler.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>

/* DPPMWare.DppSize, passed by value */
/* DPPMWare.DppImageInfo */
typedef struct {
    uint32_t width, height, components, depth;
} image_info;

typedef struct {
    dpp_obj base;
    uint32_t width, height;
    uint32_t depth;      /* bits per sample of what it was made from: 8 or 16 */
    uint16_t *samples;   /* R, G, B per pixel, 16 bits each; NULL when blank */
} image_object;

static void image_destroy(dpp_obj *o)
{
    free(((image_object *)o)->samples);
}

const dpp_kind dpp_kind_image_object = {"image", image_destroy};

static image_object *get_image(const void *handle)
{
    return (image_object *)dpp_get(handle, &dpp_kind_image_object);
}

void *dpp_image_object_new(uint32_t width, uint32_t height)
{
    image_object *image = dpp_new(&dpp_kind_image_object, sizeof *image);
    image->width = width;
    image->height = height;
    image->depth = 8;
    return image;
}

/* DPPMWare.DppTargetImageType: the layouts this stand-in hands in and out */
enum { RGB8 = 9, RGB16 = 10, BGR16 = 11, BGR8 = 13 };

/* bytes per pixel of a layout, 0 when it is not one of them */
static uint32_t pixel_bytes(uint32_t type)
{
    switch (type) {
    case RGB8:
    case BGR8:
        return 3;
    case RGB16:
    case BGR16:
        return 6;
    default:
        return 0;
    }
}

static int is_bgr(uint32_t type)
{
    return type == BGR8 || type == BGR16;
}

/* the bytes per line the caller gives, or the packed width when it gives 0; 0 when too short */
static uint32_t line_bytes(uint32_t width, uint32_t type, uint32_t bytes_per_line)
{
    uint32_t packed = width * pixel_bytes(type);
    if (bytes_per_line == 0)
        return packed;
    return bytes_per_line < packed ? 0 : bytes_per_line;
}

EXPORT dpp_err DppMWCreateImage(uint32_t type, void *stream, dpp_size size, uint32_t bytes_per_line,
                                void **out)
{
    dpp_buf data = {0};
    uint32_t line;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (!pixel_bytes(type))
        return DPP_ERR_NOT_SUPPORTED;
    if (size.width <= 0 || size.height <= 0 ||
        !(line = line_bytes((uint32_t)size.width, type, bytes_per_line)))
        return DPP_ERR_INVALID_PARAMETER;
    dpp_err err = dpp_stream_read_all(stream, &data);
    if (err != DPP_ERR_OK)
        return err;
    size_t need = (size_t)line * (size_t)(size.height - 1) + (size_t)size.width * pixel_bytes(type);
    if (data.len < need) {
        dpp_buf_free(&data);
        return DPP_ERR_STREAM_END_OF_STREAM;
    }
    image_object *image = dpp_image_object_new((uint32_t)size.width, (uint32_t)size.height);
    image->depth = pixel_bytes(type) == 3 ? 8 : 16;
    image->samples = malloc((size_t)size.width * (size_t)size.height * 3 * sizeof(uint16_t));
    for (uint32_t y = 0; y < (uint32_t)size.height; y++) {
        const uint8_t *row = data.data + (size_t)y * line;
        for (uint32_t x = 0; x < (uint32_t)size.width; x++) {
            uint16_t *px = image->samples + ((size_t)y * (size_t)size.width + x) * 3;
            for (int c = 0; c < 3; c++) {
                int from = is_bgr(type) ? 2 - c : c;
                uint16_t v;
                if (image->depth == 8) {
                    v = (uint16_t)(row[x * 3 + (uint32_t)from] * 257);
                } else {
                    memcpy(&v, row + x * 6 + (uint32_t)from * 2, 2);
                }
                px[c] = v;
            }
        }
    }
    dpp_buf_free(&data);
    *out = image;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetImageInfo(void *handle, image_info *out)
{
    image_object *image = get_image(handle);
    if (!image)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    out->width = image->width;
    out->height = image->height;
    out->components = 3;
    out->depth = image->depth;
    return DPP_ERR_OK;
}

/* writes the rows of the image, each padded with zeros to bytes_per_line, at the stream's position */
EXPORT dpp_err DppMWWriteImageToStream(void *handle, uint32_t type, uint32_t bytes_per_line,
                                       void *stream)
{
    image_object *image = get_image(handle);
    uint32_t line;
    if (!image)
        return DPP_ERR_INVALID_HANDLE;
    if (!pixel_bytes(type))
        return DPP_ERR_NOT_SUPPORTED;
    if (!(line = line_bytes(image->width, type, bytes_per_line)))
        return DPP_ERR_INVALID_PARAMETER;
    uint8_t *row = malloc(line);
    dpp_err err = DPP_ERR_OK;
    for (uint32_t y = 0; y < image->height && err == DPP_ERR_OK; y++) {
        memset(row, 0, line);
        for (uint32_t x = 0; image->samples && x < image->width; x++) {
            const uint16_t *px = image->samples + ((size_t)y * image->width + x) * 3;
            for (int c = 0; c < 3; c++) {
                int to = is_bgr(type) ? 2 - c : c;
                if (pixel_bytes(type) == 3)
                    row[x * 3 + (uint32_t)to] = (uint8_t)(px[c] >> 8);
                else
                    memcpy(row + x * 6 + (uint32_t)to * 2, &px[c], 2);
            }
        }
        err = dpp_stream_write(stream, row, line);
    }
    free(row);
    return err;
}

/* a new blank image of the size asked for, with what was set on the image */
EXPORT dpp_err DppMWResizeImage(void *handle, dpp_size size, uint32_t method, void **out)
{
    image_object *image = get_image(handle);
    (void)method;
    if (!image)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    if (size.width <= 0 || size.height <= 0)
        return DPP_ERR_INVALID_PARAMETER;
    image_object *resized = dpp_image_object_new((uint32_t)size.width, (uint32_t)size.height);
    resized->depth = image->depth;
    dpp_lock();
    dpp_props_copy(&resized->base, 0, &image->base, 0);
    dpp_unlock();
    *out = resized;
    return DPP_ERR_OK;
}

#define PROP_HDR_PROCESS_MODE 0x00010250U /* PropID_HDRProcessMode */

/* DppHDRProcessMode: SDR, HDR, HDRtoSDR; the image takes the mode, its samples stay as they are */
EXPORT dpp_err DppMWConvertImageHDRProcessMode(void *handle, uint32_t mode)
{
    image_object *image = get_image(handle);
    if (!image)
        return DPP_ERR_INVALID_HANDLE;
    if (mode > 2)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    dpp_prop_put(&image->base, 0, PROP_HDR_PROCESS_MODE, &mode, sizeof mode);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* The thumbnail of an image: a blank image of the size asked for, reported by the 'image ready'
 * event with the task context and the snapshot the caller handed in (or one of its own). */
EXPORT dpp_err DppMWProcessThumbnailImage(void *handle, uint64_t id, dpp_size size, void *task_context,
                                          void *snapshot, void **out)
{
    dpp_thumbnail *t = dpp_thumbnail_get(handle);
    dpp_obj *snap = dpp_get(snapshot, NULL);
    if (!t)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    dpp_err err = dpp_thumbnail_check(t, id);
    if (err != DPP_ERR_OK)
        return err;
    if (size.width <= 0 || size.height <= 0)
        return DPP_ERR_INVALID_PARAMETER;
    if (snap)
        dpp_retain(snap);
    dpp_post_event(&t->base, EV_READY_IMAGE,
                   dpp_image_object_new((uint32_t)size.width, (uint32_t)size.height),
                   snap ? (void *)snap : dpp_thumbnail_snapshot(t, id), id, 0, task_context);
    return DPP_ERR_OK;
}
