/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): editing images and their
 * recipes. An image's recipe is the property data set on it under the recipe's property IDs, with
 * an on/off state per property. Per image the stand-in keeps its edit history: the steps it was
 * edited in (for undo and redo), the recipe it had when it was opened (first edited) and the one
 * it had when last committed. A recipe object holds the property values it was given; a file
 * recipe script holds a recipe per file. Clicks and conversions keep what they are handed. It
 * develops nothing.
 */
#include "dppmw.h"

#include <stdlib.h>
#include <string.h>

/* the on/off state of a property is kept as property data under the image ID with this bit */
#define STATE_BIT 0x8000000000000000ULL

/* DPPMWare.DppUndoRedoStatus */
#define CAN_UNDO 1
#define CAN_REDO 2

/* DPPMWare.cs property IDs */
#define PROP_WHITE_BALANCE      0x00020101U
#define PROP_CLICK_WB_POINT     0x00020103U
#define PROP_CLICK_SHADOW_POINT 0x00020401U
#define PROP_PICTURE_STYLE_CAPTION 0x00010021U
#define PROP_ARBITRARY_ANGLE    0x00010003U
#define WB_CLICK                0xFFFFFFFFU /* DppWhiteBalance.Click */

int dpp_is_recipe_prop(uint32_t prop)
{
    /* what DPPMWare.PropID names for DSFRecipe: the develop group, the crop of the size group,
     * and the orientation, angle, picture style file, colour space and face relighting of the
     * standard group */
    return (prop >> 16) == 0x0002U || (prop & 0xFFFFFF00U) == 0x00030100U || prop == 0x00010002U ||
           prop == PROP_ARBITRARY_ANGLE || prop == PROP_PICTURE_STYLE_CAPTION || prop == 0x00010200U ||
           prop == 0x00010F09U;
}

/* ---------------------------------------------------------------- property sets */

/* a property set outside any object: a dpp_obj used only for its property list, keyed by 0 for
 * values and STATE_BIT for states */
typedef dpp_obj propset;

static void remove_prop(dpp_obj *o, uint64_t key, uint32_t prop)
{
    for (dpp_prop **p = &o->props; *p; p = &(*p)->next) {
        if ((*p)->id == key && (*p)->prop == prop) {
            dpp_prop *dead = *p;
            *p = dead->next;
            free(dead->data);
            free(dead);
            return;
        }
    }
}

static int same_value(const dpp_prop *a, const dpp_prop *b)
{
    if (!a || !b)
        return a == b;
    return a->size == b->size && memcmp(a->data, b->data, a->size) == 0;
}

static int in_list(uint32_t prop, const uint32_t *props, size_t n)
{
    for (size_t i = 0; i < n; i++)
        if (props[i] == prop)
            return 1;
    return 0;
}

/* copies the recipe of (src, src_id) into (dst, dst_id): all of it, or the listed properties */
static void copy_recipe(dpp_obj *dst, uint64_t dst_id, dpp_obj *src, uint64_t src_id,
                        const uint32_t *props, size_t n)
{
    for (dpp_prop *p = src->props; p; p = p->next)
        if ((p->id & ~STATE_BIT) == src_id && dpp_is_recipe_prop(p->prop) &&
            (!props || in_list(p->prop, props, n)))
            dpp_prop_put(dst, dst_id | (p->id & STATE_BIT), p->prop, p->data, p->size);
}

/* ---------------------------------------------------------------- edit history */

typedef struct {
    uint64_t key;         /* the image ID, with STATE_BIT for a state */
    uint32_t prop;
    dpp_prop *old, *new;  /* NULL: no value */
} change;

typedef struct {
    change *changes;
    size_t count, cap;
} step;

typedef struct history {
    dpp_obj *o;
    uint64_t id;
    propset captured, saved;   /* the recipe when opened and when last committed */
    step *steps;
    size_t count, cap, pos;    /* steps before pos are undone by undo, the others redone by redo */
    struct history *next;
} history;

static history *g_histories;
static int g_applying;        /* set while the stand-in itself changes values: not recorded again */

static dpp_prop *copy_prop(const dpp_prop *p)
{
    if (!p)
        return NULL;
    dpp_prop *c = calloc(1, sizeof *c);
    *c = *p;
    c->next = NULL;
    c->data = malloc(p->size ? p->size : 1);
    memcpy(c->data, p->data, p->size);
    return c;
}

