/*
 * setupapi of the simulated machine: device information sets over its devices (the display
 * adapter, the PCI root it sits on, the panel), their device interfaces, a few registry
 * properties, the instance-id and parent properties, and their hardware and driver keys.
 */
#define _GNU_SOURCE
#include "host.h"
#include <stdio.h>
#include <ctype.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define SET_MAGIC 0x44455653u
#define INVALID_HANDLE ((void *)(intptr_t)-1)
#define ERROR_INVALID_USER_BUFFER 1784
#define ERROR_NO_SUCH_DEVINST 0xE000020Bu
#define DIGCF_ALLCLASSES 4
#define DIGCF_DEVICEINTERFACE 0x10

typedef struct { uint32_t magic; int n; int devs[8]; } DevSet;
typedef struct { DWORD cbSize; GUID ClassGuid; DWORD DevInst; uintptr_t Reserved; } DevInfoData;
typedef struct { DWORD cbSize; GUID InterfaceClassGuid; DWORD Flags; uintptr_t Reserved; } IfaceData;
typedef struct { GUID fmtid; DWORD pid; } DevPropKey;

static const DevPropKey key_instance_id = { { 0x78c34fc8, 0x104a, 0x4aca, { 0x9e, 0xa4, 0x52, 0x4d, 0x52, 0x99, 0x6e, 0x57 } }, 256 };
static const DevPropKey key_parent = { { 0x4340a6c5, 0x93fa, 0x4706, { 0x97, 0x2c, 0x7b, 0x64, 0x80, 0x08, 0xa5, 0xa7 } }, 8 };

static DevSet *set_of(void *h)
{
    DevSet *s = h;
    return s && s != INVALID_HANDLE && s->magic == SET_MAGIC ? s : NULL;
}

static void add_dev(DevSet *s, int dev)
{
    for (int i = 0; i < s->n; i++)
        if (s->devs[i] == dev)
            return;
    if (s->n < 8)
        s->devs[s->n++] = dev;
}

/* the device a caller's SP_DEVINFO_DATA names in the set, or -1 */
static int dev_of(DevSet *s, const DevInfoData *d)
{
    if (!s || !d || d->cbSize != sizeof(DevInfoData))
        return -1;
    for (int i = 0; i < s->n; i++)
        if ((DWORD)s->devs[i] + 1 == d->DevInst)
            return s->devs[i];
    return -1;
}

static BOOL fill_devinfo(DevInfoData *d, int dev)
{
    if (d->cbSize != sizeof(DevInfoData))
    {
        wh_set_error(ERROR_INVALID_USER_BUFFER);
        return 0;
    }
    d->ClassGuid = *sim_devices[dev].cls;
    d->DevInst = (DWORD)dev + 1;
    d->Reserved = (uintptr_t)dev + 1;
    return 1;
}

/* copies a UTF-8 string as UTF-16 (or a list as REG_MULTI_SZ) into the caller's buffer */
static BOOL put_string(const char *text, int multi, uint8_t *buf, DWORD size, DWORD *required)
{
    size_t bytes;
    WCHAR *w = wh_u2w(text, &bytes);
    DWORD need = (DWORD)bytes + (multi ? sizeof(WCHAR) : 0);
    if (required)
        *required = need;
    BOOL ok = buf && size >= need;
    if (ok)
    {
        memcpy(buf, w, bytes);
        if (multi)
            memset(buf + bytes, 0, sizeof(WCHAR));
    }
    else
        wh_set_error(ERROR_INSUFFICIENT_BUFFER);
    free(w);
    return ok;
}

EXPORT void *SetupDiGetClassDevsW(const GUID *classGuid, const WCHAR *enumerator, void *hwndParent, DWORD flags)
{
    (void)enumerator, (void)hwndParent;
    if (!classGuid && !(flags & DIGCF_ALLCLASSES))
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return INVALID_HANDLE;
    }
    DevSet *s = calloc(1, sizeof *s);
    s->magic = SET_MAGIC;
    for (int i = 0; i < sim_device_count; i++)
    {
        const SimDevice *d = &sim_devices[i];
        if (flags & DIGCF_ALLCLASSES ? 1
            : flags & DIGCF_DEVICEINTERFACE ? wh_guid_eq(d->ifaces[0], classGuid) || wh_guid_eq(d->ifaces[1], classGuid)
                                            : wh_guid_eq(d->cls, classGuid))
            add_dev(s, i);
    }
    return s;
}

