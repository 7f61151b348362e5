/*
 * Stand-in for the native VelvivelOEMInterface.dll that 004's ExternalVelvivelOEM calls (the
 * maker's dosing units, stirrers, digital IO boxes and sample processors on USB), with the calls
 * the code makes, over a plain model of each device. Mono maps VelvivelOEMInterface.dll of
 * LanvaVan.dll to this library (LanvaVan.dll.config).
 *
 * The attached devices come from the environment variable VELVIVELOEM_DEVICES, read by
 * InitVelvivelOEMInterface: "TYPE:SERIAL[:SIZE[:CODE]];..." with TYPE one of 800 (dosing unit,
 * SIZE its cylinder volume in mL, 10 if left out), 801, 802, 803, 804 (stirrers), 770 (digital
 * IO), 814, 815, 858 (sample processors, SIZE the positions of the rack on it, 12 if left out,
 * CODE the rack's code, 0 if left out).
 *
 * The model: a motion (cock, piston, lift, rack, swing, reset) puts the device into its busy
 * state for MOTION_MS and sets its position at once; Hold freezes the time left, Continue resumes
 * it, Stop ends it. The dosing unit's piston position is given in 1/10000 of its stroke (0 empty,
 * 10000 full); its volume is the volume dosed since the last fill or exchange; dosing more than
 * the cylinder holds refills it through the fill port on the way. The digital IO box has 14
 * output lines and 8 input lines wired back from outputs 1 to 8. A call a device cannot do
 * (another kind's call, a value out of its range, a motion while busy, a take-in beyond the
 * cylinder) answers RET_STAT_nvAction or RET_STAT_argError and pushes the reason on the device's
 * error stack (general error: what was refused, specific error: why); an unknown device index
 * answers RET_STAT_nvDevice.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { RET_STAT_OK, RET_STAT_nvDevice, RET_STAT_commError, RET_STAT_argError, RET_STAT_nvAction,
       RET_STAT_fileNotFound, RET_STAT_corruptConfigData };

enum { DOS_STAT_IDLE, DOS_STAT_FILL, DOS_STAT_EXCHANGE, DOS_STAT_POSITION, DOS_STAT_ZEROADJUST,
       DOS_STAT_ADJUST, DOS_STAT_COCK, DOS_STAT_TOENDDOS, DOS_STAT_DOS, DOS_STAT_PREPAR,
       DOS_STAT_EMPTY, DOS_STAT_BUSY, DOS_STAT_HOLD_FILL, DOS_STAT_HOLD_EXCHANGE,
       DOS_STAT_HOLD_POSITION, DOS_STAT_HOLD_ZEROADJUST, DOS_STAT_HOLD_ADJUST,
       DOS_STAT_HOLD_TOENDDOS, DOS_STAT_HOLD_DOS, DOS_STAT_HOLD_PREPAR, DOS_STAT_HOLD_EMPTY,
       DOS_STAT_TIMEOUT, DOS_STAT_UNDEFINED, CHG_STAT_IDLE, CHG_STAT_INIT, CHG_STAT_HOLD,
       CHG_STAT_TIMEOUT, CHG_STAT_BUSY, STAT_UNDEFINED };

enum kind { DOSING, STIRRER, DIGITAL_IO, SAMPLER };

#define MAX_DEVICES 16
#define MAX_ERRORS 8
#define MAX_TOWERS 2
#define STROKE 10000
#define MOTION_MS 200
#define OUTPUTS 14
#define INPUTS 8

typedef struct {
    char type[16], serial[64];
    enum kind kind;
    int state;           /* the busy state of the motion going on, DOS_STAT_IDLE/CHG_STAT_IDLE if none */
    long long until;     /* when the motion ends (ms) */
    long long left;      /* time left while held, -1 when not held */
    int errors;
    char general[MAX_ERRORS][128], specific[MAX_ERRORS][128];
    /* dosing unit */
    int cylinder;        /* mL */
    double contents;     /* mL in the cylinder */
    int cock;            /* port 1..4 */
    double dosed;        /* mL since the last fill */
    /* stirrer */
    int speed;
    /* digital IO */
    char outputs[OUTPUTS + 1];
    /* sample processor */
    int towers, positions, code;
    int lift[MAX_TOWERS], rack[MAX_TOWERS], stir[MAX_TOWERS], pump[MAX_TOWERS], valve[MAX_TOWERS];
    float angle[MAX_TOWERS];
    int perpump, inject;
} device;

