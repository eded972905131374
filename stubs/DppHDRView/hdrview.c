/*
 * Stand-in for the HDR display view DppHDRView.dll, which can't be had here. The library loads it
 * by its path beside the library (LoadLibrary, GetProcAddress: see stubs/kernel32); the build puts
 * this stand-in there under that name.
 *
 * It is not a renderer: it draws nothing and answers that no display here is HDR capable. It
 * keeps the objects it hands out (factories, controllers with their overlay render, brushes, text
 * formats, bitmaps), checks the handles it is given, and answers 0 (success) or 1 (an error: a
 * handle it did not hand out, or one of another kind, or a missing argument), the codes the
 * library's wrappers expect, or NOT_FOUND for a bitmap from a path that names no file. Render
 * calls the overlay callback set on the controller's overlay render, as a renderer asks its
 * caller to draw the overlay.
 */
#include <iconv.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16;
typedef uint32_t result;

#define OK 0U
#define ERROR 1U
#define NOT_FOUND 0x22U /* DPP_ERR_FILE_NOT_FOUND, as the engine stand-in answers a missing file */

/* the structures of the library's signatures (DPPMWare.DppPoint, DppRect, DppRGB and
 * DppHDRView.DppHDRViewMetaData), passed by value */
typedef struct { int32_t x, y; } DppPoint;
typedef struct { DppPoint point; int32_t width, height; } DppRect;
typedef struct { uint32_t bitsPerSample, r, g, b; } DppRGB;
typedef struct {
    uint16_t red[2], green[2], blue[2], white[2];
    uint32_t maxMasteringLuminance, minMasteringLuminance;
    uint16_t maxContentLightLevel, maxFrameAverageLightLevel;
} DppHDRViewMetaData;

typedef result (*overlay_callback)(void *overlay, void *context);

enum kind { FACTORY = 1, CONTROLLER, OVERLAY, BRUSH, TEXT_FORMAT, BITMAP };

typedef struct object {
    enum kind kind;
    struct object *next;            /* the list of live objects */
    /* a controller */
    struct object *overlay;
    void *window;
    /* an overlay render */
    overlay_callback callback;
    void *context;
} object;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static object *g_objects;

static object *add(enum kind kind)
{
    object *o = calloc(1, sizeof *o);
    o->kind = kind;
    pthread_mutex_lock(&g_lock);
    o->next = g_objects;
    g_objects = o;
    pthread_mutex_unlock(&g_lock);
    return o;
}

/* the live object behind a handle, when it is of that kind (call with the lock held) */
static object *find(const void *handle, enum kind kind)
{
    for (object *o = g_objects; o; o = o->next)
        if (o == handle)
            return o->kind == kind ? o : NULL;
    return NULL;
}

static int valid(const void *handle, enum kind kind)
{
    pthread_mutex_lock(&g_lock);
    int found = find(handle, kind) != NULL;
    pthread_mutex_unlock(&g_lock);
    return found;
}

/* a new object of that kind made by the factory; args: whether the other arguments are right */
static result make(const void *factory, int args, enum kind kind, void **out)
{
    if (!out)
        return ERROR;
    *out = NULL;
    if (!args || !valid(factory, FACTORY))
        return ERROR;
    *out = add(kind);
    return OK;
}

static void unlink_object(object *o)
{
    for (object **p = &g_objects; *p; p = &(*p)->next)
        if (*p == o) {
            *p = o->next;
            break;
        }
}

static result release(void *handle, enum kind kind)
{
    pthread_mutex_lock(&g_lock);
    object *o = find(handle, kind);
    if (o) {
        unlink_object(o);
        if (o->overlay) {
            unlink_object(o->overlay);
            free(o->overlay);
        }
        free(o);
    }
    pthread_mutex_unlock(&g_lock);
    return o ? OK : ERROR;
}

