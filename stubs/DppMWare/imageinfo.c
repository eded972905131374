/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the information the engine
 * reads from an image file of a thumbnail process, which this stand-in does not read. Histograms
 * are blank (all 0) of the width asked for; the Exif, XMP and IPTC items of a file are none, and
 * so are its icons. It checks the process, the ID and the arrays it is handed.
 */
#include "dppmw.h"

#include <string.h>

/* DPPMWare.DppIconInfo: GPS, lens and DLO icon, then 16 reserved, each a 4-byte BOOL */
typedef struct {
    int32_t gps, lens, dlo;
    int32_t reserved[16];
} icon_info;

EXPORT dpp_err DppMWCalculateYRGBHistogram(void *handle, uint64_t id, uint32_t width, uint32_t height,
                                           uint32_t modified, uint8_t *y, uint8_t *r, uint8_t *g,
                                           uint8_t *b)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    (void)height;
    (void)modified;
    if (err != DPP_ERR_OK)
        return err;
    if (!y || !r || !g || !b)
        return DPP_ERR_INVALID_POINTER;
    memset(y, 0, width);
    memset(r, 0, width);
    memset(g, 0, width);
    memset(b, 0, width);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCalculateRawHistogram(void *handle, uint64_t id, uint32_t width, double *out)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    memset(out, 0, (size_t)width * sizeof(double));
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetIconInfoWithID(void *handle, uint64_t id, icon_info *out)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    memset(out, 0, sizeof *out);
    return DPP_ERR_OK;
}

/* every Exif ID the engine knows, with its item name: none here */
EXPORT dpp_err DppMWGetAllExifIDStringArray(void *ids, void *names)
{
    if (!dpp_array_get(ids, &dpp_kind_number_array) || !dpp_array_get(names, &dpp_kind_string_array))
        return DPP_ERR_INVALID_HANDLE;
    return DPP_ERR_OK;
}

/* the Exif items of the file: none */
EXPORT dpp_err DppMWGetExifIDArrayWithID(void *handle, uint64_t id, void *out)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    return dpp_array_get(out, &dpp_kind_number_array) ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}

/* the name and value of one Exif item: the file has none */
EXPORT dpp_err DppMWGetExifStringWithID(void *handle, uint64_t id, uint32_t exif_id, void *out)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    (void)exif_id;
    if (err != DPP_ERR_OK)
        return err;
    if (!dpp_array_get(out, &dpp_kind_string_array))
        return DPP_ERR_INVALID_HANDLE;
    return DPP_ERR_DATA_NOT_FOUND;
}

/* the short shooting information: none */
EXPORT dpp_err DppMWGetSimpleExifStringArrayWithID(void *handle, uint64_t id, void *out)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    return dpp_array_get(out, &dpp_kind_string_array) ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}

/* one XMP or IPTC item of the file: the file has none */
EXPORT dpp_err DppMWGetXMPIPTCStringWithID(void *handle, uint64_t id, uint32_t category,
                                           uint32_t property, void *out)
{
    dpp_err err = dpp_thumbnail_check(handle, id);
    (void)category;
    (void)property;
    if (err != DPP_ERR_OK)
        return err;
    if (!dpp_array_get(out, &dpp_kind_string_array))
        return DPP_ERR_INVALID_HANDLE;
    return DPP_ERR_DATA_NOT_FOUND;
}
