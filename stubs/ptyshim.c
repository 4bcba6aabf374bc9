/*
 * Part of the stand-in for the device (see device.sh): lets Mono's SerialPort open a
 * pseudo-terminal. Mono sets the modem lines as it opens a port (TIOCMGET, TIOCMSET) and takes
 * only EINVAL as the sign of a pseudo-terminal; Linux answers ENOTTY, and Open fails. Loaded with
 * LD_PRELOAD, this ioctl answers those two requests with no lines set where the real call fails
 * with ENOTTY, and passes every other call on unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
