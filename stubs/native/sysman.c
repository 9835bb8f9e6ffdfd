/*
 * The level-zero loader with its sysman part (ze_loader.dll, found in the driver-store folder):
 * one driver with the one GPU, its PCI link, three engines, a power domain, a frequency domain, a
 * temperature sensor and a memory module. Telemetry is computed from the machine clock (seconds
 * since boot): the render load follows a slow wave, and activity, energy, frequency, throttle
 * time, temperature and memory counters follow from it, so successive reads differ and every
 * process sees the same values. Struct layouts are those the code's declarations marshal.
 */
#define _GNU_SOURCE
#include "host.h"
#include <stdio.h>
#include <math.h>
#include <string.h>

#define ZE_RESULT_SUCCESS 0
#define ZE_RESULT_ERROR_UNINITIALIZED 0x78000001
#define ZE_RESULT_ERROR_INVALID_NULL_HANDLE 0x78000005
#define ZE_RESULT_ERROR_INVALID_NULL_POINTER 0x78000007

typedef struct
{
    uint32_t stype;
    void *pNext;
    uint32_t deviceType, vendorId, deviceId, flags, subDeviceId, coreClockRate;
    uint64_t maxMemAllocSize;
    uint32_t maxHardwareContexts, maxCommandQueuePriority, numThreadsPerEU, physicalEUSimdWidth;
    uint32_t numEUsPerSubslice, numSubslicesPerSlice, numSlices;
    uint64_t timerResolution;
    uint32_t timestampValidBits, kernelTimestampValidBits;
    uint8_t uuid[16];
    char name[256];
} DeviceProperties;
typedef struct { int32_t gen, width; int64_t maxBandwidth; } PciSpeed;
typedef struct { uint32_t stype; void *pNext; uint32_t domain, bus, device, function; PciSpeed maxSpeed; uint8_t haveBandwidthCounters, havePacketCounters, haveReplayCounters; } PciProperties;
typedef struct { uint32_t stype; void *pNext; uint32_t status, qualityIssues, stabilityIssues; PciSpeed speed; } PciState;
typedef struct { uint64_t readCounter, writeCounter, maxBandwidth, timeStamp; } MemBandwidth;
typedef struct { uint32_t stype; void *pNext; uint32_t type; uint8_t onSubdevice; uint32_t subDeviceId, location; uint64_t physicalSize; int32_t busWidth, numChannels; } MemProperties;
typedef struct { uint32_t stype; void *pNext; uint32_t health; uint64_t free, size; } MemState;
#pragma pack(push, 1)
typedef struct { uint32_t stype; void *pNext; uint32_t type; uint8_t onSubdevice; uint32_t subDeviceId; } EngineProperties;
typedef struct { uint64_t activeTime, timeStamp; } EngineStats;
typedef struct { uint32_t stype; void *pNext; uint8_t onSubDevice; uint32_t subDeviceId; uint8_t canControl, isEnergyThresholdSupported; int32_t defaultLimit, minLimit, maxLimit; } PowerProperties;
typedef struct { uint64_t energy, timeStamp; } EnergyCounter;
typedef struct { uint8_t enabled; int32_t power, interval; } SustainedLimit;
typedef struct { uint8_t enabled; int32_t power; } BurstLimit;
typedef struct { int32_t powerAC, powerDC; } PeakLimit;
typedef struct { uint32_t stype; void *pNext; uint32_t type; uint8_t onSubdevice; uint32_t subDeviceId; uint8_t canControl, isThrottleEventSupported; double min, max; } FreqProperties;
typedef struct { double min, max; } FreqRange;
typedef struct { uint32_t stype; void *pNext; double currentVoltage, request, tdp, efficient, actual; uint32_t throttleReasons; } FreqState;
typedef struct { uint64_t throttleTime, timeStamp; } ThrottleTime;
typedef struct { uint8_t enableLowToHigh, enableHighToLow; double threshold; } TempThreshold;
typedef struct { uint32_t stype; void *pNext; uint8_t enableCritical; TempThreshold threshold1, threshold2; } TempConfig;
typedef struct { uint32_t stype; void *pNext; uint32_t type; uint8_t onSubdevice; uint32_t subdeviceId; double maxTemperature; uint8_t isCriticalTempSupported, isThreshold1Supported, isThreshold2Supported; } TempProperties;
#pragma pack(pop)

