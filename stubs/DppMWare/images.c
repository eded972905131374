/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): engine image objects, the
 * smallest form the previews need. An image keeps the pixel rows it was created from (8 or 16
 * bits per component, three components) and writes them back to a stream in the layout asked
 * for. It develops and decodes nothing; the images the stand-in hands out are blank.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>

/* DPPMWare.DppTargetImageType */
#define IMG_RGB8  9
#define IMG_RGB16 10
#define IMG_BGR16 11
#define IMG_BGR8  13

typedef struct {
    int32_t width, height;
} img_size;

typedef struct {
    uint32_t width, height, components, depth;
} img_info;

typedef struct {
    dpp_obj base;
    uint32_t type, width, height;
    uint8_t *pixels;      /* rows without padding, in the layout of type */
} image;

static void image_destroy(dpp_obj *o)
{
    free(((image *)o)->pixels);
}

static const dpp_kind kind_image = {"image", image_destroy};

static int bytes_per_pixel(uint32_t type)
{
    switch (type) {
    case IMG_RGB8:
    case IMG_BGR8:
        return 3;
    case IMG_RGB16:
    case IMG_BGR16:
        return 6;
    default:
        return 0;
    }
}

static int is_bgr(uint32_t type)
{
    return type == IMG_BGR8 || type == IMG_BGR16;
}

/* one component of a pixel, widened to 16 bits */
static uint16_t component(const uint8_t *pixel, uint32_t type, int index)
{
    if (bytes_per_pixel(type) == 3)
        return (uint16_t)(pixel[index] * 257);
    return (uint16_t)(pixel[2 * index] | (pixel[2 * index + 1] << 8));
}

EXPORT dpp_err DppMWCreateImage(uint32_t type, void *stream, img_size size, uint32_t bytes_per_line,
                                void **out)
{
    int bpp = bytes_per_pixel(type);
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    if (!dpp_get(stream, &dpp_kind_stream))
        return DPP_ERR_INVALID_HANDLE;
    if (!bpp || size.width <= 0 || size.height <= 0 || bytes_per_line < (uint32_t)size.width * bpp)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_buf b = {0};
    dpp_err err = dpp_stream_read_all(stream, &b);
    if (err == DPP_ERR_OK && b.len < (size_t)bytes_per_line * (size_t)(size.height - 1) +
                                         (size_t)size.width * bpp)
        err = DPP_ERR_STREAM_END_OF_STREAM;
    if (err == DPP_ERR_OK) {
        image *im = dpp_new(&kind_image, sizeof *im);
        size_t row = (size_t)size.width * bpp;
        im->type = type;
        im->width = (uint32_t)size.width;
        im->height = (uint32_t)size.height;
        im->pixels = malloc(row * (size_t)size.height);
        for (int32_t y = 0; y < size.height; y++)
            memcpy(im->pixels + row * y, b.data + (size_t)bytes_per_line * y, row);
        *out = im;
    }
    dpp_buf_free(&b);
    return err;
}

EXPORT dpp_err DppMWGetImageInfo(void *handle, img_info *out)
{
    image *im = (image *)dpp_get(handle, &kind_image);
    if (!im)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    out->width = im->width;
    out->height = im->height;
    out->components = 3;
    out->depth = bytes_per_pixel(im->type) == 3 ? 8 : 16;
    return DPP_ERR_OK;
}

/* writes the rows in the layout asked for, each bytes_per_line long */
EXPORT dpp_err DppMWWriteImageToStream(void *handle, uint32_t type, uint32_t bytes_per_line, void *stream)
{
    image *im = (image *)dpp_get(handle, &kind_image);
    int bpp = bytes_per_pixel(type), src_bpp;
    if (!im || !dpp_get(stream, &dpp_kind_stream))
        return DPP_ERR_INVALID_HANDLE;
    src_bpp = bytes_per_pixel(im->type);
    if (!bpp || bytes_per_line < im->width * bpp)
        return DPP_ERR_INVALID_PARAMETER;
    uint8_t *row = calloc(bytes_per_line, 1);
    dpp_err err = DPP_ERR_OK;
    for (uint32_t y = 0; y < im->height && err == DPP_ERR_OK; y++) {
        for (uint32_t x = 0; x < im->width; x++) {
            const uint8_t *src = im->pixels + ((size_t)y * im->width + x) * src_bpp;
            uint8_t *dst = row + (size_t)x * bpp;
            for (int c = 0; c < 3; c++) {
                int from = is_bgr(im->type) != is_bgr(type) ? 2 - c : c;
                uint16_t v = component(src, im->type, from);
                if (bpp == 3) {
                    dst[c] = (uint8_t)(v >> 8);
                } else {
                    dst[2 * c] = (uint8_t)v;
                    dst[2 * c + 1] = (uint8_t)(v >> 8);
                }
            }
        }
        err = dpp_stream_write(stream, row, bytes_per_line);
    }
    free(row);
    return err;
}
