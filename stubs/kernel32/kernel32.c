/*
 * Stand-in for the module functions of kernel32.dll that the HDR view loader calls
 * (Selnevel.Dpp.Common.Win32.NativeMethods), which can't be had here. Built as libkernel32.so
 * beside the library, where Mono finds it for DllImport("kernel32.dll"); Mono's own dllmap of
 * kernel32.dll (/etc/mono/config) names only its memory functions.
 *
 * A small working replacement over the system's dynamic loader: LoadLibraryW opens a shared
 * object by its path (dlopen), GetProcAddress looks up an export (dlsym), FreeLibrary closes it
 * (dlclose). As on Windows, each load counts once and a module stays until its last FreeLibrary.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16;

/* UTF-16 to UTF-8 (surrogate pairs joined); NULL without a name */
static char *to_utf8(const wchar16 *s)
{
    size_t n = 0, o = 0;
    if (!s)
        return NULL;
    while (s[n])
        n++;
    char *out = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

/* the module's handle, NULL when it can't be loaded */
EXPORT void *LoadLibraryW(const wchar16 *path)
{
    char *name = to_utf8(path);
    void *module = name && *name ? dlopen(name, RTLD_NOW | RTLD_LOCAL) : NULL;
    free(name);
    return module;
}

EXPORT void *GetProcAddress(void *module, const char *name)
{
    return module && name ? dlsym(module, name) : NULL;
}

/* nonzero on success */
EXPORT int32_t FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
