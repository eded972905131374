/*
 * Stand-in for the native image engine DppMWare.dll, which can't be had here.
 *
 * This is not the engine: it develops, decodes and composites nothing. It keeps what the library
 * hands it (handles, arrays, streams, property values, scripts) and hands it back, checks its
 * handles, and answers with the engine's status codes (DPP_ERR_* in DPPMWare.cs), so that the
 * managed library Selnevel.Dpp.Dsf can run its own code. Built as libDppMWare.so beside the
 * library, where Mono finds it for DllImport("DppMWare.dll").
 *
 * This header is shared by the stand-in's source files: the object model (handles with a kind,
 * a reference count and property data), UTF-16 string helpers, growable buffers, and the event
 * queue that calls the library's handlers from a thread of its own.
 */
#ifndef DPPMW_STUB_H
#define DPPMW_STUB_H

#include <stddef.h>
#include <stdint.h>
#include <pthread.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint32_t dpp_err;
typedef uint16_t wchar16;

/* status codes, as in DPPMWare.cs */
#define DPP_ERR_OK                   0x00000000U
#define DPP_ERR_INTERNAL_ERROR       0x00000002U
#define DPP_ERR_OPERATION_CANCELLED  0x00000005U
#define DPP_ERR_NOT_SUPPORTED        0x00000007U
#define DPP_ERR_INVALID_SEQUENCE     0x0000000CU
#define DPP_ERR_DATA_NOT_FOUND       0x0000000DU
#define DPP_ERR_FILE_IO_ERROR        0x00000020U
#define DPP_ERR_FILE_NOT_FOUND       0x00000022U
#define DPP_ERR_FILE_OPEN_ERROR      0x00000023U
#define DPP_ERR_FILE_READ_ERROR      0x00000027U
#define DPP_ERR_FILE_WRITE_ERROR     0x00000028U
#define DPP_ERR_FILE_ALREADY_EXISTS  0x0000002BU
#define DPP_ERR_FILE_FORMAT_UNRECOGNIZED 0x0000002CU
#define DPP_ERR_DIR_NOT_FOUND        0x00000040U
#define DPP_ERR_DIR_ENTRY_NOT_FOUND  0x00000042U
#define DPP_ERR_DIR_ENTRY_EXISTS     0x00000043U
#define DPP_ERR_PROPERTIES_UNAVAILABLE 0x00000050U
#define DPP_ERR_INVALID_PARAMETER    0x00000060U
#define DPP_ERR_INVALID_HANDLE       0x00000061U
#define DPP_ERR_INVALID_POINTER      0x00000062U
#define DPP_ERR_INVALID_INDEX        0x00000063U
#define DPP_ERR_INVALID_LENGTH       0x00000064U
#define DPP_ERR_INVALID_THUMBNAILID  0x00000067U
#define DPP_ERR_STREAM_IO_ERROR      0x000000A0U
#define DPP_ERR_STREAM_NOT_OPEN      0x000000A1U
#define DPP_ERR_STREAM_SEEK_ERROR    0x000000A5U
#define DPP_ERR_STREAM_END_OF_STREAM 0x000000ACU
#define DPP_ERR_INVALID_OBJECT       0x000000D0U

/* DPPMWare.DPP_TRANSFER_BLOCK_SIZE: the declared size of a string property */
#define DPP_TRANSFER_BLOCK_SIZE 512

/* DPPMWare.DppPoint, DppSize and DppRect (a point, then a size), passed by value */
typedef struct {
    int32_t x, y;
} dpp_point;

typedef struct {
    int32_t width, height;
} dpp_size;

typedef struct {
    int32_t x, y, width, height;
} dpp_rect;

/* the library's callbacks (DPPMWare.DppObjectEventHandler, DppBatchProgressCallback) */
typedef uint32_t (*dpp_event_handler)(uint32_t event, void *process, void *ref, void *snapshot,
                                      uint64_t param1, uint64_t param2, void *process_context,
                                      void *task_context);