static device devices[MAX_DEVICES];
static int count;

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (long long)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static void copy_out(char *buffer, int size, const char *text)
{
    if (buffer == NULL || size <= 0) return;
    snprintf(buffer, (size_t)size, "%s", text);
}

static int idle_state(device *d)
{
    return d->kind == SAMPLER ? CHG_STAT_IDLE : DOS_STAT_IDLE;
}

static int busy(device *d)
{
    if (d->state == idle_state(d)) return 0;
    if (d->left < 0 && now_ms() >= d->until) {
        d->state = idle_state(d);
        return 0;
    }
    return 1;
}

static int refuse(device *d, int rs, const char *what, const char *why)
{
    if (d->errors < MAX_ERRORS) {
        snprintf(d->general[d->errors], sizeof d->general[0], "%s refused by %s %s", what, d->type, d->serial);
        snprintf(d->specific[d->errors], sizeof d->specific[0], "%s", why);
        d->errors++;
    }
    return rs;
}

static void start_motion(device *d, int state)
{
    d->state = state;
    d->until = now_ms() + MOTION_MS;
    d->left = -1;
}

/* The device at the index, NULL if none; DEVICE, KIND and FREE check index, kind and motion. */
static device *get(int index)
{
    return index >= 0 && index < count ? &devices[index] : NULL;
}

#define DEVICE(index, d) device *d = get(index); if (d == NULL) return RET_STAT_nvDevice
#define KIND(d, k, what) if ((d)->kind != (k)) return refuse(d, RET_STAT_nvAction, what, "not a call for this kind of device")
#define FREE(d, what) if (busy(d)) return refuse(d, RET_STAT_nvAction, what, "device busy")

int InitVelvivelOEMInterface(void)
{
    const char *setting = getenv("VELVIVELOEM_DEVICES");
    count = 0;
    memset(devices, 0, sizeof devices);
    while (setting && *setting && count < MAX_DEVICES) {
        const char *end = strchr(setting, ';');
        size_t len = end ? (size_t)(end - setting) : strlen(setting);
        char entry[128];
        int size = 0, code = 0;
        if (len > 0 && len < sizeof entry) {
            device *d = &devices[count];
            memcpy(entry, setting, len);
            entry[len] = 0;
            if (sscanf(entry, "%15[^:]:%63[^:]:%d:%d", d->type, d->serial, &size, &code) >= 2) {
                if (strcmp(d->type, "800") == 0) d->kind = DOSING;
                else if (strcmp(d->type, "770") == 0) d->kind = DIGITAL_IO;
                else if (strcmp(d->type, "814") == 0 || strcmp(d->type, "815") == 0 || strcmp(d->type, "858") == 0) d->kind = SAMPLER;
                else d->kind = STIRRER;
                d->state = idle_state(d);
                d->left = -1;
                d->cylinder = size > 0 ? size : 10;
                d->cock = 1;
                memset(d->outputs, '0', OUTPUTS);
                d->towers = strcmp(d->type, "815") == 0 ? 2 : 1;
                d->positions = size > 0 ? size : 12;
                d->code = code;
                for (int t = 0; t < MAX_TOWERS; t++) d->rack[t] = 1;
                count++;
            }
        }
        setting = end ? end + 1 : NULL;
    }
    return 1;
}

void Shutdown(void)
{
    count = 0;
}

int GetNumberOfDevices(void)
{
    return count;
}

int GetDeviceType(int index, char *type, int size)
{
    DEVICE(index, d);
    copy_out(type, size, d->type);
    return RET_STAT_OK;
}