static void free_prop(dpp_prop *p)
{
    if (p) {
        free(p->data);
        free(p);
    }
}

static void free_step(step *s)
{
    for (size_t i = 0; i < s->count; i++) {
        free_prop(s->changes[i].old);
        free_prop(s->changes[i].new);
    }
    free(s->changes);
    memset(s, 0, sizeof *s);
}

static history *find_history(dpp_obj *o, uint64_t id)
{
    for (history *h = g_histories; h; h = h->next)
        if (h->o == o && h->id == id)
            return h;
    return NULL;
}

/* the history of an image, begun with the recipe it has now; only the images of thumbnail
 * processes, previews and tool processes, which forget theirs when destroyed, keep one */
static history *get_history(dpp_obj *o, uint64_t id)
{
    history *h = find_history(o, id);
    dpp_obj *thumb;
    uint64_t tool_id;
    if (!h && (o->kind == &dpp_kind_thumbnail || o->kind == &dpp_kind_preview ||
               dpp_tool_process_source(o, &thumb, &tool_id))) {
        h = calloc(1, sizeof *h);
        h->o = o;
        h->id = id;
        copy_recipe(&h->captured, 0, o, id, NULL, 0);
        copy_recipe(&h->saved, 0, o, id, NULL, 0);
        h->next = g_histories;
        g_histories = h;
    }
    return h;
}

void dpp_edit_forget(dpp_obj *o)
{
    dpp_lock();
    for (history **h = &g_histories; *h;) {
        if ((*h)->o == o) {
            history *dead = *h;
            *h = dead->next;
            for (size_t i = 0; i < dead->count; i++)
                free_step(&dead->steps[i]);
            free(dead->steps);
            dpp_props_free(&dead->captured);
            dpp_props_free(&dead->saved);
            free(dead);
        } else {
            h = &(*h)->next;
        }
    }
    dpp_unlock();
}

static void add_change(step *s, uint64_t key, uint32_t prop, const dpp_prop *old, const dpp_prop *new)
{
    if (s->count == s->cap)
        s->changes = realloc(s->changes, (s->cap = s->cap ? s->cap * 2 : 8) * sizeof *s->changes);
    change c = {key, prop, copy_prop(old), copy_prop(new)};
    s->changes[s->count++] = c;
}

/* a new step drops the steps that were undone; without a history it is not kept */
static void record(history *h, step *s)
{
    if (!h || !s->count) {
        free_step(s);
        return;
    }
    while (h->count > h->pos)
        free_step(&h->steps[--h->count]);
    if (h->count == h->cap)
        h->steps = realloc(h->steps, (h->cap = h->cap ? h->cap * 2 : 16) * sizeof *h->steps);
    h->steps[h->count++] = *s;
    h->pos = h->count;
    memset(s, 0, sizeof *s);
}

/* sets one value of (o, key) (NULL: removes it) as the stand-in's own change; tells the kind */
static void put_value(dpp_obj *o, uint64_t key, uint32_t prop, const dpp_prop *value)
{
    dpp_prop *old = copy_prop(dpp_prop_find(o, key, prop));
    if (value)
        dpp_prop_put(o, key, prop, value->data, value->size);
    else
        remove_prop(o, key, prop);
    if (o->kind && o->kind->prop_set) {
        g_applying++;
        o->kind->prop_set(o, key & ~STATE_BIT, prop, old ? old->data : NULL, old ? old->size : 0);
        g_applying--;
    }
    free_prop(old);
}

/* the previews of a changed image hear of it */
static void changed(dpp_obj *o, uint64_t id)
{
    if (o->kind == &dpp_kind_thumbnail)
        dpp_preview_prop_changed(o, id);
}

/* changes a value of (o, key) and notes the change in the step */
static void change_value(dpp_obj *o, uint64_t key, uint32_t prop, const dpp_prop *value, step *s)
{
    dpp_prop *current = dpp_prop_find(o, key, prop);
    if (same_value(current, value))
        return;
    add_change(s, key, prop, current, value);
    put_value(o, key, prop, value);
}

/* gives (o, id) the values of a property set (all of it, or the listed properties); with
 * exact, the recipe properties the set has no value for are removed */
