/*
 * The simulated adapter's driver as one of the newer escape generation, chosen by the setting
 * WINHOST_DRIVER=yangra (default: the legacy driver of escape.c). It speaks escape version 1, file
 * version 2, and refuses escapes that carry the legacy interface's versions (2, 1), so the code's
 * legacy detection fails and it takes its newer interface. It answers that interface's version
 * query, the system information escape (major code 106) with the adapter's values (those escape.c
 * gives the legacy driver), the panel's EDID, and the sharpness get/set escape: a set keeps enable
 * and intensity per display in the registry file (Display\<display id> under the adapter's driver
 * key), a get answers them, or the panel's default (off, intensity 50) while nothing is set.
 * Every other escape goes on to escape.c.
 */
#include "host.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define DD_ESC_GET_EDID 5

void edid_answer(uint8_t *args);
#define DD_ESC_GET_VERSION 9
#define DD_ESC_GET_SET_SHARPNESS_FACTOR 15
#define MISC_ESCAPE_MAJOR 106
#define MISC_ESC_GET_SYSTEM_INFO 1
#define SHARPNESS_SET 1

#pragma pack(push, 1)
typedef struct
{
    uint32_t productFamily, platformType, cpuType, deviceId, gtType;
    uint16_t revId;
    WCHAR adapterString[256], chipTypeString[256];
    uint8_t maxSupportedPipes;
    uint32_t minVidMem, maxVidMem, inUseVidMem, systemMemTotal; /* MB */
    uint32_t wddmVersion;
    uint8_t vmsSupport;
    uint32_t featureList;
    uint8_t gopVersion[64]; /* UTF-16 */
    uint8_t isS0ixCapable;
} SystemInfo;
typedef struct
{
    uint32_t escVersion, opcode;
    int32_t targetId;
    uint8_t supported, enable, intensity;
} Sharpness;
#pragma pack(pop)
_Static_assert(sizeof(SystemInfo) == 1137, "MISC_ESC_GET_SYSTEM_INFO_ARGS");
_Static_assert(sizeof(Sharpness) == 15, "DD_ZALSAREL_ESC_GET_SET_SHARPNESS_ARGS");

static int yangra(void)
{
    const char *driver = getenv("WINHOST_DRIVER");
    return driver && strcasecmp(driver, "yangra") == 0;
}

/* whether the driver refuses the escape: in this mode, one that carries the legacy versions */
int escape_yangra_refuses(const uint8_t *data, uint32_t size)
{
    uint16_t version[2];
    if (!yangra() || size < 8)
        return 0;
    memcpy(version, data + 4, sizeof version);
    return version[0] == 2 && version[1] == 1;
}

/* answers an escape of the newer generation in this mode; returns 0 for the others */
int escape_yangra_answer(uint32_t major, uint32_t minor, uint8_t *args, uint32_t n)
{
    if (!yangra())
        return 0;
    if (major == MISC_ESCAPE_MAJOR && minor == MISC_ESC_GET_SYSTEM_INFO && n >= sizeof(SystemInfo))
    {
        SystemInfo *s = (SystemInfo *)args;
        memset(s, 0, sizeof *s);
        s->productFamily = SIM_PRODUCT_FAMILY;
        s->platformType = SIM_PLATFORM_TYPE;
        s->cpuType = SIM_CPU_TYPE;
        s->deviceId = SIM_DEVICE_ID;
        s->revId = SIM_REVISION;
        wh_put_w(s->adapterString, 256, SIM_ADAPTER_NAME);
        s->maxSupportedPipes = 3;
        s->minVidMem = SIM_MIN_VIDMEM;
        s->maxVidMem = (uint32_t)(SIM_DEDICATED >> 20);
        s->inUseVidMem = (uint32_t)((SIM_DEDICATED + SIM_MEMORY / 2) >> 20);
        s->systemMemTotal = (uint32_t)(SIM_MEMORY >> 20);
        s->wddmVersion = SIM_WDDM_VERSION;
        wh_put_w((WCHAR *)s->gopVersion, 32, SIM_GOP_VERSION);
        return 1;
    }
    if (major != 1)
        return 0;
    if (minor == DD_ESC_GET_VERSION && n >= 4)
    {
        uint16_t version[2] = { 1, 2 };
        memcpy(args, version, sizeof version);
        return 1;
    }
    if (minor == DD_ESC_GET_EDID && n >= 8 + sizeof sim_edid)
    {
        edid_answer(args); /* escape.c */
        return 1;
    }
    if (minor == DD_ESC_GET_SET_SHARPNESS_FACTOR && n >= sizeof(Sharpness))
    {
        Sharpness *a = (Sharpness *)args;
        char key[512];
        sim_adapter_key(key, sizeof key, "Display\\%d", a->targetId);
        if (a->opcode == SHARPNESS_SET)
            reg_set_dword(key, "Sharpness", (DWORD)a->enable << 8 | a->intensity);
        else
        {
            DWORD kept = reg_get_dword(key, "Sharpness", 50);
            a->supported = 1;
            a->enable = (uint8_t)(kept >> 8 & 1);
            a->intensity = (uint8_t)kept;
        }
        return 1;
    }
    return 0;
}
