/*
 * Stand-in for kernel32's GetNativeSystemInfo, which Mono's kernel32 mapping lacks: fills the
 * Windows SYSTEM_INFO layout from uname and sysconf. DCAdmin's OSInfo reads the processor
 * architecture from it; DCAdmin.exe.config maps the function here with a <dllmap>.
 */
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <sys/utsname.h>

typedef struct {
    uint16_t wProcessorArchitecture;
    uint16_t wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress;
    void *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors;
    uint32_t dwProcessorType;
    uint32_t dwAllocationGranularity;
    uint16_t wProcessorLevel;
    uint16_t wProcessorRevision;
} SYSTEM_INFO;

void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    struct utsname u;
    long cpus = sysconf(_SC_NPROCESSORS_ONLN);

    memset(info, 0, sizeof *info);
    info->wProcessorArchitecture = 0xFFFF; /* unknown */
    if (uname(&u) == 0) {
        if (strcmp(u.machine, "x86_64") == 0)
            info->wProcessorArchitecture = 9; /* AMD64 */
        else if (u.machine[0] == 'i' && strcmp(u.machine + 2, "86") == 0)
            info->wProcessorArchitecture = 0; /* Intel x86 */
        else if (strcmp(u.machine, "aarch64") == 0)
            info->wProcessorArchitecture = 12; /* ARM64 */
    }
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwAllocationGranularity = info->dwPageSize;
    info->dwNumberOfProcessors = cpus > 0 ? (uint32_t)cpus : 1;
    info->dwActiveProcessorMask = info->dwNumberOfProcessors >= sizeof(uintptr_t) * 8
        ? ~(uintptr_t)0 : ((uintptr_t)1 << info->dwNumberOfProcessors) - 1;
}