int GetDeviceSerialNumber(int index, char *serial, int size)
{
    DEVICE(index, d);
    copy_out(serial, size, d->serial);
    return RET_STAT_OK;
}

int ClearErrorStack(int index)
{
    DEVICE(index, d);
    d->errors = 0;
    return RET_STAT_OK;
}

int GetGeneralError(int index, int number, char *text, int size)
{
    DEVICE(index, d);
    if (number < 0 || number >= d->errors) { copy_out(text, size, ""); return RET_STAT_argError; }
    copy_out(text, size, d->general[d->errors - 1 - number]);
    return RET_STAT_OK;
}

int GetSpecificError(int index, int number, char *text, int size)
{
    DEVICE(index, d);
    if (number < 0 || number >= d->errors) { copy_out(text, size, ""); return RET_STAT_argError; }
    copy_out(text, size, d->specific[d->errors - 1 - number]);
    return RET_STAT_OK;
}

int StateOfDevice(int index, int *state)
{
    DEVICE(index, d);
    busy(d);
    *state = d->state;
    if (d->left >= 0 && d->kind == SAMPLER) *state = CHG_STAT_HOLD;
    else if (d->left >= 0) {
        switch (d->state) {
        case DOS_STAT_FILL: *state = DOS_STAT_HOLD_FILL; break;
        case DOS_STAT_EXCHANGE: *state = DOS_STAT_HOLD_EXCHANGE; break;
        case DOS_STAT_TOENDDOS: *state = DOS_STAT_HOLD_TOENDDOS; break;
        case DOS_STAT_DOS: *state = DOS_STAT_HOLD_DOS; break;
        case DOS_STAT_PREPAR: *state = DOS_STAT_HOLD_PREPAR; break;
        case DOS_STAT_EMPTY: *state = DOS_STAT_HOLD_EMPTY; break;
        default: *state = DOS_STAT_HOLD_POSITION; break;
        }
    }
    return RET_STAT_OK;
}

int Stop(int index)
{
    DEVICE(index, d);
    d->state = idle_state(d);
    d->left = -1;
    return RET_STAT_OK;
}

int Hold(int index)
{
    DEVICE(index, d);
    if (!busy(d) || d->left >= 0) return refuse(d, RET_STAT_nvAction, "Hold", "no motion to hold");
    d->left = d->until - now_ms();
    return RET_STAT_OK;
}

int Continue(int index)
{
    DEVICE(index, d);
    if (d->left < 0) return refuse(d, RET_STAT_nvAction, "Continue", "not on hold");
    d->until = now_ms() + d->left;
    d->left = -1;
    return RET_STAT_OK;
}

/* ---- dosing unit ---- */

int GetCylVolume(int index, int *volume)
{
    DEVICE(index, d);
    KIND(d, DOSING, "GetCylVolume");
    *volume = d->cylinder;
    return RET_STAT_OK;
}

int PistonPos(int index, int *position)
{
    DEVICE(index, d);
    KIND(d, DOSING, "PistonPos");
    *position = (int)(d->contents / d->cylinder * STROKE + 0.5);
    return RET_STAT_OK;
}

int Volume(int index, float *volume)
{
    DEVICE(index, d);
    KIND(d, DOSING, "Volume");
    *volume = (float)d->dosed;
    return RET_STAT_OK;
}

int CockPos(int index, int *position)
{
    DEVICE(index, d);
    KIND(d, DOSING, "CockPos");
    *position = d->cock;
    return RET_STAT_OK;
}

static int bad_port(int port)
{
    return port < 1 || port > 4;
}

int DU_Cock(int index, int port, int move, int notOver)
{
    DEVICE(index, d);
    KIND(d, DOSING, "DU_Cock");
    FREE(d, "DU_Cock");
    if (bad_port(port)) return refuse(d, RET_STAT_argError, "DU_Cock", "port out of range 1..4");
    (void)move; (void)notOver;
    d->cock = port;
    start_motion(d, DOS_STAT_COCK);
    return RET_STAT_OK;
}

