/*
 * Stand-in for the Windows serial port calls of kernel32.dll (QueryDosDeviceA, CreateFileA,
 * Get/SetCommState, SetCommTimeouts, ClearCommBreak, ReadFile, WriteFile, ClearCommError,
 * PurgeComm) that BRILATO.SerialCommunication calls, over POSIX terminals. Mono maps kernel32.dll
 * of that assembly to this library (BRILATO.SerialCommunication.dll.config).
 *
 * The ports come from the environment variable KERNEL32SERIAL_PORTS, "NAME=PATH;NAME=PATH":
 * QueryDosDeviceA lists the NAMEs, CreateFileA("\\.\NAME") opens the terminal at PATH (e.g. a
 * pseudo-terminal). Handles are file descriptors. Failures set errno to the Windows error code,
 * which Mono hands on as the last Win32 error.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_BUSY 170
#define MAXDWORD 0xFFFFFFFFu

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define FILE_READ_DATA 0x1u
#define FILE_WRITE_DATA 0x2u

#define PURGE_TXCLEAR 0x4u
#define PURGE_RXCLEAR 0x8u

#define DCB_BINARY 0x1u
#define DCB_PARITY 0x2u
#define DCB_DTR_SHIFT 4
#define DCB_RTS_SHIFT 12

typedef struct {
    DWORD DCBlength, BaudRate, Flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct {
    DWORD ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
    DWORD WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

typedef struct {
    DWORD Flags, cbInQue, cbOutQue;
} COMSTAT;

/* Per descriptor: the device path it was opened for and its timeouts. */
#define MAX_FD 1024
static struct { int open; char path[256]; COMMTIMEOUTS timeouts; } ports[MAX_FD];

static BOOL fail(DWORD win32error)
{
    errno = (int)win32error;
    return 0;
}

static BOOL fail_errno(void)
{
    switch (errno) {
    case ENOENT: case ENXIO: return fail(ERROR_FILE_NOT_FOUND);
    case EACCES: case EPERM: return fail(ERROR_ACCESS_DENIED);
    case EBADF: return fail(ERROR_INVALID_HANDLE);
    case EINVAL: case ENOTTY: return fail(ERROR_INVALID_PARAMETER);
    case EBUSY: return fail(ERROR_BUSY);
    default: return fail(ERROR_GEN_FAILURE);
    }
}

