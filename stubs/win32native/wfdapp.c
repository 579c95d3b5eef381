/*
 * Stand-in for the user32 and kernel32 calls that WiFiDirectApplication makes to talk to
 * its UI program, which Mono has no entry for: FindWindow/PostMessage and the named file mapping
 * and mutex behind CShareMemoryManager.
 * - The top-level windows that exist are the titles listed in WIN32NATIVE_WINDOWS (separated by
 *   ';'); FindWindow returns the 1-based position of the title, or 0.
 * - PostMessage appends "<window title> <message number>" as a line to the file named by
 *   WIN32NATIVE_POSTLOG.
 * - Named mappings and mutexes live in this process; a mapping's memory is zeroed when created.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND 2
#define MAX_OBJECTS 64

typedef struct {
    char name[260];
    int is_mutex;
    size_t size;
    void *memory;
    pthread_mutex_t lock;
} named_object;

static named_object objects[MAX_OBJECTS];
static int object_count;
static pthread_mutex_t table_lock = PTHREAD_MUTEX_INITIALIZER;

/* Handles are 1-based indexes into the table. */
static named_object *lookup(const char *name, int is_mutex)
{
    for (int i = 0; i < object_count; i++)
        if (objects[i].is_mutex == is_mutex && name && strcmp(objects[i].name, name) == 0)
            return &objects[i];
    return NULL;
}

static intptr_t handle_of(named_object *o) { return o ? (intptr_t)(o - objects) + 1 : 0; }

static named_object *object_of(intptr_t h)
{
    return (h >= 1 && h <= object_count) ? &objects[h - 1] : NULL;
}

static named_object *create(const char *name, int is_mutex)
{
    named_object *o;
    if (object_count == MAX_OBJECTS)
        return NULL;
    o = &objects[object_count++];
    snprintf(o->name, sizeof o->name, "%s", name ? name : "");
    o->is_mutex = is_mutex;
    pthread_mutex_init(&o->lock, NULL);
    return o;
}

intptr_t CreateFileMapping(int32_t hFile, void *attributes, int32_t protect, int32_t sizeHigh, int32_t sizeLow, const char *name)
{
    named_object *o;
    pthread_mutex_lock(&table_lock);
    o = lookup(name, 0);
    if (!o && (o = create(name, 0)) != NULL) {
        o->size = (size_t)(uint32_t)sizeLow;
        o->memory = calloc(1, o->size);
    }
    pthread_mutex_unlock(&table_lock);
    return handle_of(o);
}

intptr_t OpenFileMapping(int32_t access, int inherit, const char *name)
{
    named_object *o;
    pthread_mutex_lock(&table_lock);
    o = lookup(name, 0);
    pthread_mutex_unlock(&table_lock);
    if (!o)
        errno = ERROR_FILE_NOT_FOUND;
    return handle_of(o);
}

void *MapViewOfFile(intptr_t mapping, uint32_t access, uint32_t offsetHigh, uint32_t offsetLow, uint32_t bytes)
{
    named_object *o = object_of(mapping);
    if (!o || o->is_mutex || (size_t)offsetLow + bytes > o->size)
        return NULL;
    return (char *)o->memory + offsetLow;
}

int UnmapViewOfFile(void *view) { return view != NULL; }

int CloseHandle(intptr_t handle) { return object_of(handle) != NULL; }

intptr_t CreateMutex(void *attributes, int initialOwner, const char *name)
{
    named_object *o;
    pthread_mutex_lock(&table_lock);
    o = lookup(name, 1);
    if (!o)
        o = create(name, 1);
    pthread_mutex_unlock(&table_lock);
    if (o && initialOwner)
        pthread_mutex_lock(&o->lock);
    return handle_of(o);
}

intptr_t OpenMutex(uint32_t access, int inherit, const char *name)
{
    named_object *o;
    pthread_mutex_lock(&table_lock);
    o = lookup(name, 1);
    pthread_mutex_unlock(&table_lock);
    if (!o)
        errno = ERROR_FILE_NOT_FOUND;
    return handle_of(o);
}

/* WAIT_OBJECT_0 (0) once the mutex is taken; WAIT_FAILED for a bad handle. The timeout is not
   kept: a holder in this process releases it within its own call. */
uint32_t WaitForSingleObject(intptr_t handle, uint64_t milliseconds)
{
    named_object *o = object_of(handle);
    if (!o || !o->is_mutex)
        return 0xFFFFFFFF;
    pthread_mutex_lock(&o->lock);
    return 0;
}

int ReleaseMutex(intptr_t handle)
{
    named_object *o = object_of(handle);
    if (!o || !o->is_mutex)
        return 0;
    return pthread_mutex_unlock(&o->lock) == 0;
}

intptr_t FindWindow(const char *className, const char *windowName)
{
    const char *list = getenv("WIN32NATIVE_WINDOWS");
    intptr_t position = 1;
    size_t length;
    if (!list || !windowName)
        return 0;
    length = strlen(windowName);
    for (const char *p = list; *p; position++) {
        const char *end = strchr(p, ';');
        size_t n = end ? (size_t)(end - p) : strlen(p);
        if (n == length && strncmp(p, windowName, n) == 0)
            return position;
        if (!end)
            break;
        p = end + 1;
    }
    return 0;
}

intptr_t PostMessage(intptr_t window, int32_t message, int32_t wParam, int32_t lParam)
{
    const char *list = getenv("WIN32NATIVE_WINDOWS");
    const char *path = getenv("WIN32NATIVE_POSTLOG");
    const char *p = list;
    FILE *f;
    if (!list || window < 1)
        return 0;
    for (intptr_t i = 1; i < window && p; i++) {
        p = strchr(p, ';');
        if (p)
            p++;
    }
    if (!p || !path || !(f = fopen(path, "a")))
        return 0;
    fprintf(f, "%.*s %d\n", (int)(strchr(p, ';') ? strchr(p, ';') - p : (long)strlen(p)), p, message);
    fclose(f);
    return 1;
}