/* whether a path (UTF-16) names a file */
static int file_exists(const wchar16 *path)
{
    char utf8[4096], *in = (char *)path, *o = utf8;
    size_t in_left = 0, out_left = sizeof utf8 - 1;
    struct stat st;
    while (path[in_left / 2])
        in_left += 2;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    size_t done = iconv(cd, &in, &in_left, &o, &out_left);
    iconv_close(cd);
    *o = 0;
    return done != (size_t)-1 && stat(utf8, &st) == 0 && S_ISREG(st.st_mode);
}

/* ---- factory ---- */

EXPORT result DppHDRViewFactory_Create(void **out)
{
    if (!out)
        return ERROR;
    *out = add(FACTORY);
    return OK;
}

EXPORT result DppHDRViewFactory_Release(void *factory)
{
    return release(factory, FACTORY);
}

EXPORT result DppHDRViewFactory_CreateController(void *factory, void **out)
{
    result r = make(factory, 1, CONTROLLER, out);
    if (r == OK)
        ((object *)*out)->overlay = add(OVERLAY);
    return r;
}

EXPORT result DppHDRViewFactory_CreateTextFormat(void *factory, const wchar16 *font, float size,
                                                 const wchar16 *locale, void **out)
{
    (void)locale;
    return make(factory, font && size > 0, TEXT_FORMAT, out);
}

EXPORT result DppHDRViewFactory_CreateSolidColorBrushForOverlayRender(void *factory, void *overlay,
                                                                      DppRGB color, void **out)
{
    (void)color;
    return make(factory, valid(overlay, OVERLAY), BRUSH, out);
}

EXPORT result DppHDRViewFactory_CreateBitmapFromFileForOverlayRender(void *factory, void *overlay,
                                                                     const wchar16 *path, void **out)
{
    result r = make(factory, valid(overlay, OVERLAY) && path && *path, BITMAP, out);
    if (r == OK && !file_exists(path)) {
        release(*out, BITMAP);
        *out = NULL;
        return NOT_FOUND;
    }
    return r;
}

EXPORT result DppHDRViewFactory_CreateBitmapFromHBitmapForOverlayRender(void *factory, void *overlay,
                                                                        void *bitmap, void **out)
{
    return make(factory, valid(overlay, OVERLAY) && bitmap, BITMAP, out);
}

/* no display here is HDR capable */
EXPORT result DppHDRViewFactory_IsHDRSupported(void *factory, void *window, uint32_t param,
                                               int32_t *supported)
{
    (void)window, (void)param;
    if (!supported)
        return ERROR;
    *supported = 0;
    return valid(factory, FACTORY) ? OK : ERROR;
}

/* ---- controller ---- */

EXPORT result DppHDRViewController_Release(void *controller)
{
    return release(controller, CONTROLLER);
}

EXPORT result DppHDRViewController_Initialize(void *controller, void *window, uint32_t param)
{
    (void)param;
    pthread_mutex_lock(&g_lock);
    object *c = find(controller, CONTROLLER);
    if (c && window)
        c->window = window;
    pthread_mutex_unlock(&g_lock);
    return c && window ? OK : ERROR;
}

EXPORT result DppHDRViewController_Terminate(void *controller)
{
    pthread_mutex_lock(&g_lock);
    object *c = find(controller, CONTROLLER);
    if (c)
        c->window = NULL;
    pthread_mutex_unlock(&g_lock);
    return c ? OK : ERROR;
}

/* draws nothing; an initialized controller asks its overlay callback to draw the overlay */
EXPORT result DppHDRViewController_Render(void *controller)
{
    overlay_callback callback = NULL;
    void *overlay = NULL, *context = NULL;
    pthread_mutex_lock(&g_lock);
    object *c = find(controller, CONTROLLER);
    int ready = c && c->window;
    if (ready) {
        overlay = c->overlay;
        callback = c->overlay->callback;
        context = c->overlay->context;
    }
    pthread_mutex_unlock(&g_lock);
    if (!ready)
        return ERROR;
    return callback ? callback(overlay, context) : OK;
}

EXPORT result DppHDRViewController_NotifyViewMoved(void *controller)
{
    return valid(controller, CONTROLLER) ? OK : ERROR;
}