EXPORT void *SetupDiCreateDeviceInfoList(const GUID *classGuid, void *hwndParent)
{
    (void)classGuid, (void)hwndParent;
    DevSet *s = calloc(1, sizeof *s);
    s->magic = SET_MAGIC;
    return s;
}

EXPORT BOOL SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
    DevSet *s = set_of(deviceInfoSet);
    if (!s)
    {
        wh_set_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    s->magic = 0;
    free(s);
    return 1;
}

EXPORT BOOL SetupDiEnumDeviceInfo(void *deviceInfoSet, DWORD memberIndex, DevInfoData *data)
{
    DevSet *s = set_of(deviceInfoSet);
    if (!s || !data)
    {
        wh_set_error(s ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE);
        return 0;
    }
    if (memberIndex >= (DWORD)s->n)
    {
        wh_set_error(ERROR_NO_MORE_ITEMS);
        return 0;
    }
    return fill_devinfo(data, s->devs[memberIndex]);
}

EXPORT BOOL SetupDiOpenDeviceInfoW(void *deviceInfoSet, const WCHAR *instanceId, void *hwndParent, DWORD openFlags, DevInfoData *data)
{
    (void)hwndParent, (void)openFlags;
    DevSet *s = set_of(deviceInfoSet);
    if (!s || !instanceId)
    {
        wh_set_error(s ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE);
        return 0;
    }
    char *id = wh_w2u(instanceId);
    int dev = -1;
    for (int i = 0; i < sim_device_count; i++)
        if (strcasecmp(id, sim_devices[i].instance) == 0)
            dev = i;
    free(id);
    if (dev < 0)
    {
        wh_set_error(ERROR_NO_SUCH_DEVINST);
        return 0;
    }
    add_dev(s, dev);
    return data ? fill_devinfo(data, dev) : 1;
}

/* the n-th (device, interface) pair of the set with the interface class */
EXPORT BOOL SetupDiEnumDeviceInterfaces(void *deviceInfoSet, const DevInfoData *devInfo, const GUID *ifaceGuid, DWORD memberIndex, IfaceData *data)
{
    DevSet *s = set_of(deviceInfoSet);
    if (!s || !ifaceGuid || !data)
    {
        wh_set_error(s ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE);
        return 0;
    }
    if (data->cbSize != sizeof(IfaceData))
    {
        wh_set_error(ERROR_INVALID_USER_BUFFER);
        return 0;
    }
    int only = devInfo ? dev_of(s, devInfo) : -1;
    DWORD n = 0;
    for (int i = 0; i < s->n; i++)
    {
        int dev = s->devs[i];
        if (devInfo && dev != only)
            continue;
        for (int k = 0; k < 2; k++)
            if (wh_guid_eq(sim_devices[dev].ifaces[k], ifaceGuid) && n++ == memberIndex)
            {
                data->InterfaceClassGuid = *ifaceGuid;
                data->Flags = 1; /* SPINT_ACTIVE */
                data->Reserved = (uintptr_t)dev + 1;
                return 1;
            }
    }
    wh_set_error(ERROR_NO_MORE_ITEMS);
    return 0;
}

