/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): scripts. A script keeps the
 * files it is given (source, destination, type), the recipe of each and its own properties, and
 * serialises them, so that a saved script reopens with what was added to it.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>

static void script_destroy(dpp_obj *o)
{
    dpp_script *s = (dpp_script *)o;
    for (size_t i = 0; i < s->count; i++) {
        free(s->entries[i].src);
        free(s->entries[i].dst);
    }
    free(s->entries);
}

static void script_save(dpp_obj *o, dpp_buf *b)
{
    dpp_script *s = (dpp_script *)o;
    dpp_buf_u32(b, (uint32_t)strlen(s->type));
    dpp_buf_put(b, s->type, strlen(s->type));
    dpp_buf_u32(b, (uint32_t)s->count);
    for (size_t i = 0; i < s->count; i++) {
        dpp_buf_str(b, s->entries[i].src);
        dpp_buf_str(b, s->entries[i].dst);
        dpp_buf_u32(b, s->entries[i].type);
    }
}

static int script_load(dpp_obj *o, dpp_reader *r)
{
    dpp_script *s = (dpp_script *)o;
    uint32_t n, count;
    char type[sizeof s->type];
    script_destroy(o);
    s->entries = NULL;
    s->count = s->cap = 0;
    if (!dpp_read_u32(r, &n) || n >= sizeof type || !dpp_read(r, type, n))
        return 0;
    type[n] = 0;
    /* a script of a type reads back only a script of that type ("": any) */
    if (s->type[0] && strcmp(s->type, type) != 0)
        return 0;
    memcpy(s->type, type, sizeof type);
    if (!dpp_read_u32(r, &count))
        return 0;
    for (uint32_t i = 0; i < count; i++) {
        dpp_entry e = {0};
        if (!dpp_read_str(r, &e.src) || !dpp_read_str(r, &e.dst) || !dpp_read_u32(r, &e.type)) {
            free(e.src);
            free(e.dst);
            return 0;
        }
        if (s->count == s->cap)
            s->entries = realloc(s->entries, (s->cap = s->cap ? s->cap * 2 : 8) * sizeof *s->entries);
        s->entries[s->count++] = e;
    }
    return 1;
}

const dpp_kind dpp_kind_script = {"script", script_destroy, script_save, script_load};

dpp_script *dpp_script_new(const char *type, void **out)
{
    dpp_script *s = dpp_new(&dpp_kind_script, sizeof *s);
    strncpy(s->type, type, sizeof s->type - 1);
    if (out)
        *out = s;
    return s;
}

dpp_script *dpp_script_get(const void *handle, const char *type)
{
    dpp_script *s = (dpp_script *)dpp_get(handle, &dpp_kind_script);
    if (s && type && strcmp(s->type, type) != 0)
        return NULL;
    return s;
}

size_t dpp_script_add(dpp_script *s, const wchar16 *src, const wchar16 *dst, uint32_t type,
                      dpp_obj *recipe)
{
    dpp_entry e = {0};
    e.src = src ? u16dup(src) : NULL;
    e.dst = dst ? u16dup(dst) : NULL;
    e.type = type;
    if (s->count == s->cap)
        s->entries = realloc(s->entries, (s->cap = s->cap ? s->cap * 2 : 8) * sizeof *s->entries);
    s->entries[s->count] = e;
    if (recipe)
        dpp_props_copy(&s->base, s->count + 1, recipe, 0);
    return s->count++;
}

dpp_script *dpp_script_load(const wchar16 *path, dpp_err *err)
{
    dpp_script *s = dpp_script_new("", NULL);
    *err = dpp_load_file(&s->base, path);
    if (*err != DPP_ERR_OK) {
        dpp_release(&s->base);
        return NULL;
    }
    return s;
}
