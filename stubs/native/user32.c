/*
 * user32 of the simulated machine: the display configuration of the one panel (paths, modes,
 * device names, preferred mode, virtual resolution), display-device and display-settings
 * enumeration, and the cursor. The active mode, position, rotation and scaling are kept in the
 * registry (as Windows keeps them under GraphicsDrivers\Configuration), so a set is seen by every
 * later query in any process.
 */
#define _GNU_SOURCE
#include "host.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#pragma pack(push, 4)
typedef struct { LUID adapterId; uint32_t id, modeInfoIdx, statusFlags; } PathSource;
typedef struct
{
    LUID adapterId;
    uint32_t id, modeInfoIdx, outputTechnology, rotation, scaling, refreshNum, refreshDen, scanLineOrdering;
    BOOL targetAvailable;
    uint32_t statusFlags;
} PathTarget;
typedef struct { PathSource source; PathTarget target; uint32_t flags; } PathInfo;
#pragma pack(pop)
typedef struct
{
    uint64_t pixelRate;
    uint32_t hNum, hDen, vNum, vDen, activeW, activeH, totalW, totalH, videoStandard, scanLineOrdering;
} VideoSignal;
typedef struct
{
    uint32_t infoType, id;
    LUID adapterId;
    union
    {
        VideoSignal target;
        struct { uint32_t width, height, pixelFormat; int32_t x, y; } source;
        struct { int32_t sizeX, sizeY, region[4], clip[4]; } desktop;
    } u;
} ModeInfo;
typedef struct { uint32_t type, size; LUID adapterId; uint32_t id; } InfoHeader;

_Static_assert(sizeof(PathInfo) == 72, "DISPLAYCONFIG_PATH_INFO");
_Static_assert(sizeof(ModeInfo) == 64, "DISPLAYCONFIG_MODE_INFO");

#define QDC_ALL_PATHS 1
#define QDC_ONLY_ACTIVE_PATHS 2
#define QDC_DATABASE_CURRENT 4
#define QDC_VIRTUAL_MODE_AWARE 0x10
#define SDC_TOPOLOGY_EXTERNAL 8
#define SDC_USE_SUPPLIED_DISPLAY_CONFIG 0x20
#define SDC_VALIDATE 0x40
#define SDC_APPLY 0x80
#define SDC_ALLOW_CHANGES 0x400
#define SDC_VIRTUAL_MODE_AWARE 0x8000
#define OUTPUT_DISPLAYPORT_EMBEDDED 11 /* the panel's connector (its base type) */
#define OUTPUT_INTERNAL 0x80000000u   /* how Windows reports a built-in panel */
#define INVALID_IDX 0xFFFFFFFFu
#define ERROR_BAD_CONFIGURATION 1610

/* ---- the display's state ---- */

void display_state(DisplayState *st)
{
    uint32_t w = reg_get_dword(DISPLAY_CONFIG_KEY, "PrimSurfSize.cx", 0);
    uint32_t h = reg_get_dword(DISPLAY_CONFIG_KEY, "PrimSurfSize.cy", 0);
    st->rotation = reg_get_dword(DISPLAY_CONFIG_KEY, "Rotation", 1);
    st->scaling = reg_get_dword(DISPLAY_CONFIG_KEY, "Scaling", 128 /* preferred */);
    st->x = (int32_t)reg_get_dword(DISPLAY_CONFIG_KEY, "Position.cx", 0);
    st->y = (int32_t)reg_get_dword(DISPLAY_CONFIG_KEY, "Position.cy", 0);
    st->disable_virtual = reg_get_dword(DISPLAY_CONFIG_KEY, "DisableVirtualResolution", 0);
    st->mode = 0;
    for (int i = 0; i < sim_mode_count; i++)
        if (sim_modes[i].w == w && sim_modes[i].h == h)
            st->mode = i;
}

