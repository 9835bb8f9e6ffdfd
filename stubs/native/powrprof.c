/*
 * powrprof of the simulated machine: the active power scheme (Balanced until someone activates
 * another) and the AC and DC value index of any setting of any scheme, kept in the registry where
 * Windows keeps them (PowerSchemes\<scheme>\<subgroup>\<setting>, ACSettingIndex/DCSettingIndex).
 * A setting no one has written is absent.
 */
#include "host.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const GUID balanced = { 0x381b4222, 0xf694, 0x41f0, { 0x96, 0x85, 0xff, 0x5b, 0xb2, 0x60, 0xdf, 0x2e } };

EXPORT DWORD PowerGetActiveScheme(HKEY userRootPowerKey, GUID **activePolicyGuid)
{
    (void)userRootPowerKey;
    if (!activePolicyGuid)
        return ERROR_INVALID_PARAMETER;
    GUID *g = malloc(sizeof *g);
    *g = balanced;
    WCHAR text[64];
    DWORD type, len = sizeof text - sizeof(WCHAR);
    memset(text, 0, sizeof text);
    if (reg_get(POWER_KEY, "ActivePowerScheme", &type, text, &len) == ERROR_SUCCESS && type == REG_SZ)
    {
        char *s = wh_w2u(text);
        unsigned d[11];
        if (sscanf(s, "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d[0], &d[1], &d[2], &d[3], &d[4], &d[5], &d[6], &d[7], &d[8], &d[9], &d[10]) == 11)
        {
            g->Data1 = d[0];
            g->Data2 = (uint16_t)d[1];
            g->Data3 = (uint16_t)d[2];
            for (int i = 0; i < 8; i++)
                g->Data4[i] = (uint8_t)d[3 + i];
        }
        free(s);
    }
    *activePolicyGuid = g;
    return ERROR_SUCCESS;
}

static int setting_key(const GUID *scheme, const GUID *sub, const GUID *setting, char *key, size_t n)
{
    if (!scheme || !sub || !setting)
        return 0;
    char a[39], b[39], c[39];
    wh_guid_str(scheme, a);
    wh_guid_str(sub, b);
    wh_guid_str(setting, c);
    a[37] = b[37] = c[37] = 0; /* stored without braces */
    snprintf(key, n, POWER_KEY "\\%s\\%s\\%s", a + 1, b + 1, c + 1);
    return 1;
}

static DWORD read_index(const GUID *scheme, const GUID *sub, const GUID *setting, DWORD *value, const char *name)
{
    char key[512];
    DWORD type, v, len = sizeof v;
    if (!value || !setting_key(scheme, sub, setting, key, sizeof key))
        return ERROR_INVALID_PARAMETER;
    DWORD rc = (DWORD)reg_get(key, name, &type, &v, &len);
    if (rc == ERROR_SUCCESS)
        *value = v;
    return rc;
}

static DWORD write_index(const GUID *scheme, const GUID *sub, const GUID *setting, DWORD value, const char *name)
{
    char key[512];
    if (!setting_key(scheme, sub, setting, key, sizeof key))
        return ERROR_INVALID_PARAMETER;
    return (DWORD)reg_set_dword(key, name, value);
}

EXPORT DWORD PowerReadACValueIndex(HKEY root, const GUID *scheme, const GUID *sub, const GUID *setting, DWORD *index)
{
    (void)root;
    return read_index(scheme, sub, setting, index, "ACSettingIndex");
}

EXPORT DWORD PowerReadDCValueIndex(HKEY root, const GUID *scheme, const GUID *sub, const GUID *setting, DWORD *index)
{
    (void)root;
    return read_index(scheme, sub, setting, index, "DCSettingIndex");
}

EXPORT DWORD PowerWriteACValueIndex(HKEY root, const GUID *scheme, const GUID *sub, const GUID *setting, DWORD index)
{
    (void)root;
    return write_index(scheme, sub, setting, index, "ACSettingIndex");
}

EXPORT DWORD PowerWriteDCValueIndex(HKEY root, const GUID *scheme, const GUID *sub, const GUID *setting, DWORD index)
{
    (void)root;
    return write_index(scheme, sub, setting, index, "DCSettingIndex");
}