static void apply_set(dpp_obj *o, uint64_t id, propset *set, const uint32_t *props, size_t n,
                      int exact, step *s)
{
    if (exact) {
        for (dpp_prop *p = o->props, *next; p; p = next) {
            next = p->next;
            if ((p->id & ~STATE_BIT) == id && dpp_is_recipe_prop(p->prop) &&
                (!props || in_list(p->prop, props, n)) &&
                !dpp_prop_find(set, p->id & STATE_BIT, p->prop))
                change_value(o, p->id, p->prop, NULL, s);
        }
    }
    for (dpp_prop *p = set->props; p; p = p->next)
        if (!props || in_list(p->prop, props, n))
            change_value(o, id | (p->id & STATE_BIT), p->prop, p, s);
}

/* called with the lock held after a property of (o, id) was set through the engine's call */
void dpp_edit_prop_set(dpp_obj *o, uint64_t id, uint32_t prop, const void *old, uint32_t old_size)
{
    if (g_applying || !dpp_is_recipe_prop(prop))
        return;
    int begun = find_history(o, id) == NULL;
    history *h = get_history(o, id);
    dpp_prop before = {id, prop, old_size, (uint8_t *)old, NULL};
    if (!h)
        return;
    if (begun) {
        /* it was opened with the value it had before this set */
        remove_prop(&h->captured, 0, prop);
        remove_prop(&h->saved, 0, prop);
        if (old) {
            dpp_prop_put(&h->captured, 0, prop, old, old_size);
            dpp_prop_put(&h->saved, 0, prop, old, old_size);
        }
    }
    step s = {0};
    add_change(&s, id, prop, old ? &before : NULL, dpp_prop_find(o, id, prop));
    record(h, &s);
    changed(o, id);
}

void dpp_edit_copy(dpp_obj *dst, dpp_obj *src, uint64_t src_id)
{
    dpp_lock();
    history *from = find_history(src, src_id), *h = get_history(dst, 0);
    copy_recipe(dst, 0, src, src_id, NULL, 0);
    if (!h) {
        dpp_unlock();
        return;
    }
    dpp_props_free(&h->captured);
    dpp_props_free(&h->saved);
    copy_recipe(&h->captured, 0, from ? &from->captured : src, from ? 0 : src_id, NULL, 0);
    copy_recipe(&h->saved, 0, from ? &from->saved : src, from ? 0 : src_id, NULL, 0);
    dpp_unlock();
}

/* ---------------------------------------------------------------- what a call edits */

/* the object and ID whose recipe a call on (handle, id) reads or edits: an image of a thumbnail
 * process, the image a preview shows (or a preview copy's own recipe), or a recipe */
static dpp_err target(void *handle, uint64_t id, dpp_obj **o, uint64_t *tid)
{
    dpp_obj *obj = dpp_get(handle, NULL);
    if (!obj)
        return DPP_ERR_INVALID_HANDLE;
    if (obj->kind == &dpp_kind_thumbnail) {
        dpp_lock();
        int found = dpp_thumbnail_image((dpp_thumbnail *)obj, id) != NULL;
        dpp_unlock();
        if (!found)
            return DPP_ERR_INVALID_THUMBNAILID;
    } else if (!dpp_preview_target(obj, &obj, &id) && id != 0) {
        return DPP_ERR_INVALID_THUMBNAILID;
    }
    *o = obj;
    *tid = id;
    return DPP_ERR_OK;
}

static dpp_err recipe_arg(void *handle, dpp_obj **r)
{
    *r = dpp_get(handle, &dpp_kind_recipe);
    return *r ? DPP_ERR_OK : DPP_ERR_INVALID_HANDLE;
}