/* the handles: addresses of these objects */
static char driver, device, sysman, engines[3], power, freq, temp, memory;
static int initialized;

/* load of each engine (render, media decode, copy): a + b sin(t / p + phase), and its integral */
static const double wave[3][4] = { { 0.35, 0.25, 7, 0 }, { 0.15, 0.10, 13, 1 }, { 0.05, 0.04, 5, 2 } };

static double load(int e, double t)
{
    return wave[e][0] + wave[e][1] * sin(t / wave[e][2] + wave[e][3]);
}

static double load_integral(int e, double t)
{
    const double *w = wave[e];
    return w[0] * t - w[1] * w[2] * (cos(t / w[2] + w[3]) - cos(w[3]));
}

double sim_gpu_temperature(void)
{
    return 38 + 40 * load(0, wh_now());
}

static uint64_t usec(double t)
{
    return (uint64_t)(t * 1e6);
}

static double mhz(double t)
{
    double f = SIM_MIN_MHZ + (SIM_MAX_MHZ - SIM_MIN_MHZ) * (load(0, t) - 0.10) / 0.50;
    return 50.0 * round(f / 50.0);
}

/* the frequency is capped while the render load stays above 0.55: sin(t / 7) > 0.8 */
static double throttled_seconds(double t)
{
    double period = 2 * M_PI * 7, start = 7 * asin(0.8), len = 7 * (M_PI - 2 * asin(0.8));
    double frac = fmod(t, period) - start;
    return floor(t / period) * len + (frac < 0 ? 0 : frac > len ? len : frac);
}

/* the "how many / fill them" convention of every enumeration */
static int enumerate(uint32_t *count, void **out, void *first, int n, size_t stride)
{
    if (!count)
        return ZE_RESULT_ERROR_INVALID_NULL_POINTER;
    if (!*count || !out)
    {
        *count = (uint32_t)n;
        return ZE_RESULT_SUCCESS;
    }
    if (*count > (uint32_t)n)
        *count = (uint32_t)n;
    for (uint32_t i = 0; i < *count; i++)
        out[i] = (char *)first + i * stride;
    return ZE_RESULT_SUCCESS;
}

#define CHECK(h, obj, p) \
    if (!initialized) return ZE_RESULT_ERROR_UNINITIALIZED; \
    if ((h) != (void *)&(obj)) return ZE_RESULT_ERROR_INVALID_NULL_HANDLE; \
    if (!(p)) return ZE_RESULT_ERROR_INVALID_NULL_POINTER