typedef uint32_t (*dpp_progress_cb)(uint32_t event, const wchar16 *src, const wchar16 *dst,
                                    uint32_t error, uint32_t current, uint32_t count,
                                    uint32_t percent, void *context, int32_t *cancel);

/* ---- growable byte buffer ---- */
typedef struct {
    uint8_t *data;
    size_t len, cap;
} dpp_buf;

void dpp_buf_put(dpp_buf *b, const void *p, size_t n);
void dpp_buf_u32(dpp_buf *b, uint32_t v);
void dpp_buf_u64(dpp_buf *b, uint64_t v);
void dpp_buf_str(dpp_buf *b, const wchar16 *s);
void dpp_buf_free(dpp_buf *b);

/* reading back what dpp_buf wrote; each returns 0 when the data ran out */
typedef struct {
    const uint8_t *p, *end;
} dpp_reader;

int dpp_read(dpp_reader *r, void *p, size_t n);
int dpp_read_u32(dpp_reader *r, uint32_t *v);
int dpp_read_u64(dpp_reader *r, uint64_t *v);
int dpp_read_str(dpp_reader *r, wchar16 **s); /* allocates */

/* ---- UTF-16 strings ---- */
size_t u16len(const wchar16 *s);
wchar16 *u16dup(const wchar16 *s);
int u16cmp(const wchar16 *a, const wchar16 *b);
wchar16 *u16_from_utf8(const char *s);
char *u16_to_utf8(const wchar16 *s);
/* copies s into out (room for cch characters with the terminator); DPP_ERR_INVALID_LENGTH when short */
dpp_err u16_copy_out(const wchar16 *s, wchar16 *out, uint32_t cch);

/* ---- objects ---- */
typedef struct dpp_obj dpp_obj;

typedef struct dpp_kind {
    const char *name;
    void (*destroy)(dpp_obj *o);                      /* frees what the kind added */
    void (*save)(dpp_obj *o, dpp_buf *b);             /* serialises what the kind added */
    int (*load)(dpp_obj *o, dpp_reader *r);           /* reads it back; 0 on bad data */
    /* answers a property that nothing has set (return DPP_ERR_PROPERTIES_UNAVAILABLE if none) */
    dpp_err (*get_prop)(dpp_obj *o, uint64_t id, uint32_t prop, int32_t param, dpp_buf *out);
    /* called after a property was set on the object, with the global lock held */
    void (*prop_set)(dpp_obj *o, uint64_t id, uint32_t prop, const void *old, uint32_t old_size);
} dpp_kind;

typedef struct dpp_prop {
    uint64_t id;      /* thumbnail ID, 0 for the object itself */
    uint32_t prop;    /* property ID */
    uint32_t size;
    uint8_t *data;
    struct dpp_prop *next;
} dpp_prop;

typedef struct dpp_event dpp_event;

struct dpp_obj {
    uint32_t magic;
    const dpp_kind *kind;
    int refs;
    dpp_prop *props;
    uint32_t generation;          /* the enumerated content; a kind bumps it when that changes */
    dpp_event_handler handler;
    void *handler_context;
    dpp_progress_cb progress;
    void *progress_context;
    int cancel;                   /* set by DppMWCancelProcess */
    /* the event thread: delivers queued events to handler, in order */
    pthread_t thread;
    int thread_running, thread_stop, destroy_on_exit;
    pthread_cond_t cond;
    dpp_event *queue_head, *queue_tail;
};

/* the one lock of the stand-in; recursive; never held while a callback of the library runs */
void dpp_lock(void);
void dpp_unlock(void);

/* allocates size bytes (at least sizeof(dpp_obj)), registers the handle with one reference */
void *dpp_new(const dpp_kind *kind, size_t size);
/* the object behind a handle, or NULL when the handle is not a live object of that kind (NULL: any) */
dpp_obj *dpp_get(const void *handle, const dpp_kind *kind);
void dpp_retain(dpp_obj *o);
void dpp_release(dpp_obj *o);