static int handle_fd(intptr_t h)
{
    int fd = (int)h;
    return (fd >= 0 && fd < MAX_FD && ports[fd].open) ? fd : -1;
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (long long)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* Finds NAME in KERNEL32SERIAL_PORTS and copies its PATH; returns 0 when it is not listed. */
static int lookup_port(const char *name, char *path, size_t size)
{
    const char *setting = getenv("KERNEL32SERIAL_PORTS");
    size_t len = strlen(name);
    while (setting && *setting) {
        const char *end = strchr(setting, ';');
        const char *eq = memchr(setting, '=', end ? (size_t)(end - setting) : strlen(setting));
        if (eq && (size_t)(eq - setting) == len && strncmp(setting, name, len) == 0) {
            size_t plen = end ? (size_t)(end - eq - 1) : strlen(eq + 1);
            if (plen >= size) return 0;
            memcpy(path, eq + 1, plen);
            path[plen] = 0;
            return 1;
        }
        setting = end ? end + 1 : NULL;
    }
    return 0;
}

/* With a NULL name: every listed NAME, each ended by a null, and one more null at the end. */
DWORD QueryDosDeviceA(const char *lpDeviceName, char *lpTargetPath, DWORD ucchMax)
{
    const char *setting = getenv("KERNEL32SERIAL_PORTS");
    DWORD n = 0;
    if (lpDeviceName != NULL) {
        char path[256];
        size_t plen;
        if (!lookup_port(lpDeviceName, path, sizeof path)) return fail(ERROR_FILE_NOT_FOUND);
        plen = strlen(path);
        if (plen + 2 > ucchMax) return fail(ERROR_INSUFFICIENT_BUFFER);
        memcpy(lpTargetPath, path, plen + 1);
        lpTargetPath[plen + 1] = 0;
        return (DWORD)(plen + 2);
    }
    while (setting && *setting) {
        const char *end = strchr(setting, ';');
        const char *eq = memchr(setting, '=', end ? (size_t)(end - setting) : strlen(setting));
        if (eq) {
            size_t len = (size_t)(eq - setting);
            if (n + len + 2 > ucchMax) return fail(ERROR_INSUFFICIENT_BUFFER);
            memcpy(lpTargetPath + n, setting, len);
            n += len;
            lpTargetPath[n++] = 0;
        }
        setting = end ? end + 1 : NULL;
    }
    if (n + 1 > ucchMax) return fail(ERROR_INSUFFICIENT_BUFFER);
    lpTargetPath[n++] = 0;
    return n;
}

/*
 * Opens the port named "\\.\NAME". Ports are opened for exclusive use (share mode 0), so a new
 * open of a device means the program is done with its earlier handle; Mono closes a SafeFileHandle
 * only through its own file layer, which never reaches this library, so the earlier descriptor of
 * the same device is closed here.
 */
intptr_t CreateFileA(const char *lpFileName, DWORD dwDesiredAccess, DWORD dwShareMode, void *lpSecurityAttributes,
                     DWORD dwCreationDisposition, DWORD dwFlagsAndAttributes, void *hTemplateFile)
{
    char path[256];
    const char *name = lpFileName;
    int readable = (dwDesiredAccess & (GENERIC_READ | FILE_READ_DATA)) != 0;
    int writable = (dwDesiredAccess & (GENERIC_WRITE | FILE_WRITE_DATA)) != 0;
    int fd;

    if (strncmp(name, "\\\\.\\", 4) == 0) name += 4;
    if (!lookup_port(name, path, sizeof path)) { fail(ERROR_FILE_NOT_FOUND); return -1; }

    for (fd = 0; fd < MAX_FD; fd++) {
        if (ports[fd].open && strcmp(ports[fd].path, path) == 0) {
            close(fd);
            ports[fd].open = 0;
        }
    }

    fd = open(path, (readable && writable ? O_RDWR : writable ? O_WRONLY : O_RDONLY) | O_NOCTTY | O_NONBLOCK);
    if (fd < 0) { fail_errno(); return -1; }
    if (fd >= MAX_FD) { close(fd); fail(ERROR_GEN_FAILURE); return -1; }

    ports[fd].open = 1;
    strcpy(ports[fd].path, path);
    memset(&ports[fd].timeouts, 0, sizeof ports[fd].timeouts);
    return fd;
}

static const struct { DWORD baud; speed_t speed; } speeds[] = {
    { 110, B110 }, { 300, B300 }, { 600, B600 }, { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 },
    { 9600, B9600 }, { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 }, { 115200, B115200 },
    { 230400, B230400 },
};

BOOL GetCommState(intptr_t hFile, DCB *lpDCB)
{
    int fd = handle_fd(hFile);
    struct termios t;
    speed_t speed;
    size_t i;
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    if (tcgetattr(fd, &t) != 0) return fail_errno();

    memset(lpDCB, 0, sizeof *lpDCB);
    lpDCB->DCBlength = sizeof *lpDCB;
    speed = cfgetospeed(&t);
    for (i = 0; i < sizeof speeds / sizeof speeds[0]; i++)
        if (speeds[i].speed == speed) lpDCB->BaudRate = speeds[i].baud;
    lpDCB->Flags = DCB_BINARY | ((t.c_cflag & PARENB) ? DCB_PARITY : 0);
    switch (t.c_cflag & CSIZE) {
    case CS5: lpDCB->ByteSize = 5; break;
    case CS6: lpDCB->ByteSize = 6; break;
    case CS7: lpDCB->ByteSize = 7; break;
    default: lpDCB->ByteSize = 8; break;
    }
    if (!(t.c_cflag & PARENB)) lpDCB->Parity = 0;
    else if (t.c_cflag & CMSPAR) lpDCB->Parity = (t.c_cflag & PARODD) ? 3 : 4;
    else lpDCB->Parity = (t.c_cflag & PARODD) ? 1 : 2;
    lpDCB->StopBits = (t.c_cflag & CSTOPB) ? 2 : 0;
    return 1;
}

/* Raw mode with the DCB's speed, frame and modem lines; lines a terminal lacks are skipped. */
BOOL SetCommState(intptr_t hFile, DCB *lpDCB)
{
    int fd = handle_fd(hFile);
    struct termios t;
    speed_t speed = 0;
    size_t i;
    DWORD dtr = (lpDCB->Flags >> DCB_DTR_SHIFT) & 3, rts = (lpDCB->Flags >> DCB_RTS_SHIFT) & 3;
    int lines = 0;
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    if (tcgetattr(fd, &t) != 0) return fail_errno();

    for (i = 0; i < sizeof speeds / sizeof speeds[0]; i++)
        if (speeds[i].baud == lpDCB->BaudRate) speed = speeds[i].speed;
    if (speed == 0 || lpDCB->ByteSize < 5 || lpDCB->ByteSize > 8 || lpDCB->Parity > 4 || lpDCB->StopBits > 2
        || (lpDCB->StopBits == 1 && lpDCB->ByteSize != 5) || dtr > 1 || rts > 1)
        return fail(ERROR_INVALID_PARAMETER);

    cfmakeraw(&t);
    cfsetispeed(&t, speed);
    cfsetospeed(&t, speed);
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB | CRTSCTS);
    t.c_cflag |= CLOCAL | CREAD;
    t.c_cflag |= lpDCB->ByteSize == 5 ? CS5 : lpDCB->ByteSize == 6 ? CS6 : lpDCB->ByteSize == 7 ? CS7 : CS8;
    if (lpDCB->Parity != 0) t.c_cflag |= PARENB;
    if (lpDCB->Parity == 1 || lpDCB->Parity == 3) t.c_cflag |= PARODD;
    if (lpDCB->Parity >= 3) t.c_cflag |= CMSPAR;
    if (lpDCB->StopBits != 0) t.c_cflag |= CSTOPB;
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = 0;
    if (tcsetattr(fd, TCSANOW, &t) != 0) return fail_errno();

    lines = TIOCM_DTR;
    if (ioctl(fd, dtr ? TIOCMBIS : TIOCMBIC, &lines) != 0 && errno != ENOTTY && errno != EINVAL) return fail_errno();
    lines = TIOCM_RTS;
    if (ioctl(fd, rts ? TIOCMBIS : TIOCMBIC, &lines) != 0 && errno != ENOTTY && errno != EINVAL) return fail_errno();
    return 1;
}