/* reads the numbers of a number array */
static dpp_err numbers(void *handle, uint32_t **out, size_t *n)
{
    dpp_array *a = dpp_array_get(handle, &dpp_kind_number_array);
    if (!a)
        return DPP_ERR_INVALID_HANDLE;
    dpp_lock();
    *n = a->count;
    *out = malloc((a->count + 1) * sizeof **out);
    for (size_t i = 0; i < a->count; i++)
        memcpy(&(*out)[i], dpp_array_item(a, i), sizeof **out);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* checks (handle, id) and answers OK: calls whose work the stand-in has nothing to do for */
static dpp_err check(void *handle, uint64_t id)
{
    dpp_obj *o;
    uint64_t tid;
    return target(handle, id, &o, &tid);
}

/* ---------------------------------------------------------------- recipes */

/* fills a recipe from (handle, id): the recipe it has now, or the one it was last saved with */
static dpp_err get_recipe(void *handle, uint64_t id, void *recipe, int saved, const uint32_t *props,
                          size_t n)
{
    dpp_obj *o, *r;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err == DPP_ERR_OK)
        err = recipe_arg(recipe, &r);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    history *h = saved ? find_history(o, tid) : NULL;
    dpp_props_free(r);
    if (h)
        copy_recipe(r, 0, &h->saved, 0, props, n);
    else
        copy_recipe(r, 0, o, tid, props, n);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetFullRecipeWithIDEx(void *handle, uint64_t id, int32_t param, void *recipe)
{
    (void)param;
    return get_recipe(handle, id, recipe, 0, NULL, 0);
}

EXPORT dpp_err DppMWGetMemoryRecipeWithID(void *handle, uint64_t id, void *recipe)
{
    return get_recipe(handle, id, recipe, 0, NULL, 0);
}

/* the recipe in the file: the one it was opened with, or committed last */
EXPORT dpp_err DppMWGetFileRecipeWithID(void *handle, uint64_t id, void *recipe)
{
    return get_recipe(handle, id, recipe, 1, NULL, 0);
}

EXPORT dpp_err DppMWGetPartialRecipe(void *handle, uint64_t id, void *prop_array, void *recipe)
{
    uint32_t *props;
    size_t n;
    dpp_err err = numbers(prop_array, &props, &n);
    if (err != DPP_ERR_OK)
        return err;
    err = get_recipe(handle, id, recipe, 0, props, n);
    free(props);
    return err;
}

/* a property is in a group of the same high word, and of the same high byte of the low word when
 * the group names one */
static int in_group(uint32_t prop, uint32_t group)
{
    return (prop >> 16) == (group >> 16) && (!(group & 0xFF00U) || (prop & 0xFF00U) == (group & 0xFF00U));
}

EXPORT dpp_err DppMWGetGroupRecipe(void *base, uint64_t id, void *group_array, void *recipe)
{
    dpp_obj *o, *r;
    uint64_t tid;
    uint32_t *groups;
    size_t n;
    dpp_err err = target(base, id, &o, &tid);
    if (err == DPP_ERR_OK)
        err = recipe_arg(recipe, &r);
    if (err == DPP_ERR_OK)
        err = numbers(group_array, &groups, &n);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    dpp_props_free(r);
    for (dpp_prop *p = o->props; p; p = p->next) {
        if ((p->id & ~STATE_BIT) != tid || !dpp_is_recipe_prop(p->prop))
            continue;
        for (size_t i = 0; i < n; i++)
            if (in_group(p->prop, groups[i]))
                dpp_prop_put(r, p->id & STATE_BIT, p->prop, p->data, p->size);
    }
    dpp_unlock();
    free(groups);
    return DPP_ERR_OK;
}

/* sets the values the recipe holds, as one step */
EXPORT dpp_err DppMWSetRecipeWithIDEx(void *handle, uint64_t id, int32_t param, void *recipe)
{
    dpp_obj *o, *r;
    uint64_t tid;
    (void)param;
    dpp_err err = target(handle, id, &o, &tid);
    if (err == DPP_ERR_OK)
        err = recipe_arg(recipe, &r);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    history *h = get_history(o, tid);
    step s = {0};
    apply_set(o, tid, r, NULL, 0, 0, &s);
    record(h, &s);
    changed(o, tid);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* the IDs of the recipe properties whose values or states differ between two previews */
EXPORT dpp_err DppMWCompareRecipes(void *handle1, void *handle2, void *out_array)
{
    dpp_obj *a, *b;
    uint64_t ida, idb;
    dpp_err err = target(handle1, 0, &a, &ida);
    if (err == DPP_ERR_OK)
        err = target(handle2, 0, &b, &idb);
    if (err != DPP_ERR_OK)
        return err;
    dpp_array *out = dpp_array_get(out_array, &dpp_kind_number_array);
    if (!out)
        return DPP_ERR_INVALID_HANDLE;
    propset ra = {0}, rb = {0};
    dpp_lock();
    copy_recipe(&ra, 0, a, ida, NULL, 0);
    copy_recipe(&rb, 0, b, idb, NULL, 0);
    for (int pass = 0; pass < 2; pass++) {
        propset *x = pass ? &rb : &ra, *y = pass ? &ra : &rb;
        for (dpp_prop *p = x->props; p; p = p->next) {
            int listed = 0;
            for (size_t i = 0; i < out->count; i++)
                listed |= *(uint32_t *)dpp_array_item(out, i) == p->prop;
            if (!listed && !same_value(p, dpp_prop_find(y, p->id, p->prop)))
                dpp_array_add(out, &p->prop);
        }
    }
    dpp_unlock();
    dpp_props_free(&ra);
    dpp_props_free(&rb);
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- revert, commit, undo, redo */

/* makes the recipe (or the listed properties) of (handle, id) that of the image when opened or
 * last saved, as one step */
static dpp_err revert(void *handle, uint64_t id, int saved, const uint32_t *props, size_t n)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    history *h = get_history(o, tid);
    step s = {0};
    if (h)
        apply_set(o, tid, saved ? &h->saved : &h->captured, props, n, 1, &s);
    record(h, &s);
    changed(o, tid);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWRevertRecipeToCapturedEx(void *handle, uint64_t id, int32_t param)
{
    (void)param;
    return revert(handle, id, 0, NULL, 0);
}

EXPORT dpp_err DppMWRevertRecipeItemToCapturedEx(void *handle, uint64_t id, uint32_t prop, int32_t param)
{
    (void)param;
    return revert(handle, id, 0, &prop, 1);
}

EXPORT dpp_err DppMWRevertRecipeItemsToCapturedEx(void *handle, uint64_t id, void *prop_array, int32_t param)
{
    uint32_t *props;
    size_t n;
    (void)param;
    dpp_err err = numbers(prop_array, &props, &n);
    if (err != DPP_ERR_OK)
        return err;
    err = revert(handle, id, 0, props, n);
    free(props);
    return err;
}

EXPORT dpp_err DppMWRevertRecipeToLastSavedEx(void *handle, uint64_t id, int32_t param)
{
    (void)param;
    return revert(handle, id, 1, NULL, 0);
}

/* the recipe now is the one saved */
EXPORT dpp_err DppMWCommitRecipe(void *handle, uint64_t id)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    history *h = get_history(o, tid);
    if (h) {
        dpp_props_free(&h->saved);
        copy_recipe(&h->saved, 0, o, tid, NULL, 0);
    }
    dpp_unlock();
    return DPP_ERR_OK;
}

/* whether the recipe differs from the one saved (C bool out-params are 4 bytes) */
EXPORT dpp_err DppMWIsRecipeModified(void *handle, uint64_t id, int32_t *out)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    propset now = {0};
    dpp_lock();
    history *h = find_history(o, tid);
    *out = 0;
    if (h) {
        copy_recipe(&now, 0, o, tid, NULL, 0);
        for (int pass = 0; pass < 2 && !*out; pass++)
            for (dpp_prop *p = (pass ? &h->saved : &now)->props; p && !*out; p = p->next)
                *out = !same_value(p, dpp_prop_find(pass ? &now : &h->saved, p->id, p->prop));
        dpp_props_free(&now);
    }
    dpp_unlock();
    return DPP_ERR_OK;
}

/* a property is at its default while it has the value it had when the image was opened */
EXPORT dpp_err DppMWIsPropertyDefaultValueWithID(void *handle, uint64_t id, uint32_t prop, int32_t *out)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    history *h = find_history(o, tid);
    *out = same_value(dpp_prop_find(o, tid, prop), h ? dpp_prop_find(&h->captured, 0, prop) : NULL);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCanUndoRedoPropertyData(void *handle, uint64_t id, uint32_t *out)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    history *h = find_history(o, tid);
    *out = h ? (h->pos > 0 ? CAN_UNDO : 0) | (h->pos < h->count ? CAN_REDO : 0) : 0;
    dpp_unlock();
    return DPP_ERR_OK;
}