/* property data of an object; (id, prop) is the key */
dpp_prop *dpp_prop_find(dpp_obj *o, uint64_t id, uint32_t prop);
void dpp_prop_put(dpp_obj *o, uint64_t id, uint32_t prop, const void *data, uint32_t size);
void dpp_prop_remove_id(dpp_obj *o, uint64_t id);
void dpp_props_copy(dpp_obj *dst, uint64_t dst_id, dpp_obj *src, uint64_t src_id);
void dpp_props_free(dpp_obj *o);
void dpp_props_save(dpp_obj *o, dpp_buf *b);
int dpp_props_load(dpp_obj *o, dpp_reader *r);

/* event queue: the handler (or progress callback) is called from the object's own thread; an
 * event owns one reference to its ref and snapshot objects, released after the handler returns */
void dpp_post_event(dpp_obj *o, uint32_t event, void *ref, void *snapshot, uint64_t p1, uint64_t p2,
                    void *task_context);
void dpp_post_progress(dpp_obj *o, uint32_t event, const wchar16 *src, const wchar16 *dst,
                       uint32_t error, uint32_t current, uint32_t count, uint32_t percent);
/* runs fn(o, arg) on the object's own thread, after the events queued before it */
void dpp_post_call(dpp_obj *o, void (*fn)(dpp_obj *o, void *arg), void *arg);

/* the generation of one image of a process, for snapshots; set by the kinds that keep images per
 * ID (NULL: the process's own generation) */
extern uint32_t (*dpp_image_generation)(dpp_obj *process, uint64_t id);

/* exports that other source files of the stand-in call too, and DppMWGetPropertySizeWithID, which
 * only they call (not exported) */
dpp_err DppMWCreateProcessSnapshot(void *process, uint64_t id, void **out);
dpp_err DppMWGetPropertySizeWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                   uint32_t *out_type, int32_t *out_size);
dpp_err DppMWGetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                   int32_t size, void *out);
dpp_err DppMWSetPropertyDataWithID(void *ref, uint64_t id, uint32_t prop, int32_t param,
                                   int32_t size, const void *data);

/* ---- arrays (number, number64, string, path, point, AF frame) ---- */
extern const dpp_kind dpp_kind_number_array, dpp_kind_number64_array, dpp_kind_string_array,
    dpp_kind_path_array, dpp_kind_point_array, dpp_kind_afframe_array;

typedef struct {
    dpp_obj base;
    size_t count, cap, item_size;
    uint8_t *items;   /* item_size bytes each; strings are stored as wchar16* */
} dpp_array;

dpp_array *dpp_array_new(const dpp_kind *kind);
dpp_array *dpp_array_get(const void *handle, const dpp_kind *kind);
void dpp_array_add(dpp_array *a, const void *item);
void *dpp_array_item(dpp_array *a, size_t index);
/* string and path arrays: the kinds that hold wchar16* items */
int dpp_array_is_text(const dpp_obj *o);
void dpp_array_add_str(dpp_array *a, const wchar16 *s);
const wchar16 *dpp_array_str(dpp_array *a, size_t index);
void dpp_array_clear(dpp_array *a);

/* ---- streams ---- */
extern const dpp_kind dpp_kind_stream;
dpp_err dpp_stream_write(void *stream_handle, const void *p, size_t n);
/* reads the whole remaining content of a stream into b */
dpp_err dpp_stream_read_all(void *stream_handle, dpp_buf *b);

/* serialises any object into b, and reads such data back into an object of the same kind */
void dpp_serialize(dpp_obj *o, dpp_buf *b);
dpp_err dpp_deserialize(dpp_obj *o, const uint8_t *data, size_t len);
/* reads an object saved to a file (by DppMWSerialize to a file stream) back into o */
dpp_err dpp_load_file(dpp_obj *o, const wchar16 *path);