int display_apply(const DisplayState *st)
{
    reg_set_dword(DISPLAY_CONFIG_KEY, "PrimSurfSize.cx", sim_modes[st->mode].w);
    reg_set_dword(DISPLAY_CONFIG_KEY, "PrimSurfSize.cy", sim_modes[st->mode].h);
    reg_set_dword(DISPLAY_CONFIG_KEY, "Rotation", st->rotation);
    reg_set_dword(DISPLAY_CONFIG_KEY, "Scaling", st->scaling);
    reg_set_dword(DISPLAY_CONFIG_KEY, "Position.cx", (DWORD)st->x);
    reg_set_dword(DISPLAY_CONFIG_KEY, "Position.cy", (DWORD)st->y);
    reg_set_dword(DISPLAY_CONFIG_KEY, "DisableVirtualResolution", st->disable_virtual);
    return ERROR_SUCCESS;
}

static int portrait(uint32_t rotation)
{
    return rotation == 2 || rotation == 4;
}

/* timing of a mode: reduced blanking, 60 Hz frame */
static void signal_of(int mode, VideoSignal *v)
{
    const SimMode *m = &sim_modes[mode];
    memset(v, 0, sizeof *v);
    v->activeW = m->w;
    v->activeH = m->h;
    v->totalW = m->w == 1920 ? 2200 : m->w + 160;
    v->totalH = m->h == 1080 ? 1125 : m->h + m->h / 20;
    v->pixelRate = (uint64_t)v->totalW * v->totalH * m->hz;
    v->hNum = (uint32_t)v->pixelRate;
    v->hDen = v->totalW;
    v->vNum = (uint32_t)v->pixelRate;
    v->vDen = v->totalW * v->totalH;
    v->videoStandard = 255; /* other */
    v->scanLineOrdering = 1; /* progressive */
}

static void device_path(int dev, const GUID *iface, char *out, size_t n)
{
    char g[39];
    wh_guid_str(iface, g);
    snprintf(out, n, "%s%s", sim_devices[dev].iface_path, g);
}

static LONG check_qdc(uint32_t flags, int want_topology)
{
    uint32_t kind = flags & 7;
    if (kind != QDC_ALL_PATHS && kind != QDC_ONLY_ACTIVE_PATHS && kind != QDC_DATABASE_CURRENT)
        return ERROR_INVALID_PARAMETER;
    return (kind == QDC_DATABASE_CURRENT) == want_topology ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
}

EXPORT LONG GetDisplayConfigBufferSizes(uint32_t flags, uint32_t *numPathArrayElements, uint32_t *numModeInfoArrayElements)
{
    uint32_t kind = flags & 7;
    if (!numPathArrayElements || !numModeInfoArrayElements ||
        (kind != QDC_ALL_PATHS && kind != QDC_ONLY_ACTIVE_PATHS && kind != QDC_DATABASE_CURRENT))
        return ERROR_INVALID_PARAMETER;
    *numPathArrayElements = 1;
    *numModeInfoArrayElements = flags & QDC_VIRTUAL_MODE_AWARE ? 3 : 2;
    return ERROR_SUCCESS;
}