EXPORT int zeInit(int flags)
{
    (void)flags;
    initialized = 1;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zeDriverGet(uint32_t *pCount, void **phDrivers)
{
    if (!initialized)
        return ZE_RESULT_ERROR_UNINITIALIZED;
    return enumerate(pCount, phDrivers, &driver, 1, 0);
}

EXPORT int zeDeviceGet(void *hDriver, uint32_t *pCount, void **phDevices)
{
    CHECK(hDriver, driver, pCount);
    return enumerate(pCount, phDevices, &device, 1, 0);
}

EXPORT int zeDeviceGetProperties(void *hDevice, DeviceProperties *p)
{
    CHECK(hDevice, device, p);
    memset((char *)p + offsetof(DeviceProperties, deviceType), 0, sizeof *p - offsetof(DeviceProperties, deviceType));
    p->deviceType = 1; /* GPU */
    p->vendorId = SIM_VENDOR_ID;
    p->deviceId = SIM_DEVICE_ID;
    p->flags = 1; /* integrated */
    p->coreClockRate = SIM_MAX_MHZ;
    p->maxMemAllocSize = SIM_MEMORY / 4;
    p->maxHardwareContexts = 65536;
    p->maxCommandQueuePriority = 0;
    p->numThreadsPerEU = 7;
    p->physicalEUSimdWidth = 8;
    p->numEUsPerSubslice = SIM_EUS_PER_SUBSLICE;
    p->numSubslicesPerSlice = SIM_SUBSLICES_PER_SLICE;
    p->numSlices = SIM_SLICES;
    p->timerResolution = 83;
    p->timestampValidBits = p->kernelTimestampValidBits = 36;
    memcpy(p->uuid, &sim_luid, sizeof sim_luid);
    p->uuid[8] = SIM_DEVICE_ID & 0xFF;
    p->uuid[9] = SIM_DEVICE_ID >> 8;
    strcpy(p->name, SIM_ADAPTER_NAME);
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanGet(void *hDevice, uint32_t version, void **phSysman)
{
    (void)version;
    CHECK(hDevice, device, phSysman);
    *phSysman = &sysman;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zesDevicePciGetProperties(void *hDevice, PciProperties *p)
{
    CHECK(hDevice, device, p);
    p->domain = 0;
    p->bus = 0;
    p->device = 2;
    p->function = 0;
    p->maxSpeed.gen = 3;
    p->maxSpeed.width = 16;
    p->maxSpeed.maxBandwidth = 16LL * 985 * 1000 * 1000;
    p->haveBandwidthCounters = p->havePacketCounters = p->haveReplayCounters = 0;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zesDevicePciGetState(void *hDevice, PciState *p)
{
    CHECK(hDevice, device, p);
    p->status = 1; /* good */
    p->qualityIssues = p->stabilityIssues = 0;
    p->speed.gen = 3;
    p->speed.width = 16;
    p->speed.maxBandwidth = 16LL * 985 * 1000 * 1000;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanEngineGet(void *hSysman, uint32_t *pCount, void **phEngine)
{
    CHECK(hSysman, sysman, pCount);
    return enumerate(pCount, phEngine, engines, 3, 1);
}

static int engine_index(void *h)
{
    return (char *)h >= engines && (char *)h < engines + 3 ? (int)((char *)h - engines) : -1;
}

EXPORT int zetSysmanEngineGetProperties(void *hEngine, EngineProperties *p)
{
    static const uint32_t types[3] = { 5 /* render */, 6 /* media decode */, 8 /* copy */ };
    int e = engine_index(hEngine);
    CHECK(e < 0 ? NULL : &engines[0], engines[0], p);
    p->type = types[e];
    p->onSubdevice = 0;
    p->subDeviceId = 0;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanEngineGetActivity(void *hEngine, EngineStats *p)
{
    int e = engine_index(hEngine);
    CHECK(e < 0 ? NULL : &engines[0], engines[0], p);
    double t = wh_now();
    p->activeTime = usec(load_integral(e, t));
    p->timeStamp = usec(t);
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanPowerGet(void *hSysman, uint32_t *pCount, void **phPower)
{
    CHECK(hSysman, sysman, pCount);
    return enumerate(pCount, phPower, &power, 1, 0);
}

EXPORT int zetSysmanPowerGetProperties(void *hPower, PowerProperties *p)
{
    CHECK(hPower, power, p);
    p->onSubDevice = 0;
    p->subDeviceId = 0;
    p->canControl = 0;
    p->isEnergyThresholdSupported = 0;
    p->defaultLimit = 15000;
    p->minLimit = 5000;
    p->maxLimit = 25000;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanPowerGetEnergyCounter(void *hPower, EnergyCounter *p)
{
    CHECK(hPower, power, p);
    double t = wh_now();
    p->energy = usec(6.0 * t + 5.0 * load_integral(0, t)); /* microjoules of 6 W + 5 W x render load */
    p->timeStamp = usec(t);
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanPowerGetLimits(void *hPower, SustainedLimit *pSustained, BurstLimit *pBurst, PeakLimit *pPeak)
{
    CHECK(hPower, power, 1);
    if (pSustained)
        *pSustained = (SustainedLimit){ 1, 15000, 28000 };
    if (pBurst)
        *pBurst = (BurstLimit){ 1, 25000 };
    if (pPeak)
        *pPeak = (PeakLimit){ 45000, 45000 };
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanFrequencyGet(void *hSysman, uint32_t *pCount, void **phFrequency)
{
    CHECK(hSysman, sysman, pCount);
    return enumerate(pCount, phFrequency, &freq, 1, 0);
}

EXPORT int zetSysmanFrequencyGetProperties(void *hFrequency, FreqProperties *p)
{
    CHECK(hFrequency, freq, p);
    p->type = 0; /* GPU */
    p->onSubdevice = 0;
    p->subDeviceId = 0;
    p->canControl = 0;
    p->isThrottleEventSupported = 0;
    p->min = SIM_MIN_MHZ;
    p->max = SIM_MAX_MHZ;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanFrequencyGetAvailableClocks(void *hFrequency, uint32_t *pCount, double *phFrequency)
{
    CHECK(hFrequency, freq, pCount);
    uint32_t n = (SIM_MAX_MHZ - SIM_MIN_MHZ) / 50 + 1;
    if (*pCount && phFrequency)
    {
        if (*pCount > n)
            *pCount = n;
        for (uint32_t i = 0; i < *pCount; i++)
            phFrequency[i] = SIM_MIN_MHZ + 50.0 * i;
    }
    else
        *pCount = n;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanFrequencyGetRange(void *hFrequency, FreqRange *p)
{
    CHECK(hFrequency, freq, p);
    p->min = SIM_MIN_MHZ;
    p->max = SIM_MAX_MHZ;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanFrequencyGetState(void *hFrequency, FreqState *p)
{
    CHECK(hFrequency, freq, p);
    double t = wh_now(), f = mhz(t);
    int capped = load(0, t) > 0.55;
    p->actual = capped ? f - 100 : f;
    p->request = f;
    p->tdp = SIM_MAX_MHZ;
    p->efficient = 600;
    p->currentVoltage = 0.65 + 0.4 * (p->actual - SIM_MIN_MHZ) / (SIM_MAX_MHZ - SIM_MIN_MHZ);
    p->throttleReasons = capped ? 1 /* average power cap */ : 0;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanFrequencyGetThrottleTime(void *hFrequency, ThrottleTime *p)
{
    CHECK(hFrequency, freq, p);
    double t = wh_now();
    p->throttleTime = usec(throttled_seconds(t));
    p->timeStamp = usec(t);
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanTemperatureGet(void *hSysman, uint32_t *pCount, void **phTemperature)
{
    CHECK(hSysman, sysman, pCount);
    return enumerate(pCount, phTemperature, &temp, 1, 0);
}

EXPORT int zetSysmanTemperatureGetProperties(void *hTemperature, TempProperties *p)
{
    CHECK(hTemperature, temp, p);
    p->type = 1; /* GPU */
    p->onSubdevice = 0;
    p->subdeviceId = 0;
    p->maxTemperature = 105;
    p->isCriticalTempSupported = 1;
    p->isThreshold1Supported = p->isThreshold2Supported = 0;
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanTemperatureGetConfig(void *hTemperature, TempConfig *p)
{
    CHECK(hTemperature, temp, p);
    p->enableCritical = 1;
    p->threshold1 = p->threshold2 = (TempThreshold){ 0, 0, 0 };
    return ZE_RESULT_SUCCESS;
}

EXPORT int zetSysmanTemperatureGetState(void *hTemperature, double *pTemperature)
{
    CHECK(hTemperature, temp, pTemperature);
    *pTemperature = sim_gpu_temperature();
    return ZE_RESULT_SUCCESS;
}

EXPORT int zesDeviceEnumMemoryModules(void *hDevice, uint32_t *pCount, void **phMemory)
{
    CHECK(hDevice, device, pCount);
    return enumerate(pCount, phMemory, &memory, 1, 0);
}

EXPORT int zesMemoryGetProperties(void *hMemory, MemProperties *p)
{
    CHECK(hMemory, memory, p);
    p->type = 3; /* DDR4 */
    p->onSubdevice = 0;
    p->subDeviceId = 0;
    p->location = 0; /* system memory, shared with the CPU */
    p->physicalSize = SIM_MEMORY;
    p->busWidth = 64;
    p->numChannels = 2;
    return ZE_RESULT_SUCCESS;
}

/* traffic: reads at 1 to 4 GB/s with the media load, writes at half that */
EXPORT int zesMemoryGetBandwidth(void *hMemory, MemBandwidth *p)
{
    CHECK(hMemory, memory, p);
    double t = wh_now(), read = 1e9 * t + 20e9 * load_integral(1, t);
    p->readCounter = (uint64_t)read;
    p->writeCounter = (uint64_t)(read / 2);
    p->maxBandwidth = 2ULL * 8 * 2666 * 1000 * 1000; /* two 64-bit DDR4-2666 channels */
    p->timeStamp = usec(t);
    return ZE_RESULT_SUCCESS;
}

EXPORT int zesMemoryGetState(void *hMemory, MemState *p)
{
    CHECK(hMemory, memory, p);
    p->health = 1; /* ok */
    p->size = SIM_MEMORY;
    p->free = (uint64_t)(SIM_MEMORY * (0.55 - 0.3 * load(0, wh_now())));
    return ZE_RESULT_SUCCESS;
}