/* ---- recipes: a property set, handed between images ---- */
extern const dpp_kind dpp_kind_recipe;

/* ---- editing (recipe.c): an image's recipe, its undo and redo, revert and commit ---- */
/* whether a property ID is one of an image's recipe */
int dpp_is_recipe_prop(uint32_t prop);
/* a kind's prop_set hook calls this after a property of (o, id) was set (lock held): the edit
 * history of (o, id) records the change */
void dpp_edit_prop_set(dpp_obj *o, uint64_t id, uint32_t prop, const void *old, uint32_t old_size);
/* drops the edit histories of an object that is destroyed */
void dpp_edit_forget(dpp_obj *o);
/* gives dst (ID 0) the recipe of (src, src_id), and its recipes when opened and last saved */
void dpp_edit_copy(dpp_obj *dst, dpp_obj *src, uint64_t src_id);

/* ---- previews (preview.c): one image of a thumbnail process, developed to screen ---- */
extern const dpp_kind dpp_kind_preview;
/* when o is a preview: the object and ID whose recipe it shows (its thumbnail process and image,
 * or itself and 0 for a copy that keeps its own) and 1; otherwise 0 */
int dpp_preview_target(dpp_obj *o, dpp_obj **target, uint64_t *id);
/* the previews of an image hear that its properties changed (call with the lock held or not) */
void dpp_preview_prop_changed(dpp_obj *thumb, uint64_t id);

/* ---- tool processes (tools.c): the RAW burst mode and focus stacking tools' previews ---- */
/* when o is a tool process: the thumbnail process and ID of the image it was made for, and 1;
 * otherwise 0. A tool process keeps a recipe of its own, with an edit history, as a preview copy */
int dpp_tool_process_source(dpp_obj *o, dpp_obj **thumb, uint64_t *id);


/* ---- thumbnail processes (thumbnail.c): the images of a folder, a collection or a script ---- */
extern const dpp_kind dpp_kind_thumbnail;

/* DPPMWare.cs, object events */
#define EV_LIST_CHANGED   0x00
#define EV_READY_IMAGE    0x01
#define EV_LIST_DELETED   0x02
#define EV_LIST_COMPLETED 0x03
#define EV_IMAGE_CHANGED  0x04
#define EV_PROP_CHANGED   0x05
#define EV_LIST_ADDED     0x06
#define EV_LIST_RENAMED   0x07
#define EV_BATCH_PROGRESS 0x0A
#define EV_BATCH_COMPLETED 0x0B
#define EV_READY_PROPERTY 0x0C
#define EV_PREVIEW_SETUP  0x0D

/* DPPMWare.DppPathAttribute */
#define PATH_FOLDER     0
#define PATH_COLLECTION 1

typedef struct {
    uint64_t id;
    wchar16 *path;
    uint32_t type;        /* DPPMWare.DppFileExtensionType */
    uint32_t generation;  /* of the image; snapshots of this ID compare it */
    uint64_t pair;        /* the ID of its RAW or JPEG partner (same name, other type), 0 if none */
} dpp_image;

typedef struct {
    dpp_obj base;
    wchar16 *path;        /* the folder, collection name or script path it was created for */
    uint32_t attribute;   /* DPPMWare.DppPathAttribute */
    dpp_image *images;
    size_t count, cap;
    uint64_t next_id;
    int enumerated;
    uint64_t pinned, candidate;
    uint32_t focus, region_start, region_end;
} dpp_thumbnail;