BOOL SetCommTimeouts(intptr_t hFile, COMMTIMEOUTS *lpCommTimeouts)
{
    int fd = handle_fd(hFile);
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    ports[fd].timeouts = *lpCommTimeouts;
    return 1;
}

BOOL ClearCommBreak(intptr_t hFile)
{
    int fd = handle_fd(hFile);
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    if (ioctl(fd, TIOCCBRK) != 0) return fail_errno();
    return 1;
}

/*
 * Waits for fd to become ready; timeout_ms < 0 waits without limit. Returns 1 ready (or
 * interrupted by a signal, so the caller tries again with the time left), 0 timed out, -1 failed.
 */
static int wait_ready(int fd, short events, long long timeout_ms)
{
    struct pollfd p = { fd, events, 0 };
    int r = poll(&p, 1, timeout_ms < 0 ? -1 : (int)timeout_ms);
    if (r < 0) return errno == EINTR ? 1 : -1;
    return r > 0;
}

/*
 * Reads as the COMMTIMEOUTS say: interval MAXDWORD with both totals 0 returns at once with what
 * has arrived; otherwise up to multiplier * count + constant ms in total (0 and 0: no limit) and
 * up to the interval (if not 0) between two bytes.
 */
BOOL ReadFile(intptr_t hFile, uint8_t *lpBuffer, DWORD nNumberOfBytesToRead, DWORD *lpNumberOfBytesRead, void *lpOverlapped)
{
    int fd = handle_fd(hFile);
    COMMTIMEOUTS to;
    int immediate;
    long long total, deadline, start = now_ms();
    DWORD got = 0;
    *lpNumberOfBytesRead = 0;
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    if (lpOverlapped != NULL) return fail(ERROR_INVALID_PARAMETER);

    to = ports[fd].timeouts;
    immediate = to.ReadIntervalTimeout == MAXDWORD && to.ReadTotalTimeoutMultiplier == 0 && to.ReadTotalTimeoutConstant == 0;
    total = (long long)to.ReadTotalTimeoutMultiplier * nNumberOfBytesToRead + to.ReadTotalTimeoutConstant;
    deadline = total > 0 ? start + total : -1;

    while (got < nNumberOfBytesToRead) {
        ssize_t r = read(fd, lpBuffer + got, nNumberOfBytesToRead - got);
        long long wait = -1;
        int ready;
        if (r > 0) { got += (DWORD)r; continue; }
        /* In raw mode with VMIN and VTIME 0 a terminal reads 0 bytes when nothing has arrived. */
        if (r < 0 && errno != EAGAIN && errno != EINTR) return fail_errno();
        if (immediate) break;
        if (deadline >= 0) { wait = deadline - now_ms(); if (wait <= 0) break; }
        if (got > 0 && to.ReadIntervalTimeout != 0 && to.ReadIntervalTimeout != MAXDWORD
            && (wait < 0 || wait > to.ReadIntervalTimeout))
            wait = to.ReadIntervalTimeout;
        ready = wait_ready(fd, POLLIN, wait);
        if (ready < 0) return fail_errno();
        if (ready == 0) break;
    }
    *lpNumberOfBytesRead = got;
    return 1;
}