int DU_ToEnd(int index, float rate)
{
    DEVICE(index, d);
    KIND(d, DOSING, "DU_ToEnd");
    FREE(d, "DU_ToEnd");
    if (rate <= 0) return refuse(d, RET_STAT_argError, "DU_ToEnd", "rate must be positive");
    d->dosed += d->contents;
    d->contents = 0;
    start_motion(d, DOS_STAT_TOENDDOS);
    return RET_STAT_OK;
}

int DU_MakeStep(int index, int fillport, float volume, int direction, float fwdRate, float revRate)
{
    DEVICE(index, d);
    KIND(d, DOSING, "DU_MakeStep");
    FREE(d, "DU_MakeStep");
    if (bad_port(fillport)) return refuse(d, RET_STAT_argError, "DU_MakeStep", "fill port out of range 1..4");
    if (volume < 0 || fwdRate <= 0 || revRate <= 0) return refuse(d, RET_STAT_argError, "DU_MakeStep", "volume or rate out of range");
    if (direction == 0) {
        /* Forward: doses through the cock's port, refilling through the fill port whenever the
           cylinder runs empty. */
        double left = volume;
        while (left > d->contents + 1e-9) {
            left -= d->contents;
            d->dosed += d->contents;
            d->contents = d->cylinder;
        }
        d->contents -= left;
        d->dosed += left;
    } else {
        if (d->contents + volume > d->cylinder + 1e-9) return refuse(d, RET_STAT_nvAction, "DU_MakeStep", "volume exceeds the free cylinder volume");
        d->contents += volume;
        d->dosed -= volume;
    }
    start_motion(d, DOS_STAT_DOS);
    return RET_STAT_OK;
}

static int fill(device *d, const char *what, int port, float rate, int state)
{
    FREE(d, what);
    if (bad_port(port)) return refuse(d, RET_STAT_argError, what, "port out of range 1..4");
    if (rate <= 0) return refuse(d, RET_STAT_argError, what, "rate must be positive");
    d->cock = port;
    d->contents = d->cylinder;
    d->dosed = 0;
    start_motion(d, state);
    return RET_STAT_OK;
}

int DU_Fill(int index, int port, float revRate)
{
    DEVICE(index, d);
    KIND(d, DOSING, "DU_Fill");
    return fill(d, "DU_Fill", port, revRate, DOS_STAT_FILL);
}

int DU_Exchange(int index, int port, float revRate)
{
    DEVICE(index, d);
    KIND(d, DOSING, "DU_Exchange");
    return fill(d, "DU_Exchange", port, revRate, DOS_STAT_EXCHANGE);
}

static int check_ports(device *d, const char *what, int in, float inRate, int out, float outRate, int spec, float specRate)
{
    if (bad_port(in) || bad_port(out) || bad_port(spec)) return refuse(d, RET_STAT_argError, what, "port out of range 1..4");
    if (inRate <= 0 || outRate <= 0 || specRate <= 0) return refuse(d, RET_STAT_argError, what, "rate must be positive");
    return RET_STAT_OK;
}

/* Prepare rinses the tubes and ends with the cylinder filled through the in port. */
int DU_Prep(int index, int inPort, float inVolume, float inRate, int outPort, float outVolume, float outRate,
            int specPort, float specVolume, float specRate)
{
    DEVICE(index, d);
    KIND(d, DOSING, "DU_Prep");
    FREE(d, "DU_Prep");
    int rs = check_ports(d, "DU_Prep", inPort, inRate, outPort, outRate, specPort, specRate);
    if (rs != RET_STAT_OK) return rs;
    (void)inVolume; (void)outVolume; (void)specVolume;
    d->cock = inPort;
    d->contents = d->cylinder;
    d->dosed = 0;
    start_motion(d, DOS_STAT_PREPAR);
    return RET_STAT_OK;
}