EXPORT result DppHDRViewController_NotifyViewSizeChanged(void *controller)
{
    return valid(controller, CONTROLLER) ? OK : ERROR;
}

EXPORT result DppHDRViewController_SetMetaData(void *controller, DppHDRViewMetaData data)
{
    (void)data;
    return valid(controller, CONTROLLER) ? OK : ERROR;
}

/* image: an engine image, or none */
EXPORT result DppHDRViewController_SetImageData(void *controller, void *image, DppPoint location)
{
    (void)image, (void)location;
    return valid(controller, CONTROLLER) ? OK : ERROR;
}

EXPORT result DppHDRViewController_SetBackgroundColor(void *controller, DppRGB color)
{
    (void)color;
    return valid(controller, CONTROLLER) ? OK : ERROR;
}

EXPORT result DppHDRViewController_GetOverlayRender(void *controller, void **out)
{
    if (!out)
        return ERROR;
    pthread_mutex_lock(&g_lock);
    object *c = find(controller, CONTROLLER);
    *out = c ? c->overlay : NULL;
    pthread_mutex_unlock(&g_lock);
    return c ? OK : ERROR;
}

/* ---- overlay render ---- */

EXPORT result DppHDRViewOverlayRender_SetCallback(void *overlay, overlay_callback callback,
                                                  void *context)
{
    pthread_mutex_lock(&g_lock);
    object *o = find(overlay, OVERLAY);
    if (o) {
        o->callback = callback;
        o->context = context;
    }
    pthread_mutex_unlock(&g_lock);
    return o ? OK : ERROR;
}

static result draw(const void *overlay, const void *item, enum kind kind)
{
    return valid(overlay, OVERLAY) && valid(item, kind) ? OK : ERROR;
}

EXPORT result DppHDRViewOverlayRender_DrawText(void *overlay, const wchar16 *text, DppRect rect,
                                               void *format, void *brush)
{
    (void)rect;
    return text && valid(format, TEXT_FORMAT) ? draw(overlay, brush, BRUSH) : ERROR;
}

EXPORT result DppHDRViewOverlayRender_DrawLine(void *overlay, DppPoint from, DppPoint to, void *brush,
                                               float width, void *style)
{
    (void)from, (void)to, (void)width, (void)style;
    return draw(overlay, brush, BRUSH);
}

EXPORT result DppHDRViewOverlayRender_DrawRectangle(void *overlay, DppRect rect, void *brush,
                                                    float width, void *style)
{
    (void)rect, (void)width, (void)style;
    return draw(overlay, brush, BRUSH);
}

EXPORT result DppHDRViewOverlayRender_DrawEllipse(void *overlay, DppPoint center, float radius,
                                                  void *brush, float width, void *style)
{
    (void)center, (void)radius, (void)width, (void)style;
    return draw(overlay, brush, BRUSH);
}

EXPORT result DppHDRViewOverlayRender_DrawBitmap(void *overlay, void *bitmap, DppRect rect)
{
    (void)rect;
    return draw(overlay, bitmap, BITMAP);
}

/* ---- brushes, text formats, bitmaps ---- */

EXPORT result DppHDRViewBrush_Release(void *brush)
{
    return release(brush, BRUSH);
}

EXPORT result DppHDRViewTextFormat_Release(void *format)
{
    return release(format, TEXT_FORMAT);
}

/* DppHDRView.DppHDRViewTextFormat_TextAlignment: Leading .. Justified */
EXPORT result DppHDRViewTextFormat_SetTextAlignment(void *format, int32_t alignment)
{
    return valid(format, TEXT_FORMAT) && alignment >= 0 && alignment <= 3 ? OK : ERROR;
}

/* DppHDRView.DppHDRViewTextFormat_ParagraphAlignment: Near, Far, Center */
EXPORT result DppHDRViewTextFormat_SetParagraphAlignment(void *format, int32_t alignment)
{
    return valid(format, TEXT_FORMAT) && alignment >= 0 && alignment <= 2 ? OK : ERROR;
}

EXPORT result DppHDRViewBitmap_Release(void *bitmap)
{
    return release(bitmap, BITMAP);
}
