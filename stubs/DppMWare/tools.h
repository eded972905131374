/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): what the composite and tool
 * parts of the stand-in (composite.c, tools.c) share.
 */
#ifndef DPPMW_TOOLS_H
#define DPPMW_TOOLS_H

#include "dppmw.h"

/* DPPMWare.DppPathAttribute of the tool scripts */
#define PATH_EXP_COMPOSITE_SCRIPT       2
#define PATH_RBM_TOOL_SCRIPT            3
#define PATH_FOCUS_STACKING_BATCH_SCRIPT 4
#define PATH_FOCUS_STACKING_TOOL_SCRIPT 5
#define PATH_RAW_MOVIE_TOOL_SCRIPT      6
#define PATH_EXTENSION_DL_TOOL_SCRIPT   7

/* DPPMWare.DppFileExtensionType, as dpp_file_type gives it */
static inline int dpp_type_is_raw(uint32_t type)
{
    return type == 1 || type == 2 || type == 7; /* Cr2, Crw, Cr3 */
}

static inline int dpp_type_is_raw_movie(uint32_t type)
{
    return type == 9; /* Crm */
}

/* a still image: a supported file that is not a movie */
static inline int dpp_type_is_still(uint32_t type)
{
    return type != 0 && type != 5 && type != 6 && type != 9; /* Mov, Mp4, Crm */
}

/* the image of a thumbnail process with that path, NULL when it lists none (call with the lock
 * held) */
dpp_image *dpp_thumbnail_image_of_path(dpp_thumbnail *t, const wchar16 *path);

/* a new recipe object holding the recipe of (ref, id), as DppMWGetMemoryRecipeWithID gives it;
 * the caller releases it (composite.c) */
dpp_obj *dpp_recipe_of(void *ref, uint64_t id);

#endif