EXPORT LONG QueryDisplayConfig(uint32_t flags, uint32_t *numPathArrayElements, PathInfo *pathArray,
                               uint32_t *numModeInfoArrayElements, ModeInfo *modeInfoArray, uint32_t *currentTopologyId)
{
    LONG rc = check_qdc(flags, currentTopologyId != NULL);
    if (rc != ERROR_SUCCESS || !numPathArrayElements || !pathArray || !numModeInfoArrayElements || !modeInfoArray)
        return ERROR_INVALID_PARAMETER;
    int virt = (flags & QDC_VIRTUAL_MODE_AWARE) != 0;
    uint32_t modes = virt ? 3 : 2;
    if (*numPathArrayElements < 1 || *numModeInfoArrayElements < modes)
        return ERROR_INSUFFICIENT_BUFFER;
    DisplayState st;
    display_state(&st);
    const SimMode *m = &sim_modes[st.mode];
    uint32_t dw = portrait(st.rotation) ? m->h : m->w, dh = portrait(st.rotation) ? m->w : m->h;

    memset(modeInfoArray, 0, modes * sizeof(ModeInfo));
    ModeInfo *src = &modeInfoArray[0], *tgt = &modeInfoArray[1];
    src->infoType = 1;
    src->id = 0;
    src->adapterId = sim_luid;
    src->u.source.width = dw;
    src->u.source.height = dh;
    src->u.source.pixelFormat = 4; /* 32 bpp */
    src->u.source.x = st.x;
    src->u.source.y = st.y;
    tgt->infoType = 2;
    tgt->id = SIM_TARGET_ID;
    tgt->adapterId = sim_luid;
    signal_of(st.mode, &tgt->u.target);
    if (virt)
    {
        ModeInfo *desk = &modeInfoArray[2];
        desk->infoType = 3;
        desk->id = SIM_TARGET_ID;
        desk->adapterId = sim_luid;
        desk->u.desktop.sizeX = (int32_t)dw;
        desk->u.desktop.sizeY = (int32_t)dh;
        desk->u.desktop.region[2] = desk->u.desktop.clip[2] = (int32_t)dw;
        desk->u.desktop.region[3] = desk->u.desktop.clip[3] = (int32_t)dh;
    }

    PathInfo *p = &pathArray[0];
    memset(p, 0, sizeof *p);
    p->source.adapterId = sim_luid;
    p->source.id = 0;
    p->source.modeInfoIdx = 0; /* source mode 0 (and clone group 0 when virtual-mode aware) */
    p->source.statusFlags = 1; /* in use */
    p->target.adapterId = sim_luid;
    p->target.id = SIM_TARGET_ID;
    p->target.modeInfoIdx = virt ? (1u << 16) | 2u : 1u;
    p->target.outputTechnology = OUTPUT_INTERNAL;
    p->target.rotation = st.rotation;
    p->target.scaling = st.scaling;
    p->target.refreshNum = tgt->u.target.vNum;
    p->target.refreshDen = tgt->u.target.vDen;
    p->target.scanLineOrdering = 1;
    p->target.targetAvailable = 1;
    p->target.statusFlags = 1;
    p->flags = 1 | (virt ? 8 : 0); /* active, supports virtual modes */
    *numPathArrayElements = 1;
    *numModeInfoArrayElements = modes;
    if (currentTopologyId)
        *currentTopologyId = 1; /* internal */
    return ERROR_SUCCESS;
}

/* the mode of our panel that shows a desktop of w x h (rotated or not), or -1 */
static int find_mode(uint32_t w, uint32_t h, uint32_t rotation, int allow_changes)
{
    if (portrait(rotation))
    {
        uint32_t t = w;
        w = h;
        h = t;
    }
    for (int i = 0; i < sim_mode_count; i++)
        if (sim_modes[i].w == w && sim_modes[i].h == h)
            return i;
    if (allow_changes)
        for (int i = 0; i < sim_mode_count; i++)
            if (sim_modes[i].w <= w && sim_modes[i].h <= h)
                return i;
    return -1;
}

