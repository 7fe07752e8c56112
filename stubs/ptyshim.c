/*
 * ptyshim: an LD_PRELOAD shim for tests and manual runs, not part of the program.
 * Mono 6.8 opens a System.IO.Ports.SerialPort by setting DTR/RTS with the modem-line ioctls
 * (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC). A pty (the socat pair standing in for the AISG bus)
 * has no modem lines and the kernel answers ENOTTY, so Open() throws. This shim lets exactly
 * those ioctls succeed on such a device (TIOCMGET reports no lines set); every other ioctl is
 * passed through unchanged.
 *
 * Build: gcc -shared -fPIC -O2 -o stubs/libptyshim.so stubs/ptyshim.c -ldl
 * Use:   LD_PRELOAD=$PWD/stubs/libptyshim.so mono App.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long req, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, req);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int r = real(fd, req, arg);
    if (r == -1 && (errno == ENOTTY || errno == EINVAL)) {
        if (req == TIOCMGET) {
            if (arg)
                *(int *)arg = 0;
            errno = 0;
            return 0;
        }
        if (req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC) {
            errno = 0;
            return 0;
        }
    }
    return r;
}