/* Empty drains the tubes and the cylinder back through the in port. */
int DU_Empty(int index, int inPort, float inVolume, float inRate, int outPort, float outVolume, float outRate,
             int specPort, float specVolume, float specRate)
{
    DEVICE(index, d);
    KIND(d, DOSING, "DU_Empty");
    FREE(d, "DU_Empty");
    int rs = check_ports(d, "DU_Empty", inPort, inRate, outPort, outRate, specPort, specRate);
    if (rs != RET_STAT_OK) return rs;
    (void)inVolume; (void)outVolume; (void)specVolume;
    d->cock = inPort;
    d->contents = 0;
    start_motion(d, DOS_STAT_EMPTY);
    return RET_STAT_OK;
}

/* ---- stirrer ---- */

int Stirrer(int index, int speed)
{
    DEVICE(index, d);
    KIND(d, STIRRER, "Stirrer");
    if (speed < -15 || speed > 15) return refuse(d, RET_STAT_argError, "Stirrer", "speed out of range -15..15");
    d->speed = speed;
    return RET_STAT_OK;
}

/* ---- digital IO ---- */

int SetDigitalOutputs(int index, const char *bitmap)
{
    DEVICE(index, d);
    KIND(d, DIGITAL_IO, "SetDigitalOutputs");
    if (bitmap == NULL || strlen(bitmap) != OUTPUTS || strspn(bitmap, "01") != OUTPUTS)
        return refuse(d, RET_STAT_argError, "SetDigitalOutputs", "bitmap must be 14 characters 0 or 1");
    memcpy(d->outputs, bitmap, OUTPUTS);
    return RET_STAT_OK;
}

int GetDigitalInputs(int index, char *bitmap, int size)
{
    DEVICE(index, d);
    KIND(d, DIGITAL_IO, "GetDigitalInputs");
    char inputs[INPUTS + 1];
    memcpy(inputs, d->outputs, INPUTS);
    inputs[INPUTS] = 0;
    if (size <= INPUTS) return refuse(d, RET_STAT_argError, "GetDigitalInputs", "buffer too small");
    copy_out(bitmap, size, inputs);
    return RET_STAT_OK;
}

/* ---- sample processor ---- */

#define TOWER(d, tower, what) if ((tower) < 0 || (tower) >= (d)->towers) return refuse(d, RET_STAT_argError, what, "no such tower")
#define MAX_LIFT 235

static const char *config_format = "SampleProcessorConfig type=%15s serial=%63s towers=%d";

int ConfigRead(int index, const char *path)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "ConfigRead");
    FILE *f = fopen(path, "w");
    if (f == NULL) return refuse(d, RET_STAT_fileNotFound, "ConfigRead", "configuration file cannot be written");
    fprintf(f, "SampleProcessorConfig type=%s serial=%s towers=%d\n", d->type, d->serial, d->towers);
    fclose(f);
    return RET_STAT_OK;
}

int ConfigWrite(int index, const char *path)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "ConfigWrite");
    char type[16], serial[64];
    int towers = 0;
    FILE *f = fopen(path, "r");
    if (f == NULL) return refuse(d, RET_STAT_fileNotFound, "ConfigWrite", "configuration file not found");
    int n = fscanf(f, config_format, type, serial, &towers);
    fclose(f);
    if (n != 3 || strcmp(type, d->type) != 0 || towers < 1 || towers > MAX_TOWERS)
        return refuse(d, RET_STAT_corruptConfigData, "ConfigWrite", "configuration is not for this device");
    return RET_STAT_OK;
}

int RackWrite(int index, const char *path)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "RackWrite");
    FILE *f = fopen(path, "r");
    if (f == NULL) return refuse(d, RET_STAT_fileNotFound, "RackWrite", "rack file not found");
    fclose(f);
    return RET_STAT_OK;
}

int RackReset(int index)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "RackReset");
    FREE(d, "RackReset");
    for (int t = 0; t < MAX_TOWERS; t++) { d->lift[t] = 0; d->rack[t] = 1; d->angle[t] = 0; }
    start_motion(d, CHG_STAT_INIT);
    return RET_STAT_OK;
}