/* steps back (undo) or forward (redo) through the values that were set */
static dpp_err undo_redo(void *handle, uint64_t id, int redo)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    history *h = find_history(o, tid);
    if (!h || (redo ? h->pos == h->count : h->pos == 0)) {
        dpp_unlock();
        return DPP_ERR_INVALID_SEQUENCE;
    }
    step *s = &h->steps[redo ? h->pos++ : --h->pos];
    for (size_t i = 0; i < s->count; i++) {
        change *c = &s->changes[redo ? i : s->count - 1 - i];
        put_value(o, c->key, c->prop, redo ? c->new : c->old);
    }
    changed(o, tid);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWUndoPropertyData(void *handle, uint64_t id)
{
    return undo_redo(handle, id, 0);
}

EXPORT dpp_err DppMWRedoPropertyData(void *handle, uint64_t id)
{
    return undo_redo(handle, id, 1);
}

/* ---------------------------------------------------------------- states */

/* DPPMWare.DppState: Off 0, On 1; a property whose state was never set has none */
EXPORT dpp_err DppMWGetPropertyStateWithID(void *handle, uint64_t id, uint32_t prop, uint32_t *out)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    dpp_prop *p = dpp_prop_find(o, tid | STATE_BIT, prop);
    if (p)
        memcpy(out, p->data, sizeof *out);
    dpp_unlock();
    return p ? DPP_ERR_OK : DPP_ERR_PROPERTIES_UNAVAILABLE;
}

