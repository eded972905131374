/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): print. A print script lists
 * images of a thumbnail process and keeps its print settings as property data (the print mode it
 * was created with under the print mode's ID). The profile lists are the ICC profile files
 * (.icc, .icm) of the folder a call names, each named after its file; the engine reads no
 * profile. The print plug-ins are the programs in the folder PrintPlugins of the engine's data
 * folder, in a subfolder named after the plug-in's print mode (PrintPlugins/5/program for mode 5).
 * Printing itself is a batch task (batch.c).
 */
#define _GNU_SOURCE
#include "dppmw.h"

#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

/* from core.c */
dpp_err DppMWSetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                   int32_t size, const void *data);
dpp_err DppMWCopyDPP4DataFolderpath(uint32_t cch, wchar16 *out);

#define PROP_PRINT_MODE 0x000B0001U /* kDppMWOptionPrint_PrintMode */

EXPORT dpp_err DppMWCreatePrintScript(void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_script_new("print", out);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCreatePrintScriptEx2(void *process, void *id_array, uint32_t focus_index,
                                         uint32_t print_mode, void **out)
{
    dpp_thumbnail *t = dpp_thumbnail_get(process);
    dpp_array *ids = dpp_array_get(id_array, &dpp_kind_number64_array);
    (void)focus_index;
    if (!t || !ids)
        return DPP_ERR_INVALID_HANDLE;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = NULL;
    dpp_script *s = dpp_script_new("print", NULL);
    dpp_lock();
    for (size_t i = 0; i < ids->count; i++) {
        dpp_image *image = dpp_thumbnail_image(t, *(uint64_t *)dpp_array_item(ids, i));
        if (!image) {
            dpp_unlock();
            dpp_release(&s->base);
            return DPP_ERR_INVALID_THUMBNAILID;
        }
        dpp_script_add(s, image->path, NULL, image->type, NULL);
    }
    dpp_unlock();
    DppMWSetPropertyDataWithID(s, 0, PROP_PRINT_MODE, 0, sizeof print_mode, &print_mode);
    *out = s;
    return DPP_ERR_OK;
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* the names in a folder that keep(folder, name) accepts, sorted; NULL when there is no folder */
static char **folder_names(const char *dir, int (*keep)(const char *dir, const char *name),
                           size_t *n)
{
    DIR *d = opendir(dir);
    char **names = NULL;
    size_t cap = 0;
    struct dirent *e;
    *n = 0;
    if (!d)
        return NULL;
    while ((e = readdir(d)) != NULL) {
        if (e->d_name[0] == '.' || !keep(dir, e->d_name))
            continue;
        if (*n == cap)
            names = realloc(names, (cap = cap ? cap * 2 : 16) * sizeof *names);
        names[(*n)++] = strdup(e->d_name);
    }
    closedir(d);
    if (!names)
        names = malloc(sizeof *names);
    qsort(names, *n, sizeof *names, by_name);
    return names;
}

static void free_names(char **names, size_t n)
{
    for (size_t i = 0; i < n; i++)
        free(names[i]);
    free(names);
}

static char *join(const char *dir, const char *name)
{
    size_t len = strlen(dir) + strlen(name) + 2;
    char *p = malloc(len);
    snprintf(p, len, "%s/%s", dir, name);
    return p;
}

static int is_profile(const char *dir, const char *name)
{
    const char *dot = strrchr(name, '.');
    char *path = join(dir, name);
    int yes = dot && (strcasecmp(dot, ".icc") == 0 || strcasecmp(dot, ".icm") == 0) &&
              dpp_file_exists(path);
    free(path);
    return yes;
}

static dpp_err list_profiles(const wchar16 *folder, void *path_array, void *name_array)
{
    dpp_array *paths = dpp_array_get(path_array, &dpp_kind_path_array);
    dpp_array *names_out = dpp_array_get(name_array, &dpp_kind_string_array);
    size_t n;
    if (!paths || !names_out)
        return DPP_ERR_INVALID_HANDLE;
    if (!folder)
        return DPP_ERR_INVALID_POINTER;
    char *dir = u16_to_utf8(folder);
    char **names = folder_names(dir, is_profile, &n);
    for (size_t i = 0; names && i < n; i++) {
        char *path = join(dir, names[i]);
        wchar16 *w = u16_from_utf8(path);
        dpp_array_add_str(paths, w);
        free(w);
        free(path);
        *strrchr(names[i], '.') = 0;
        w = u16_from_utf8(names[i]);
        dpp_array_add_str(names_out, w);
        free(w);
    }
    free(dir);
    if (!names)
        return DPP_ERR_DIR_NOT_FOUND;
    free_names(names, n);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetPrintProfilePathAndNameArray(const wchar16 *folder, void *paths, void *names)
{
    return list_profiles(folder, paths, names);
}

EXPORT dpp_err DppMWGetSimulationProfilePathAndNameArray(const wchar16 *folder, void *paths,
                                                         void *names)
{
    return list_profiles(folder, paths, names);
}

static int is_mode_folder(const char *dir, const char *name)
{
    char *path = join(dir, name), *end;
    struct stat st;
    strtoul(name, &end, 10);
    int yes = *end == 0 && stat(path, &st) == 0 && S_ISDIR(st.st_mode);
    free(path);
    return yes;
}

static int is_file(const char *dir, const char *name)
{
    char *path = join(dir, name);
    int yes = dpp_file_exists(path);
    free(path);
    return yes;
}

EXPORT dpp_err DppMWGetPluginPrintInfoArray(void *mode_array, void *path_array)
{
    dpp_array *modes = dpp_array_get(mode_array, &dpp_kind_number_array);
    dpp_array *paths = dpp_array_get(path_array, NULL);
    wchar16 data[4096];
    size_t n;
    if (!modes || !paths || !dpp_array_is_text(&paths->base))
        return DPP_ERR_INVALID_HANDLE;
    dpp_err err = DppMWCopyDPP4DataFolderpath(sizeof data / sizeof data[0], data);
    if (err != DPP_ERR_OK)
        return err;
    char *d = u16_to_utf8(data);
    char *plugins = join(d, "PrintPlugins");
    char **folders = folder_names(plugins, is_mode_folder, &n);
    for (size_t i = 0; folders && i < n; i++) {
        char *folder = join(plugins, folders[i]);
        size_t m;
        char **programs = folder_names(folder, is_file, &m);
        if (programs && m) {
            int32_t mode = (int32_t)strtoul(folders[i], NULL, 10);
            char *path = join(folder, programs[0]);
            wchar16 *w = u16_from_utf8(path);
            dpp_array_add(modes, &mode);
            dpp_array_add_str(paths, w);
            free(w);
            free(path);
        }
        if (programs)
            free_names(programs, m);
        free(folder);
    }
    if (folders)
        free_names(folders, n);
    free(plugins);
    free(d);
    return DPP_ERR_OK;
}