EXPORT LONG SetDisplayConfig(uint32_t numPathArrayElements, const PathInfo *pathArray, uint32_t numModeInfoArrayElements,
                             const ModeInfo *modeInfoArray, uint32_t flags)
{
    if (!(flags & (SDC_VALIDATE | SDC_APPLY)) || (numPathArrayElements && !pathArray) || (numModeInfoArrayElements && !modeInfoArray))
        return ERROR_INVALID_PARAMETER;
    DisplayState st;
    display_state(&st);
    if (!numPathArrayElements)
    {
        if (flags & SDC_USE_SUPPLIED_DISPLAY_CONFIG)
            return ERROR_INVALID_PARAMETER;
        /* a topology request: the panel is internal, so only "external only" cannot be shown */
        return (flags & 0xF) == SDC_TOPOLOGY_EXTERNAL ? ERROR_GEN_FAILURE : ERROR_SUCCESS;
    }
    int virt = (flags & SDC_VIRTUAL_MODE_AWARE) != 0, found = 0;
    for (uint32_t i = 0; i < numPathArrayElements; i++)
    {
        const PathInfo *p = &pathArray[i];
        if (!(p->flags & 1))
            continue;
        if (memcmp(&p->target.adapterId, &sim_luid, sizeof sim_luid) || (p->target.id & 0xFFFFFF) != SIM_TARGET_ID ||
            memcmp(&p->source.adapterId, &sim_luid, sizeof sim_luid) || p->source.id != 0)
            return ERROR_BAD_CONFIGURATION;
        found = 1;
        if (p->target.rotation >= 1 && p->target.rotation <= 4)
            st.rotation = p->target.rotation;
        if ((p->target.scaling >= 1 && p->target.scaling <= 5) || p->target.scaling == 128)
            st.scaling = p->target.scaling;
        uint32_t srcIdx = virt ? p->source.modeInfoIdx >> 16 : p->source.modeInfoIdx;
        uint32_t tgtIdx = virt ? p->target.modeInfoIdx >> 16 : p->target.modeInfoIdx;
        if (virt && srcIdx == 0xFFFF)
            srcIdx = INVALID_IDX;
        if (virt && tgtIdx == 0xFFFF)
            tgtIdx = INVALID_IDX;
        uint32_t w = 0, h = 0;
        if (srcIdx < numModeInfoArrayElements && modeInfoArray[srcIdx].infoType == 1)
        {
            w = modeInfoArray[srcIdx].u.source.width;
            h = modeInfoArray[srcIdx].u.source.height;
            st.x = modeInfoArray[srcIdx].u.source.x;
            st.y = modeInfoArray[srcIdx].u.source.y;
        }
        else if (tgtIdx < numModeInfoArrayElements && modeInfoArray[tgtIdx].infoType == 2)
        {
            w = modeInfoArray[tgtIdx].u.target.activeW;
            h = modeInfoArray[tgtIdx].u.target.activeH;
            if (portrait(st.rotation))
            {
                uint32_t t = w;
                w = h;
                h = t;
            }
        }
        if (w && h)
        {
            int mode = find_mode(w, h, st.rotation, (flags & SDC_ALLOW_CHANGES) != 0);
            if (mode < 0)
                return ERROR_BAD_CONFIGURATION;
            st.mode = mode;
        }
    }
    if (!found)
        return ERROR_BAD_CONFIGURATION; /* the only display cannot be switched off */
    return flags & SDC_APPLY ? display_apply(&st) : ERROR_SUCCESS;
}

/* ---- DisplayConfigGetDeviceInfo / SetDeviceInfo ---- */

typedef struct { InfoHeader header; WCHAR viewGdiDeviceName[32]; } SourceName;
typedef struct
{
    InfoHeader header;
    uint32_t flags, outputTechnology;
    uint16_t edidManufactureId, edidProductCodeId;
    uint32_t connectorInstance;
    WCHAR monitorFriendlyDeviceName[64], monitorDevicePath[128];
} TargetName;
typedef struct { InfoHeader header; uint32_t width, height; VideoSignal targetMode; } PreferredMode;
typedef struct { InfoHeader header; WCHAR adapterDevicePath[128]; } AdapterName;
typedef struct { InfoHeader header; uint32_t value; } InfoValue;

