/*
 * gdi32 of the simulated machine: display device contexts, and the D3DKMT calls that open the
 * one adapter (by device interface path or by DC), query its segment sizes and send it driver
 * escapes. The escapes the code needs on its main path are answered in escape.c.
 */
#define _GNU_SOURCE
#include "host.h"
#include <stdio.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

void escape_answer(uint8_t *data, uint32_t size);
int escape_yangra_refuses(const uint8_t *data, uint32_t size); /* escape_yangra.c */

typedef struct { const WCHAR *pDeviceName; uint32_t hAdapter; LUID AdapterLuid; } OpenFromDeviceName;
typedef struct { void *hDc; uint32_t hAdapter; LUID AdapterLuid; uint32_t VidPnSourceId; } OpenFromHdc;
typedef struct { uint32_t hAdapter; } CloseAdapter;
typedef struct { uint32_t hAdapter, Type; void *pPrivateDriverData; uint32_t PrivateDriverDataSize; } QueryAdapterInfo;
typedef struct { uint32_t hAdapter, hDevice, Type, Flags; void *pPrivateDriverData; uint32_t PrivateDriverDataSize, hContext; } Escape;
typedef struct { uint64_t DedicatedVideoMemorySize, DedicatedSystemMemorySize, SharedSystemMemorySize; } SegmentSizeInfo;

#define DC_MAGIC 0x48444331u
#define KMTQAITYPE_GETSEGMENTSIZE 3

/* adapter handles open in this process */
static uint32_t handles[256];
static uint32_t next_handle = 0x40000000;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* finds the slot holding h (0: a free one) and puts set in it */
static int slot(uint32_t h, uint32_t set)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < 256 && !found; i++)
        if (handles[i] == h)
        {
            handles[i] = set;
            found = 1;
        }
    pthread_mutex_unlock(&lock);
    return found;
}

static uint32_t open_handle(void)
{
    uint32_t h = __atomic_fetch_add(&next_handle, 1, __ATOMIC_RELAXED);
    return slot(0, h) ? h : 0;
}

static int is_open(uint32_t h)
{
    return h && slot(h, h);
}

EXPORT void *CreateDCW(const WCHAR *lpszDriver, const WCHAR *lpszDevice, const WCHAR *lpszOutput, const void *lpInitData)
{
    (void)lpszOutput, (void)lpInitData;
    char *driver = lpszDriver ? wh_w2u(lpszDriver) : strdup("");
    char *device = lpszDevice ? wh_w2u(lpszDevice) : strdup("");
    int ok = strcasecmp(device, SIM_GDI_NAME) == 0 || (!*device && strcasecmp(driver, "DISPLAY") == 0);
    free(driver);
    free(device);
    if (!ok)
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return NULL;
    }
    uint32_t *dc = malloc(sizeof *dc);
    *dc = DC_MAGIC;
    return dc;
}

EXPORT BOOL DeleteDC(void *hdc)
{
    if (!hdc || *(uint32_t *)hdc != DC_MAGIC)
        return 0;
    *(uint32_t *)hdc = 0;
    free(hdc);
    return 1;
}

EXPORT NTSTATUS D3DKMTOpenAdapterFromDeviceName(OpenFromDeviceName *p)
{
    if (!p || !p->pDeviceName)
        return STATUS_INVALID_PARAMETER;
    char *name = wh_w2u(p->pDeviceName), path[256], guid[39];
    int match = 0;
    for (int k = 0; k < 2; k++)
    {
        wh_guid_str(sim_devices[SIM_DEV_ADAPTER].ifaces[k], guid);
        snprintf(path, sizeof path, "%s%s", sim_devices[SIM_DEV_ADAPTER].iface_path, guid);
        match |= strcasecmp(name, path) == 0;
    }
    free(name);
    if (!match || !(p->hAdapter = open_handle()))
        return STATUS_INVALID_PARAMETER;
    p->AdapterLuid = sim_luid;
    return STATUS_SUCCESS;
}

EXPORT NTSTATUS D3DKMTOpenAdapterFromHdc(OpenFromHdc *p)
{
    if (!p || !p->hDc || *(uint32_t *)p->hDc != DC_MAGIC || !(p->hAdapter = open_handle()))
        return STATUS_INVALID_PARAMETER;
    p->AdapterLuid = sim_luid;
    p->VidPnSourceId = 0;
    return STATUS_SUCCESS;
}

EXPORT NTSTATUS D3DKMTCloseAdapter(const CloseAdapter *p)
{
    return p && p->hAdapter && slot(p->hAdapter, 0) ? STATUS_SUCCESS : STATUS_INVALID_PARAMETER;
}

EXPORT NTSTATUS D3DKMTQueryAdapterInfo(const QueryAdapterInfo *p)
{
    if (!p || !is_open(p->hAdapter) || !p->pPrivateDriverData)
        return STATUS_INVALID_PARAMETER;
    if (p->Type != KMTQAITYPE_GETSEGMENTSIZE)
        return STATUS_NOT_SUPPORTED;
    if (p->PrivateDriverDataSize != sizeof(SegmentSizeInfo))
        return STATUS_INVALID_PARAMETER;
    /* an integrated adapter: stolen memory, and half the system memory to share */
    SegmentSizeInfo *s = p->pPrivateDriverData;
    s->DedicatedVideoMemorySize = SIM_DEDICATED;
    s->DedicatedSystemMemorySize = 0;
    s->SharedSystemMemorySize = SIM_MEMORY / 2;
    return STATUS_SUCCESS;
}

EXPORT NTSTATUS D3DKMTEscape(const Escape *p)
{
    if (!p || !is_open(p->hAdapter) || p->Type != 0 /* driver private */ || !p->pPrivateDriverData || !p->PrivateDriverDataSize)
        return STATUS_INVALID_PARAMETER;
    if (escape_yangra_refuses(p->pPrivateDriverData, p->PrivateDriverDataSize))
        return STATUS_NOT_SUPPORTED;
    escape_answer(p->pPrivateDriverData, p->PrivateDriverDataSize);
    return STATUS_SUCCESS;
}