EXPORT dpp_err DppMWSetPropertyStateWithIDEx(void *handle, uint64_t id, uint32_t prop, int32_t param, uint32_t state)
{
    dpp_obj *o;
    uint64_t tid;
    (void)param;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    if (state > 1)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_prop value = {tid | STATE_BIT, prop, sizeof state, (uint8_t *)&state, NULL};
    dpp_lock();
    if (dpp_is_recipe_prop(prop)) {
        history *h = get_history(o, tid);
        step s = {0};
        change_value(o, value.id, prop, &value, &s);
        record(h, &s);
        changed(o, tid);
    } else {
        put_value(o, value.id, prop, &value);
    }
    dpp_unlock();
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- tools */

/* the stand-in clicks on any image: DppMWCanClick* answer 1 */
static dpp_err can_click(void *handle, uint64_t id, uint32_t *out)
{
    dpp_err err = check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    *out = 1;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWCanClickWhiteBalance(void *handle, uint64_t id, uint32_t *out)
{
    return can_click(handle, id, out);
}

EXPORT dpp_err DppMWCanClickRGBGamma(void *handle, uint64_t id, uint32_t *out)
{
    return can_click(handle, id, out);
}

/* a click recipe holds what the click was: the white balance "click" and the point clicked */
EXPORT dpp_err DppMWGetClickWhiteBalanceRecipe(void *handle, uint64_t id, dpp_point at, uint32_t source, void *recipe)
{
    dpp_obj *r;
    uint32_t wb = WB_CLICK;
    (void)source;
    dpp_err err = check(handle, id);
    if (err == DPP_ERR_OK)
        err = recipe_arg(recipe, &r);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    dpp_props_free(r);
    dpp_prop_put(r, 0, PROP_WHITE_BALANCE, &wb, sizeof wb);
    dpp_prop_put(r, 0, PROP_CLICK_WB_POINT, &at, sizeof at);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* the shadow, gray and highlight click points (DppLuminanceType 0..2) have consecutive IDs */
EXPORT dpp_err DppMWGetClickRGBGammaRecipe(void *handle, uint64_t id, dpp_point at, uint32_t luminance,
                                           uint32_t source, void *recipe)
{
    dpp_obj *r;
    (void)source;
    dpp_err err = check(handle, id);
    if (err == DPP_ERR_OK)
        err = recipe_arg(recipe, &r);
    if (err != DPP_ERR_OK)
        return err;
    if (luminance > 2)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    dpp_props_free(r);
    dpp_prop_put(r, 0, PROP_CLICK_SHADOW_POINT + luminance, &at, sizeof at);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* the curve through the points is handed back as the points themselves */
EXPORT dpp_err DppMWCalculateToneCurve(void *in_array, uint32_t line_type, void *out_array)
{
    dpp_array *in = dpp_array_get(in_array, &dpp_kind_point_array);
    dpp_array *out = dpp_array_get(out_array, &dpp_kind_point_array);
    if (!in || !out)
        return DPP_ERR_INVALID_HANDLE;
    if (line_type > 1)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    dpp_array_clear(out);
    for (size_t i = 0; i < in->count; i++)
        dpp_array_add(out, dpp_array_item(in, i));
    dpp_unlock();
    return DPP_ERR_OK;
}

/* DPPMWare.DppRawGammaInfo and DppDispRawGammaInfo */
typedef struct {
    double bit_count, input_min, input_max, mid, output_min, output_max, point_num;
    double points[16][2];
} raw_gamma;

typedef struct {
    double limit_min, limit_max, input_min, input_max, mid, output_min, output_max, log_min,
        log_max, input_min_ev, input_max_ev, mid_ev;
    double gamma[512];
} disp_gamma;

/* the display form holds the develop form's values of the same names */
EXPORT dpp_err DppMWConvertRawGammaInfoToDisplay(void *handle, uint64_t id, const raw_gamma *in, disp_gamma *out)
{
    dpp_err err = check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    if (!in || !out)
        return DPP_ERR_INVALID_POINTER;
    memset(out, 0, sizeof *out);
    out->input_min = in->input_min;
    out->input_max = in->input_max;
    out->mid = in->mid;
    out->output_min = in->output_min;
    out->output_max = in->output_max;
    return DPP_ERR_OK;
}

/* the display form takes the changed value (DppRawGammaParam), the develop form its values of
 * the same names */
EXPORT dpp_err DppMWConvertRawGammaInfoToDevelop(void *handle, uint64_t id, uint32_t param, double value,
                                                 int32_t link_mid, disp_gamma *io, raw_gamma *out)
{
    double *fields[] = {&io->input_min, &io->input_max, &io->mid, &io->output_min,
                        &io->output_max, &io->input_min_ev, &io->input_max_ev, &io->mid_ev};
    (void)link_mid;
    dpp_err err = check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    if (!io || !out)
        return DPP_ERR_INVALID_POINTER;
    if (param >= sizeof fields / sizeof fields[0])
        return DPP_ERR_INVALID_PARAMETER;
    *fields[param] = value;
    memset(out, 0, sizeof *out);
    out->input_min = io->input_min;
    out->input_max = io->input_max;
    out->mid = io->mid;
    out->output_min = io->output_min;
    out->output_max = io->output_max;
    return DPP_ERR_OK;
}

/* no white balance or picture style is registered beyond an image's own: the lists stay empty */
static dpp_err additional(void *handle, uint64_t id, void *names, void *numbers_array)
{
    dpp_err err = check(handle, id);
    if (err != DPP_ERR_OK)
        return err;
    if (!dpp_array_get(names, &dpp_kind_string_array) || !dpp_array_get(numbers_array, &dpp_kind_number_array))
        return DPP_ERR_INVALID_HANDLE;
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWGetAdditionalWhiteBalanceArray(void *handle, uint64_t id, void *names, void *numbers_array)
{
    return additional(handle, id, names, numbers_array);
}

EXPORT dpp_err DppMWGetAdditionalPictureStyleArray(void *handle, uint64_t id, void *names, void *numbers_array)
{
    return additional(handle, id, names, numbers_array);
}

/* the picture style file's caption is its file name, kept as one step */
EXPORT dpp_err DppMWSetPictureStyleFileEx(void *handle, uint64_t id, int32_t param, const wchar16 *path)
{
    dpp_obj *o;
    uint64_t tid;
    (void)param;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    char *p = u16_to_utf8(path);
    int exists = dpp_file_exists(p);
    free(p);
    if (!exists)
        return DPP_ERR_FILE_NOT_FOUND;
    const wchar16 *name = path;
    for (const wchar16 *c = path; *c; c++)
        if (*c == '/' || *c == '\\')
            name = c + 1;
    dpp_prop caption = {tid, PROP_PICTURE_STYLE_CAPTION, (uint32_t)((u16len(name) + 1) * sizeof(wchar16)),
                        (uint8_t *)name, NULL};
    dpp_lock();
    history *h = get_history(o, tid);
    step s = {0};
    change_value(o, tid, caption.prop, &caption, &s);
    record(h, &s);
    changed(o, tid);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* removes the crop (the crop group of the size properties) and the straightening angle */
EXPORT dpp_err DppMWCropRotateClearCropInfoEx(void *handle, uint64_t id, int32_t param)
{
    dpp_obj *o;
    uint64_t tid;
    (void)param;
    dpp_err err = target(handle, id, &o, &tid);
    if (err != DPP_ERR_OK)
        return err;
    dpp_lock();
    history *h = get_history(o, tid);
    step s = {0};
    for (dpp_prop *p = o->props, *next; p; p = next) {
        next = p->next;
        if ((p->id & ~STATE_BIT) == tid &&
            ((p->prop & 0xFFFFFF00U) == 0x00030100U || p->prop == PROP_ARBITRARY_ANGLE))
            change_value(o, p->id, p->prop, NULL, &s);
    }
    record(h, &s);
    changed(o, tid);
    dpp_unlock();
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWApplySameImageRecipe(void *handle, uint64_t id, uint32_t direction)
{
    if (direction > 1)
        return DPP_ERR_INVALID_PARAMETER;
    return check(handle, id);
}

EXPORT dpp_err DppMWSetupToolPaletteTabSettings(void *handle, uint64_t id, uint32_t tab)
{
    (void)tab;
    return check(handle, id);
}

/* the properties of an image of a thumbnail process are made again: it reports them ready */
EXPORT dpp_err DppMWRecreateProperty(void *handle, uint64_t id)
{
    dpp_obj *o;
    uint64_t tid;
    dpp_err err = target(handle, id, &o, &tid);
    if (err == DPP_ERR_OK && o->kind == &dpp_kind_thumbnail)
        dpp_thumbnail_post_image((dpp_thumbnail *)o, EV_READY_PROPERTY, tid, NULL, NULL);
    return err;
}

/* DppMWCallImageChangedCallbackParam: None, Thumbnail, Preview, AllRequestedImages */
EXPORT dpp_err DppMWCallPropertyChangedCallback(void *handle, void *id_array, uint32_t param)
{
    dpp_obj *o = dpp_get(handle, NULL);
    uint64_t preview_id;
    if (o)
        dpp_preview_target(o, &o, &preview_id);
    dpp_thumbnail *t = o ? dpp_thumbnail_get(o) : NULL;
    dpp_array *ids = dpp_array_get(id_array, &dpp_kind_number64_array);
    if (!t || !ids)
        return DPP_ERR_INVALID_HANDLE;
    if (param > 3)
        return DPP_ERR_INVALID_PARAMETER;
    dpp_lock();
    for (size_t i = 0; i < ids->count; i++) {
        uint64_t id = *(uint64_t *)dpp_array_item(ids, i);
        if (!dpp_thumbnail_image(t, id))
            continue;
        if (param & 1)
            dpp_thumbnail_post_image(t, EV_PROP_CHANGED, id, NULL, NULL);
        if (param & 2)
            dpp_preview_prop_changed(&t->base, id);
    }
    dpp_unlock();
    return DPP_ERR_OK;
}

/* ---------------------------------------------------------------- file recipe scripts */

/* a script of the files it is given, each with its recipe */
EXPORT dpp_err DppMWCreateFileRecipeScript(void **out)
{
    if (!out)
        return DPP_ERR_INVALID_POINTER;
    dpp_script_new("file recipe", out);
    return DPP_ERR_OK;
}

EXPORT dpp_err DppMWAddFileRecipeToFileRecipeScript(void *handle, const wchar16 *path, void *recipe)
{
    dpp_script *s = dpp_script_get(handle, "file recipe");
    dpp_obj *r;
    if (!s || recipe_arg(recipe, &r) != DPP_ERR_OK)
        return DPP_ERR_INVALID_HANDLE;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    dpp_lock();
    dpp_script_add(s, path, NULL, 0, r);
    dpp_unlock();
    return DPP_ERR_OK;
}

/* A batch takes the recipes of a saved file recipe script: each of its files listed there gets
 * that file's recipe. */
EXPORT dpp_err DppMWAdaptFileRecipeScript(void *batch, const wchar16 *path)
{
    dpp_obj *o = dpp_get(batch, NULL);
    dpp_err err;
    if (!o)
        return DPP_ERR_INVALID_HANDLE;
    if (!path)
        return DPP_ERR_INVALID_POINTER;
    dpp_script *recipes = dpp_script_load(path, &err);
    if (!recipes)
        return err;
    if (strcmp(recipes->type, "file recipe") != 0) {
        dpp_release(&recipes->base);
        return DPP_ERR_FILE_FORMAT_UNRECOGNIZED;
    }
    dpp_script *s = o->kind == &dpp_kind_script ? (dpp_script *)o : dpp_batch_script(o);
    dpp_lock();
    for (size_t i = 0; s && i < s->count; i++) {
        for (size_t j = 0; j < recipes->count; j++) {
            if (s->entries[i].src && u16cmp(s->entries[i].src, recipes->entries[j].src) == 0) {
                dpp_prop_remove_id(&s->base, i + 1);
                dpp_props_copy(&s->base, i + 1, &recipes->base, j + 1);
            }
        }
    }
    dpp_unlock();
    dpp_release(&recipes->base);
    return DPP_ERR_OK;
}
