/*
 * Stand-in for the native image engine DppMWare.dll (see dppmw.h): the debug exports. The debug
 * key/value store lives for the life of the process. Debug output and log lines go where a
 * debugger would see them: nowhere, unless DPPMW_DEBUG_LOG names a file to append them to.
 * The log format texts live in the engine and are not here: the format of each log id is the id
 * itself. The debug console reads command lines ("name arg ...") from the named pipe that
 * DPPMW_DEBUG_CONSOLE names, when set, and runs the command registered under that name with
 * the line's words (argv[0] is the name).
 */
#include "dppmw.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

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

/* DPPMWare.DebugLogLevel */
static const char *const g_levels[] = {"critical", "error", "warn", "log", "trace", "debug"};

EXPORT void DppDebugLog(uint32_t level, const char *message)
{
    char prefix[32];
    if (level < sizeof g_levels / sizeof g_levels[0])
        snprintf(prefix, sizeof prefix, "%s: ", g_levels[level]);
    else
        snprintf(prefix, sizeof prefix, "%u: ", level);
    write_line(prefix, message);
}

/* the format text of a log id (its six digits): the id itself; its length, or -1 when it does not
 * fit in len bytes with the terminator */
EXPORT int DppGetDebugLogFormat(const char *id, char *out, int len)
{
    size_t n = id ? strlen(id) : 0;
    if (!id || !out || len <= 0 || n >= (size_t)len)
        return -1;
    memcpy(out, id, n + 1);
    return (int)n;
}

/* ---- the debug console ---- */

typedef void (*debug_command)(char **argv, int argc);

typedef struct command {
    char *name, *description;
    debug_command callback;
    struct command *next;
} command;

static command *g_commands;
static int g_console_started;

static void run_line(char *line)
{
    char *argv[32];
    char *rest = NULL;
    int argc = 0;
    for (char *word = strtok_r(line, " \t\r\n", &rest); word && argc < 32;
         word = strtok_r(NULL, " \t\r\n", &rest))
        argv[argc++] = word;
    if (argc == 0)
        return;
    debug_command callback = NULL;
    dpp_lock();
    for (command *c = g_commands; c && !callback; c = c->next)   /* the newest first */
        if (strcmp(c->name, argv[0]) == 0)
            callback = c->callback;
    dpp_unlock();
    if (callback)
        callback(argv, argc);
    else
        write_line("unknown command: ", argv[0]);
}

static void *console(void *path)
{
    char line[1024];
    for (;;) {
        FILE *f = fopen(path, "r");   /* waits for a writer */
        if (!f)
            break;
        while (fgets(line, sizeof line, f))
            run_line(line);
        fclose(f);
    }
    free(path);
    return NULL;
}

EXPORT void DppDebugEntryCommand(const char *name, const char *description, debug_command callback)
{
    if (!name || !*name || !callback)
        return;
    const char *path = getenv("DPPMW_DEBUG_CONSOLE");
    struct stat st;
    dpp_lock();
    command *c = calloc(1, sizeof *c);
    c->name = strdup(name);
    c->description = strdup(description ? description : "");
    c->callback = callback;
    c->next = g_commands;
    g_commands = c;
    if (!g_console_started && path && stat(path, &st) == 0 && S_ISFIFO(st.st_mode)) {
        pthread_t thread;
        char *copy = strdup(path);
        if (pthread_create(&thread, NULL, console, copy) == 0) {
            pthread_detach(thread);
            g_console_started = 1;
        } else {
            free(copy);
        }
    }
    dpp_unlock();
}
