/* Test clock for CI: preloaded into every process of the test run, it moves the wall clock
 * (CLOCK_REALTIME) by BRIROLIN_CLOCK_SHIFT seconds. The guide's days turn at 04:00 and the tests
 * speak of today, tonight and tomorrow, so .ci/run sets the shift that puts the run at 10:00. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <time.h>

int clock_gettime(clockid_t id, struct timespec *ts)
{
    static int (*real)(clockid_t, struct timespec *);
    if (!real)
        real = (int (*)(clockid_t, struct timespec *))dlsym(RTLD_NEXT, "clock_gettime");
    int rc = real(id, ts);
    const char *shift = getenv("BRIROLIN_CLOCK_SHIFT");
    if (rc == 0 && shift && (id == CLOCK_REALTIME || id == CLOCK_REALTIME_COARSE))
        ts->tv_sec += atol(shift);
    return rc;
}
