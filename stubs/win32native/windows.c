/*
 * Stand-in for the user32 window calls that DCAdmin's -shutdownui (its WinAPIHelper) makes,
 * which Mono has no entry for. Plain model: every process of this machine has one top-level
 * window, whose handle is its process id.
 * - EnumWindows walks the processes under /proc and calls the callback once for each until it
 *   returns 0.
 * - GetWindowThreadProcessId gives the window's process id (and the same number as its thread).
 * - SendMessage with WM_CLOSE asks the process to end (SIGTERM) and returns 0; other messages do
 *   nothing.
 */
#include <ctype.h>
#include <dirent.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

#define WM_CLOSE 0x0010

typedef int32_t (*enum_windows_proc)(intptr_t window, int32_t lParam);

int32_t EnumWindows(enum_windows_proc callback, int32_t lParam)
{
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    if (!proc)
        return 0;
    while ((entry = readdir(proc)) != NULL) {
        if (!isdigit((unsigned char)entry->d_name[0]))
            continue;
        if (callback((intptr_t)atol(entry->d_name), lParam) == 0)
            break;
    }
    closedir(proc);
    return 1;
}

uint32_t GetWindowThreadProcessId(intptr_t window, uint32_t *processId)
{
    char path[32];
    struct stat st;
    snprintf(path, sizeof path, "/proc/%ld", (long)window);
    if (window <= 0 || stat(path, &st) != 0) {
        if (processId)
            *processId = 0;
        return 0;
    }
    if (processId)
        *processId = (uint32_t)window;
    return (uint32_t)window;
}

int32_t SendMessage(int32_t window, uint32_t message, int64_t wParam, int64_t lParam)
{
    if (message == WM_CLOSE && window > 0)
        kill(window, SIGTERM);
    return 0;
}