/* Writes within multiplier * count + constant ms (0 and 0: no limit); on timeout returns what went out. */
BOOL WriteFile(intptr_t hFile, const uint8_t *lpBuffer, DWORD nNumberOfBytesToWrite, DWORD *lpNumberOfBytesWritten, void *lpOverlapped)
{
    int fd = handle_fd(hFile);
    long long total, deadline;
    DWORD sent = 0;
    *lpNumberOfBytesWritten = 0;
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    if (lpOverlapped != NULL) return fail(ERROR_INVALID_PARAMETER);

    total = (long long)ports[fd].timeouts.WriteTotalTimeoutMultiplier * nNumberOfBytesToWrite
          + ports[fd].timeouts.WriteTotalTimeoutConstant;
    deadline = total > 0 ? now_ms() + total : -1;

    if (nNumberOfBytesToWrite == 0 && write(fd, lpBuffer, 0) < 0) return fail_errno();
    while (sent < nNumberOfBytesToWrite) {
        ssize_t r = write(fd, lpBuffer + sent, nNumberOfBytesToWrite - sent);
        long long wait = -1;
        int ready;
        if (r >= 0) { sent += (DWORD)r; continue; }
        if (errno != EAGAIN && errno != EINTR) return fail_errno();
        if (deadline >= 0) { wait = deadline - now_ms(); if (wait <= 0) break; }
        ready = wait_ready(fd, POLLOUT, wait);
        if (ready < 0) return fail_errno();
        if (ready == 0) break;
    }
    *lpNumberOfBytesWritten = sent;
    return 1;
}

/* Terminals keep no error flags to clear; reports the queued byte counts. */
BOOL ClearCommError(intptr_t hFile, DWORD *lpErrors, COMSTAT *lpStat)
{
    int fd = handle_fd(hFile);
    int in = 0, out = 0;
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    if (ioctl(fd, FIONREAD, &in) != 0 || ioctl(fd, TIOCOUTQ, &out) != 0) return fail_errno();
    if (lpErrors) *lpErrors = 0;
    if (lpStat) { lpStat->Flags = 0; lpStat->cbInQue = (DWORD)in; lpStat->cbOutQue = (DWORD)out; }
    return 1;
}

/* The calls here are synchronous, so there is nothing pending to abort; CLEAR flushes the queues. */
BOOL PurgeComm(intptr_t hFile, DWORD dwFlags)
{
    int fd = handle_fd(hFile);
    int rx = (dwFlags & PURGE_RXCLEAR) != 0, tx = (dwFlags & PURGE_TXCLEAR) != 0;
    if (fd < 0) return fail(ERROR_INVALID_HANDLE);
    if ((rx || tx) && tcflush(fd, rx && tx ? TCIOFLUSH : rx ? TCIFLUSH : TCOFLUSH) != 0) return fail_errno();
    return 1;
}
