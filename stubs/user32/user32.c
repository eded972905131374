/*
 * Stand-in for the window functions of user32.dll that the tethering interface calls
 * (Selnevel.Dpp.Common.Win32.NativeMethods), which can't be had here. Built as libuser32.so
 * beside the library, where Mono finds it for DllImport("user32.dll").
 *
 * It is not a window system. RegisterWindowMessageW hands out one message id per name, the same
 * id for the same name (case-insensitive, as Windows does), within this process; Windows shares
 * them between processes. SendMessageTimeoutW reaches no window, because no other program's
 * window exists here: a message broadcast to every top-level window (HWND_BROADCAST) is sent and
 * nobody replies (result 0); a message to one window fails at once, as for a window that is gone.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t wchar16;

#define HWND_BROADCAST ((intptr_t)0xFFFF)
#define FIRST_REGISTERED_MESSAGE 0xC000U
#define LAST_REGISTERED_MESSAGE 0xFFFFU

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static wchar16 **g_names;   /* g_names[i] is the name of message FIRST_REGISTERED_MESSAGE + i */
static size_t g_count;

static wchar16 lower(wchar16 c)
{
    return (c >= 'A' && c <= 'Z') ? (wchar16)(c + ('a' - 'A')) : c;
}

static int same_name(const wchar16 *a, const wchar16 *b)
{
    for (; *a && lower(*a) == lower(*b); a++, b++)
        ;
    return lower(*a) == lower(*b);
}

/* the message id of the name; 0 for no name or when the ids have run out */
EXPORT uint32_t RegisterWindowMessageW(const wchar16 *name)
{
    uint32_t id = 0;
    size_t i, n;
    if (!name || !*name)
        return 0;
    pthread_mutex_lock(&g_lock);
    for (i = 0; i < g_count && !same_name(g_names[i], name); i++)
        ;
    if (i == g_count && FIRST_REGISTERED_MESSAGE + g_count <= LAST_REGISTERED_MESSAGE) {
        for (n = 0; name[n]; n++)
            ;
        wchar16 *copy = malloc((n + 1) * sizeof *copy);
        for (n = 0; (copy[n] = name[n]) != 0; n++)
            ;
        g_names = realloc(g_names, (g_count + 1) * sizeof *g_names);
        g_names[g_count++] = copy;
    }
    if (i < g_count)
        id = FIRST_REGISTERED_MESSAGE + (uint32_t)i;
    pthread_mutex_unlock(&g_lock);
    return id;
}

EXPORT intptr_t SendMessageTimeoutW(intptr_t window, uint32_t message, uintptr_t wparam,
                                    intptr_t lparam, uint32_t flags, uint32_t timeout,
                                    uintptr_t *result)
{
    (void)message, (void)wparam, (void)lparam, (void)flags, (void)timeout;
    if (result)
        *result = 0;
    return window == HWND_BROADCAST;
}