static LONG get_info(InfoHeader *hdr)
{
    static const uint32_t sizes[] = { 0, sizeof(SourceName), sizeof(TargetName), sizeof(PreferredMode), sizeof(AdapterName),
                                      sizeof(InfoValue), sizeof(InfoValue), sizeof(InfoValue), sizeof(InfoValue) };
    if (!hdr)
        return ERROR_INVALID_PARAMETER;
    if (hdr->type == 0 || hdr->type > 8)
        return ERROR_NOT_SUPPORTED;
    if (hdr->size < sizes[hdr->type] || memcmp(&hdr->adapterId, &sim_luid, sizeof sim_luid))
        return ERROR_INVALID_PARAMETER;
    if (hdr->type != 4 && (hdr->id & 0xFFFFFF) != (hdr->type == 1 ? 0 : SIM_TARGET_ID))
        return ERROR_INVALID_PARAMETER;
    char path[256];
    DisplayState st;
    switch (hdr->type)
    {
    case 1:
        wh_put_w(((SourceName *)hdr)->viewGdiDeviceName, 32, SIM_GDI_NAME);
        break;
    case 2:
    {
        TargetName *t = (TargetName *)hdr;
        t->flags = 1 | 4; /* friendly name from EDID, EDID ids valid */
        t->outputTechnology = OUTPUT_INTERNAL;
        t->edidManufactureId = (uint16_t)(sim_edid[8] | sim_edid[9] << 8);
        t->edidProductCodeId = (uint16_t)(sim_edid[10] | sim_edid[11] << 8);
        t->connectorInstance = 1;
        wh_put_w(t->monitorFriendlyDeviceName, 64, "SIM Panel");
        device_path(SIM_DEV_MONITOR, &guid_monitor_iface, path, sizeof path);
        wh_put_w(t->monitorDevicePath, 128, path);
        break;
    }
    case 3:
    {
        PreferredMode *pm = (PreferredMode *)hdr;
        pm->width = sim_modes[0].w;
        pm->height = sim_modes[0].h;
        signal_of(0, &pm->targetMode);
        break;
    }
    case 4:
        device_path(SIM_DEV_ADAPTER, &guid_adapter_iface, path, sizeof path);
        wh_put_w(((AdapterName *)hdr)->adapterDevicePath, 128, path);
        break;
    case 6:
        ((InfoValue *)hdr)->value = OUTPUT_DISPLAYPORT_EMBEDDED;
        break;
    case 7:
        display_state(&st);
        ((InfoValue *)hdr)->value = st.disable_virtual & 1;
        break;
    case 5: /* set target persistence: nothing to keep for an internal panel */
        break;
    case 8:
        display_state(&st);
        st.disable_virtual = ((InfoValue *)hdr)->value & 1;
        return display_apply(&st);
    }
    return ERROR_SUCCESS;
}

EXPORT LONG DisplayConfigGetDeviceInfo(InfoHeader *requestPacket)
{
    return requestPacket && (requestPacket->type == 5 || requestPacket->type == 8) ? ERROR_INVALID_PARAMETER : get_info(requestPacket);
}

EXPORT LONG DisplayConfigSetDeviceInfo(InfoHeader *setPacket)
{
    return setPacket && (setPacket->type == 5 || setPacket->type == 8) ? get_info(setPacket) : ERROR_INVALID_PARAMETER;
}

/* ---- EnumDisplayDevicesW / EnumDisplaySettingsW ---- */

typedef struct { DWORD cb; WCHAR DeviceName[32], DeviceString[128]; DWORD StateFlags; WCHAR DeviceID[128], DeviceKey[128]; } DisplayDeviceW;

/* no device: the adapters (\\.\DISPLAY1); the adapter's name: its monitors */
EXPORT BOOL EnumDisplayDevicesW(const WCHAR *lpDevice, DWORD iDevNum, DisplayDeviceW *dd, DWORD dwFlags)
{
    if (!dd || dd->cb < sizeof *dd || iDevNum != 0)
        return 0;
    char *device = lpDevice ? wh_w2u(lpDevice) : strdup("");
    int adapters = !*device, monitors = strcasecmp(device, SIM_GDI_NAME) == 0;
    free(device);
    char name[64], id[256], key[256];
    const SimDevice *d = &sim_devices[adapters ? SIM_DEV_ADAPTER : SIM_DEV_MONITOR];
    snprintf(key, sizeof key, "\\Registry\\Machine\\System\\CurrentControlSet\\Control\\Class\\%s", d->driver);
    if (adapters)
    {
        snprintf(name, sizeof name, "%s", SIM_GDI_NAME);
        snprintf(id, sizeof id, "PCI\\VEN_%04X&DEV_%04X&SUBSYS_%08X&REV_%02X", SIM_VENDOR_ID, SIM_DEVICE_ID, SIM_SUBSYS, SIM_REVISION);
        dd->StateFlags = 1 | 4; /* attached to the desktop, primary */
    }
    else if (monitors)
    {
        snprintf(name, sizeof name, "%s\\Monitor0", SIM_GDI_NAME);
        if (dwFlags & 1) /* EDD_GET_DEVICE_INTERFACE_NAME */
            device_path(SIM_DEV_MONITOR, &guid_monitor_iface, id, sizeof id);
        else
            snprintf(id, sizeof id, "MONITOR\\SIM0001\\%s", d->driver);
        dd->StateFlags = 1 | 2; /* active, attached */
    }
    else
        return 0;
    wh_put_w(dd->DeviceName, 32, name);
    wh_put_w(dd->DeviceString, 128, adapters ? SIM_ADAPTER_NAME : d->desc);
    wh_put_w(dd->DeviceID, 128, id);
    wh_put_w(dd->DeviceKey, 128, key);
    return 1;
}