EXPORT BOOL SetupDiGetDeviceInterfaceDetailW(void *deviceInfoSet, const IfaceData *iface, uint8_t *detail, DWORD detailSize,
                                             DWORD *requiredSize, DevInfoData *devInfo)
{
    DevSet *s = set_of(deviceInfoSet);
    if (!s || !iface || iface->cbSize != sizeof(IfaceData) || iface->Reserved == 0 || iface->Reserved > (uintptr_t)sim_device_count)
    {
        wh_set_error(s ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE);
        return 0;
    }
    int dev = (int)iface->Reserved - 1;
    char guid[39], path[256];
    wh_guid_str(&iface->InterfaceClassGuid, guid);
    snprintf(path, sizeof path, "%s%s", sim_devices[dev].iface_path, guid);
    for (char *p = path; *p; p++)
        *p = (char)tolower((unsigned char)*p);
    DWORD need = 4 + (DWORD)(strlen(path) + 1) * sizeof(WCHAR);
    if (requiredSize)
        *requiredSize = need;
    if (detail && *(DWORD *)detail != 8) /* sizeof(SP_DEVICE_INTERFACE_DETAIL_DATA_W) on x64 */
    {
        wh_set_error(ERROR_INVALID_USER_BUFFER);
        return 0;
    }
    if (!detail || detailSize < need)
    {
        wh_set_error(ERROR_INSUFFICIENT_BUFFER);
        return 0;
    }
    wh_put_w((WCHAR *)(detail + 4), strlen(path) + 1, path);
    return devInfo ? fill_devinfo(devInfo, dev) : 1;
}

EXPORT BOOL SetupDiGetDeviceRegistryPropertyW(void *deviceInfoSet, DevInfoData *devInfo, DWORD property, DWORD *regType,
                                              uint8_t *buffer, DWORD bufferSize, DWORD *requiredSize)
{
    int dev = dev_of(set_of(deviceInfoSet), devInfo);
    if (dev < 0)
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    const SimDevice *d = &sim_devices[dev];
    char hwid[128];
    const char *text = NULL;
    int multi = 0;
    switch (property)
    {
    case 0: /* SPDRP_DEVICEDESC */
        text = d->desc;
        break;
    case 1: /* SPDRP_HARDWAREID: the instance id without its instance part */
        snprintf(hwid, sizeof hwid, "%s", d->instance);
        *strrchr(hwid, '\\') = 0;
        text = hwid;
        multi = 1;
        break;
    case 9: /* SPDRP_DRIVER */
        text = d->driver;
        break;
    case 0xD: /* SPDRP_LOCATION_INFORMATION */
        text = d->location;
        break;
    }
    if (!text)
    {
        wh_set_error(ERROR_INVALID_DATA);
        return 0;
    }
    if (regType)
        *regType = multi ? REG_MULTI_SZ : REG_SZ;
    return put_string(text, multi, buffer, bufferSize, requiredSize);
}

EXPORT BOOL SetupDiGetDevicePropertyW(void *deviceInfoSet, DevInfoData *devInfo, const DevPropKey *key, DWORD *propertyType,
                                      uint8_t *buffer, DWORD bufferSize, DWORD *requiredSize, DWORD flags)
{
    int dev = dev_of(set_of(deviceInfoSet), devInfo);
    if (dev < 0 || !key || flags)
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    const char *text;
    if (wh_guid_eq(&key->fmtid, &key_instance_id.fmtid) && key->pid == key_instance_id.pid)
        text = sim_devices[dev].instance;
    else if (wh_guid_eq(&key->fmtid, &key_parent.fmtid) && key->pid == key_parent.pid)
        text = sim_devices[dev].parent < 0 ? "HTREE\\ROOT\\0" : sim_devices[sim_devices[dev].parent].instance;
    else
    {
        wh_set_error(ERROR_NOT_FOUND);
        return 0;
    }
    if (propertyType)
        *propertyType = 0x12; /* DEVPROP_TYPE_STRING */
    return put_string(text, 0, buffer, bufferSize, requiredSize);
}

/* DIREG_DEV (1) opens the device's hardware key, DIREG_DRV (2) its driver key */
EXPORT HKEY SetupDiOpenDevRegKey(void *deviceInfoSet, DevInfoData *devInfo, DWORD scope, DWORD hwProfile, DWORD keyType, DWORD samDesired)
{
    (void)scope, (void)hwProfile, (void)samDesired;
    int dev = dev_of(set_of(deviceInfoSet), devInfo);
    if (dev < 0 || (keyType != 1 && keyType != 2))
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return INVALID_HANDLE;
    }
    char path[512];
    if (keyType == 1)
        snprintf(path, sizeof path, ENUM_KEY "%s\\Device Parameters", sim_devices[dev].instance);
    else
        snprintf(path, sizeof path, DRIVER_KEY "%s", sim_devices[dev].driver);
    return reg_handle(path);
}
