/*
 * Stand-in for the two kernel32 functions that MessageTimeStamp imports,
 * QueryPerformanceCounter and QueryPerformanceFrequency, on systems without
 * kernel32 (Mono on Linux). The counter is the monotonic clock in nanoseconds.
 * The build compiles it into libkernel32.so beside IOMonitorMessage.dll, and
 * IOMonitorMessage.dll.config maps kernel32.dll to it; Windows keeps kernel32.
 */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *lpPerformanceCount)
{
    struct timespec now;

    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *lpPerformanceCount = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *lpFrequency)
{
    *lpFrequency = 1000000000;
    return 1;
}