EXPORT BOOL GetCursorPos(int32_t *lpPoint)
{
    if (!lpPoint)
        return 0;
    lpPoint[0] = (int32_t)reg_get_dword("HKEY_CURRENT_USER\\Control Panel\\Cursors\\Position", "X", 0);
    lpPoint[1] = (int32_t)reg_get_dword("HKEY_CURRENT_USER\\Control Panel\\Cursors\\Position", "Y", 0);
    return 1;
}

/* the cursor stays on the desktop, as on Windows */
EXPORT BOOL SetCursorPos(int32_t x, int32_t y)
{
    DisplayState st;
    display_state(&st);
    const SimMode *m = &sim_modes[st.mode];
    int32_t w = (int32_t)(portrait(st.rotation) ? m->h : m->w), h = (int32_t)(portrait(st.rotation) ? m->w : m->h);
    x = x < st.x ? st.x : x >= st.x + w ? st.x + w - 1 : x;
    y = y < st.y ? st.y : y >= st.y + h ? st.y + h - 1 : y;
    reg_set_dword("HKEY_CURRENT_USER\\Control Panel\\Cursors\\Position", "X", (DWORD)x);
    reg_set_dword("HKEY_CURRENT_USER\\Control Panel\\Cursors\\Position", "Y", (DWORD)y);
    return 1;
}

#pragma pack(push, 2)
typedef struct
{
    WCHAR dmDeviceName[32];
    uint16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    uint32_t dmFields;
    int32_t x, y;
    uint32_t dmDisplayOrientation, dmDisplayFixedOutput;
    int16_t dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    WCHAR dmFormName[32];
    uint16_t dmLogPixels;
    uint32_t dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    uint32_t rest[8];
} DevModeW;
#pragma pack(pop)
_Static_assert(sizeof(DevModeW) == 220, "DEVMODEW");

/* modeNum -1 (current) and -2 (registry) give the active mode, 0.. the panel's modes */
EXPORT BOOL EnumDisplaySettingsW(const WCHAR *lpszDeviceName, int32_t iModeNum, DevModeW *dm)
{
    if (!dm)
        return 0;
    if (lpszDeviceName)
    {
        char *name = wh_w2u(lpszDeviceName);
        int ours = strcasecmp(name, SIM_GDI_NAME) == 0;
        free(name);
        if (!ours)
            return 0;
    }
    DisplayState st;
    display_state(&st);
    int mode = iModeNum < 0 ? st.mode : iModeNum;
    if (iModeNum < -2 || mode >= sim_mode_count)
        return 0;
    memset(dm, 0, sizeof *dm);
    wh_put_w(dm->dmDeviceName, 32, SIM_ADAPTER_NAME);
    dm->dmSpecVersion = 0x0401;
    dm->dmSize = sizeof *dm;
    dm->dmFields = 0x20 | 0x80 | 0x40000 | 0x80000 | 0x100000 | 0x200000 | 0x400000 | 0x20000000;
    dm->x = st.x;
    dm->y = st.y;
    dm->dmDisplayOrientation = st.rotation - 1;
    dm->dmDisplayFixedOutput = st.scaling == 3 ? 1 /* stretch */ : st.scaling == 2 ? 2 /* center */ : 0;
    dm->dmBitsPerPel = 32;
    dm->dmPelsWidth = portrait(st.rotation) ? sim_modes[mode].h : sim_modes[mode].w;
    dm->dmPelsHeight = portrait(st.rotation) ? sim_modes[mode].w : sim_modes[mode].h;
    dm->dmDisplayFrequency = sim_modes[mode].hz;
    return 1;
}
