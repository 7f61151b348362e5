/*
 * Stand-in for the native metr_770.dll that 004's USB770 calls (the USB serial bus of the
 * ExternalVelvivelSerialBus device): getDeviceCount, getProductId, write, read, flush,
 * disconnect, isConnected. Mono maps metr_770.dll of LanvaVan.dll to this library and its
 * write/read/flush to the metr770_ names here (LanvaVan.dll.config), so they do not stand in
 * for the C library's own read and write.
 *
 * The devices on the bus come from the environment variable METR770_DEVICES, a list of product
 * ids ("770;770"), read at the first call. Each device is a loop-back on the far end of the bus:
 * the bytes written wait in its send buffer until flush sends them, then they can be read back
 * in the order written. Reading with nothing to read answers USB770_TIMEOUT, an index with no
 * device or a disconnected one answers USB770_NOSUCHDEVICE, and a full buffer
 * USB770_TRANSMISSIONERR.
 */
#include <stdlib.h>
#include <string.h>

enum { USB770_OK, USB770_NOSUCHDEVICE, USB770_TIMEOUT, USB770_TRANSMISSIONERR };

#define MAX_DEVICES 8
#define BUFFER 4096

static struct {
    short product;
    int connected;
    char pending[BUFFER];
    int npending;
    char received[BUFFER];
    int head, tail;
} bus[MAX_DEVICES];
static int count = -1;

static void attach(void)
{
    const char *setting = getenv("METR770_DEVICES");
    if (count >= 0) return;
    count = 0;
    while (setting && *setting && count < MAX_DEVICES) {
        bus[count].product = (short)atoi(setting);
        bus[count].connected = 1;
        count++;
        setting = strchr(setting, ';');
        if (setting) setting++;
    }
}

static int known(int device)
{
    attach();
    return device >= 0 && device < count && bus[device].connected;
}

int getDeviceCount(void)
{
    attach();
    return count;
}

int getProductId(int device, short *productId)
{
    if (!known(device)) return USB770_NOSUCHDEVICE;
    *productId = bus[device].product;
    return USB770_OK;
}

int metr770_write(int device, char b)
{
    if (!known(device)) return USB770_NOSUCHDEVICE;
    if (bus[device].npending >= BUFFER) return USB770_TRANSMISSIONERR;
    bus[device].pending[bus[device].npending++] = b;
    return USB770_OK;
}

int metr770_flush(int device)
{
    if (!known(device)) return USB770_NOSUCHDEVICE;
    if (bus[device].tail + bus[device].npending > BUFFER) {
        memmove(bus[device].received, bus[device].received + bus[device].head, (size_t)(bus[device].tail - bus[device].head));
        bus[device].tail -= bus[device].head;
        bus[device].head = 0;
    }
    if (bus[device].tail + bus[device].npending > BUFFER) return USB770_TRANSMISSIONERR;
    memcpy(bus[device].received + bus[device].tail, bus[device].pending, (size_t)bus[device].npending);
    bus[device].tail += bus[device].npending;
    bus[device].npending = 0;
    return USB770_OK;
}

int metr770_read(int device, char *b)
{
    if (!known(device)) return USB770_NOSUCHDEVICE;
    if (bus[device].head == bus[device].tail) return USB770_TIMEOUT;
    *b = bus[device].received[bus[device].head++];
    return USB770_OK;
}

void disconnect(int device)
{
    if (known(device)) bus[device].connected = 0;
}

int isConnected(int device)
{
    return known(device);
}