int Lift(int index, int tower, int position, int rate)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "Lift");
    TOWER(d, tower, "Lift");
    FREE(d, "Lift");
    if (position < 0 || position > MAX_LIFT) return refuse(d, RET_STAT_argError, "Lift", "position out of the lift's range 0..235 mm");
    if (rate <= 0) return refuse(d, RET_STAT_argError, "Lift", "rate must be positive");
    d->lift[tower] = position;
    start_motion(d, CHG_STAT_BUSY);
    return RET_STAT_OK;
}

int Move(int index, int tower, int position, int shiftRate, int direction, int swingRate)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "Move");
    TOWER(d, tower, "Move");
    FREE(d, "Move");
    if (position < 1 || position > d->positions) return refuse(d, RET_STAT_nvAction, "Move", "no such position on the rack");
    (void)shiftRate; (void)direction; (void)swingRate;
    d->rack[tower] = position;
    start_motion(d, CHG_STAT_BUSY);
    return RET_STAT_OK;
}

int Swing(int index, int tower, float angle, int rate)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "Swing");
    TOWER(d, tower, "Swing");
    FREE(d, "Swing");
    if (angle < -45 || angle > 270) return refuse(d, RET_STAT_argError, "Swing", "angle out of range -45..270");
    (void)rate;
    d->angle[tower] = angle;
    start_motion(d, CHG_STAT_BUSY);
    return RET_STAT_OK;
}

int StirTower(int index, int tower, int rate)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "StirTower");
    TOWER(d, tower, "StirTower");
    if (rate < -15 || rate > 15) return refuse(d, RET_STAT_argError, "StirTower", "speed out of range -15..15");
    d->stir[tower] = rate;
    return RET_STAT_OK;
}

static int two_lines(int value)
{
    return value == 0 || value == 1 || value == 10 || value == 11;
}

int Pump(int index, int tower, int pump)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "Pump");
    TOWER(d, tower, "Pump");
    if (!two_lines(pump)) return refuse(d, RET_STAT_argError, "Pump", "pumps are 00, 01, 10 or 11");
    d->pump[tower] = pump;
    return RET_STAT_OK;
}

int Valve(int index, int tower, int valve)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "Valve");
    TOWER(d, tower, "Valve");
    if (!two_lines(valve)) return refuse(d, RET_STAT_argError, "Valve", "valves are 00, 01, 10 or 11");
    d->valve[tower] = valve;
    return RET_STAT_OK;
}

int PerPump(int index, int speed)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "PerPump");
    if (strcmp(d->type, "858") != 0) return refuse(d, RET_STAT_nvAction, "PerPump", "no peristaltic pump");
    if (speed < -15 || speed > 15) return refuse(d, RET_STAT_argError, "PerPump", "speed out of range -15..15");
    d->perpump = speed;
    return RET_STAT_OK;
}

int Inject(int index, int state)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "Inject");
    if (strcmp(d->type, "858") != 0) return refuse(d, RET_STAT_nvAction, "Inject", "no injection valve");
    if (state < 0 || state > 1) return refuse(d, RET_STAT_argError, "Inject", "valve is 0 (fill) or 1 (inject)");
    d->inject = state;
    return RET_STAT_OK;
}

int LiftPos(int index, int tower, int *position)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "LiftPos");
    TOWER(d, tower, "LiftPos");
    *position = d->lift[tower];
    return RET_STAT_OK;
}

int SwingAngle(int index, int tower, float *angle)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "SwingAngle");
    TOWER(d, tower, "SwingAngle");
    *angle = d->angle[tower];
    return RET_STAT_OK;
}

int RackPos(int index, int tower, int *position)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "RackPos");
    TOWER(d, tower, "RackPos");
    *position = d->rack[tower];
    return RET_STAT_OK;
}

int RackCode(int index, int *code)
{
    DEVICE(index, d);
    KIND(d, SAMPLER, "RackCode");
    *code = d->code;
    return RET_STAT_OK;
}
