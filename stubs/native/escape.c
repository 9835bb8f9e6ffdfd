/*
 * The driver side of D3DKMTEscape for the simulated adapter, a driver of the legacy escape
 * interface (escape version 2, file version 1). The private data starts with the escape header
 * (reserved, escape version, file version, major code, minor code); display escapes have major
 * code 1 and minor codes from the legacy table when the header carries the driver's versions.
 * The queries the code needs on its main path are answered as this adapter: its escape version
 * (under either generation's code), system information (memory, OS, GOP, chipset family, CPU)
 * and the panel's EDID. The state that the code sets and reads back is kept by the files this one
 * hands escapes to: lace.c (the ambient light of the power-conservation escape), escape_state.c
 * (colour features and DPTF parameters), escape_yangra.c (the newer generation's driver, chosen by
 * WINHOST_DRIVER). Every other escape succeeds and leaves the caller's buffer as sent.
 */
#include "host.h"
#include <stdio.h>
#include <string.h>

typedef struct { uint16_t escapeVersion, fileVersion; } Version;
#pragma pack(push, 1)
typedef struct
{
    uint32_t minVidMem, maxVidMem, inUseVidMem, systemMemTotal; /* MB */
    uint32_t wddmVersion;
    uint8_t vmsSupport;
    uint32_t versionType; /* 1: GOP */
    uint8_t buildNum[64]; /* UTF-16 */
    uint32_t platformType, chipsetFamily, cpuId;
    WCHAR adapterType[256];
    uint32_t skuFeatureList;
} SystemInfo;
#pragma pack(pop)
_Static_assert(sizeof(SystemInfo) == 617, "CUI_ESC_GET_SYSTEM_INFO_ARGS");

#define COM_ESC_GET_EDID 200
#define COM_ESC_GET_SYSTEM_INFO 201
#define COM_ESC_GET_VERSION 207
#define DD_ESC_GET_VERSION 9
int lace_answer(int legacy, uint32_t minor, uint8_t *args, uint32_t n); /* lace.c */

int escape_state_answer(uint8_t *data, uint32_t size); /* escape_state.c */
int escape_yangra_answer(uint32_t major, uint32_t minor, uint8_t *args, uint32_t n); /* escape_yangra.c */

void edid_answer(uint8_t *args);

void escape_answer(uint8_t *data, uint32_t size)
{
    if (size < sizeof(EscapeHeader))
        return;
    EscapeHeader *h = (EscapeHeader *)data;
    uint8_t *args = data + sizeof *h;
    uint32_t n = size - sizeof *h;
    int legacy = h->escapeVersion == 2 && h->fileVersion == 1;
    if (escape_yangra_answer(h->major, h->minor, args, n))
        return;
    if ((h->major == 1 && lace_answer(legacy, h->minor, args, n)) || escape_state_answer(data, size) || h->major != 1)
        return;
    if ((legacy ? h->minor == COM_ESC_GET_VERSION : h->minor == DD_ESC_GET_VERSION) && n >= sizeof(Version))
        *(Version *)args = (Version){ 2, 1 };
    else if (legacy && h->minor == COM_ESC_GET_SYSTEM_INFO && n >= sizeof(SystemInfo))
    {
        SystemInfo *s = (SystemInfo *)args;
        memset(s, 0, sizeof *s);
        s->minVidMem = SIM_MIN_VIDMEM;
        s->maxVidMem = (uint32_t)(SIM_DEDICATED >> 20);
        s->inUseVidMem = (uint32_t)((SIM_DEDICATED + SIM_MEMORY / 2) >> 20);
        s->systemMemTotal = (uint32_t)(SIM_MEMORY >> 20);
        s->wddmVersion = SIM_WDDM_VERSION;
        s->versionType = 1;
        wh_put_w((WCHAR *)s->buildNum, 32, SIM_GOP_VERSION);
        s->platformType = SIM_PLATFORM_TYPE;
        s->chipsetFamily = SIM_PRODUCT_FAMILY;
        s->cpuId = SIM_CPU_TYPE;
        wh_put_w(s->adapterType, 256, SIM_ADAPTER_NAME);
    }
    else if (legacy && h->minor == COM_ESC_GET_EDID && n >= 8 + sizeof sim_edid)
        edid_answer(args);
}

/* int displayUid, uint block, byte edid[128] (either generation): the panel has one block */
void edid_answer(uint8_t *args)
{
    int32_t uid;
    uint32_t block;
    memcpy(&uid, args, 4);
    memcpy(&block, args + 4, 4);
    if (uid == SIM_TARGET_ID && block == 0)
        memcpy(args + 8, sim_edid, sizeof sim_edid);
}
