/*
 * Stand-in for the modem-control lines (DTR, RTS and the lines read back) of a serial port, on
 * pseudo-terminals, which Linux gives none: the TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC calls
 * that Mono's System.IO.Ports.SerialPort makes when it opens a port fail there, so it cannot open
 * a pseudo-terminal. Loaded first (LD_PRELOAD) into the process that opens the port, this ioctl
 * keeps the lines of a pseudo-terminal per descriptor (CTS, DSR and CD read as on, as from a
 * device that is attached and ready) and passes every other call to the C library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/sysmacros.h>
#include <sys/stat.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FD 1024
/* The lines a DTE sets; the others are the device's and read as on. */
#define OWN_LINES (TIOCM_DTR | TIOCM_RTS)
#define DEVICE_LINES (TIOCM_CTS | TIOCM_DSR | TIOCM_CD)

static int lines[MAX_FD];

/* Unix 98 pseudo-terminal slaves and masters have the character device majors 128 to 143. */
static int is_pty(int fd)
{
    struct stat st;
    return fd >= 0 && fd < MAX_FD && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 128 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (next == NULL) next = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    int result = next(fd, request, arg);
    if (result == 0 || errno != ENOTTY || !is_pty(fd)) return result;

    int *bits = (int *)arg;
    switch (request) {
    case TIOCMGET: *bits = (lines[fd] & OWN_LINES) | DEVICE_LINES; return 0;
    case TIOCMSET: lines[fd] = *bits & OWN_LINES; return 0;
    case TIOCMBIS: lines[fd] |= *bits & OWN_LINES; return 0;
    case TIOCMBIC: lines[fd] &= ~*bits; return 0;
    default: errno = ENOTTY; return -1;
    }
}