dpp_thumbnail *dpp_thumbnail_get(const void *handle);
/* DPP_ERR_OK when the handle is a thumbnail process that has an image of that ID */
dpp_err dpp_thumbnail_check(const void *handle, uint64_t id);
/* the image with that ID, NULL when the process has none (call with the lock held) */
dpp_image *dpp_thumbnail_image(dpp_thumbnail *t, uint64_t id);
/* adds a file to the list; returns its new ID (call with the lock held) */
uint64_t dpp_thumbnail_add(dpp_thumbnail *t, const wchar16 *path);
/* a snapshot of the process (id 0) or of one image, owned by the caller */
void *dpp_thumbnail_snapshot(dpp_thumbnail *t, uint64_t id);
/* posts a list event (changed, completed, added, deleted, renamed) carrying these IDs */
void dpp_thumbnail_post_list(dpp_thumbnail *t, uint32_t event, const uint64_t *ids, size_t n);
/* posts an event about one image (ready image, image changed, ready property ...) */
void dpp_thumbnail_post_image(dpp_thumbnail *t, uint32_t event, uint64_t id, void *ref,
                              void *task_context);

/* The paths a thumbnail process lists for a path attribute other than a folder. The source file
 * that keeps collections, or a kind of script, registers a lister for its attributes (from a
 * function marked __attribute__((constructor))). A lister fills paths (a path array) and returns
 * a status. */
typedef dpp_err (*dpp_lister)(const wchar16 *path, uint32_t attribute, dpp_array *paths);
void dpp_register_lister(uint32_t attribute, dpp_lister lister);
/* the paths a thumbnail process of that path and attribute would list (a folder's image files,
 * or what the lister of the attribute gives); DPP_ERR_NOT_SUPPORTED when no lister is registered */
dpp_err dpp_thumbnail_list(const wchar16 *path, uint32_t attribute, dpp_array *paths);

/* ---- engine images (images.c): a size and RGB samples, blank unless made from data ---- */
extern const dpp_kind dpp_kind_image_object;
/* a new blank image of that size, with one reference */
void *dpp_image_object_new(uint32_t width, uint32_t height);

/* ---- scripts (script.c): a list of files with their destinations and recipes ---- */
extern const dpp_kind dpp_kind_script;

typedef struct {
    wchar16 *src, *dst;
    uint32_t type;        /* the destination image type, or what the script kind keeps there */
} dpp_entry;

typedef struct {
    dpp_obj base;
    char type[32];        /* what script: "batch", "rename", "print" ... */
    dpp_entry *entries;
    size_t count, cap;
} dpp_script;

/* a new script of that type; scripts keep their properties (id 0) and, per entry, the recipe of
 * that entry under ID index + 1 */
dpp_script *dpp_script_new(const char *type, void **out);
dpp_script *dpp_script_get(const void *handle, const char *type);
/* adds an entry, copying the recipe's properties when one is given (call with the lock held) */
size_t dpp_script_add(dpp_script *s, const wchar16 *src, const wchar16 *dst, uint32_t type,
                      dpp_obj *recipe);
/* the script a batch process runs (batch.c), NULL for any other object */
dpp_script *dpp_batch_script(dpp_obj *o);
/* reads a script saved to a file (any type); NULL on failure with *err set */
dpp_script *dpp_script_load(const wchar16 *path, dpp_err *err);

/* ---- files ---- */
/* the file type of a path by its extension (DPPMWare.DppFileExtensionType), 0 when unsupported */
uint32_t dpp_file_type(const char *utf8_path);
int dpp_file_exists(const char *utf8_path);
/* the pixel size of an image file: what the header of a JPEG (its SOFn) or a TIFF-based file (its
 * IFD0) says, otherwise a nominal size */
dpp_size dpp_file_image_size(const char *utf8_path);
/* the camera model the IFD0 of a TIFF-based file or of a JPEG's Exif names, "" when none */
void dpp_file_model(const char *utf8_path, char model[64]);
/* creates a folder and its parents */
int dpp_mkdirs(const char *utf8_path);
/* moves a file that a rename names (batch.c); done already when only the new path is there */
dpp_err dpp_move_file(const wchar16 *from, const wchar16 *to);

#endif
