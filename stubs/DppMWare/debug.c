/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the debug exports. The debug
 * key/value store lives for the life of the process. Debug output and log lines go where a
 * debugger would see them: nowhere, unless DPPMW_DEBUG_LOG names a file to append them to.
 */
#include "dppmw.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct entry {
    char *name;
    uint32_t key;
    uint8_t rev;
    int len;
    uint8_t *data;
    struct entry *next;
} entry;

static entry *g_store;

static entry *find(const char *name, uint32_t key, uint8_t rev)
{
    for (entry *e = g_store; e; e = e->next)
        if (e->key == key && e->rev == rev && strcmp(e->name, name) == 0)
            return e;
    return NULL;
}

EXPORT void DppDebugSave(const char *name, uint32_t key, uint8_t rev, const void *buf, int len)
{
    if (!name || len < 0 || (len > 0 && !buf))
        return;
    dpp_lock();
    entry *e = find(name, key, rev);
    if (!e) {
        e = calloc(1, sizeof *e);
        e->name = strdup(name);
        e->key = key;
        e->rev = rev;
        e->next = g_store;
        g_store = e;
    }
    free(e->data);
    e->data = malloc(len ? (size_t)len : 1);
    if (len)
        memcpy(e->data, buf, (size_t)len);
    e->len = len;
    dpp_unlock();
}

/* the stored size, or -1 when nothing is stored; with a buffer, copies at most len bytes */
EXPORT int DppDebugLoad(const char *name, uint32_t key, uint8_t rev, void *buf, int len)
{
    int result = -1;
    if (!name)
        return -1;
    dpp_lock();
    entry *e = find(name, key, rev);
    if (e) {
        result = e->len;
        if (buf) {
            if (result > len)
                result = len;
            memcpy(buf, e->data, (size_t)result);
        }
    }
    dpp_unlock();
    return result;
}

static void write_line(const char *prefix, const char *message)
{
    const char *path = getenv("DPPMW_DEBUG_LOG");
    FILE *f;
    if (!path || !*path || !message || !(f = fopen(path, "a")))
        return;
    fprintf(f, "%s%s\n", prefix, message);
    fclose(f);
}

EXPORT void DppDebugOutput(const char *message)
{
    write_line("", message);
}
