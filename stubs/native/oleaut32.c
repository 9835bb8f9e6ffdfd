/*
 * oleaut32 of the simulated machine: type-library registration, kept in the registry as Windows
 * keeps it (HKEY_CLASSES_ROOT\TypeLib\{guid}\<major>.<minor>\<lcid>\<platform>, FLAGS, HELPDIR).
 */
#include "host.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define E_INVALIDARG 0x80070057u
#define TYPE_E_REGISTRYACCESS 0x8002801Cu

typedef struct { GUID guid; uint32_t lcid, syskind; uint16_t wMajorVerNum, wMinorVerNum, wLibFlags; } TLibAttr;
/* ITypeLib: IUnknown (3 slots), GetTypeInfoCount, GetTypeInfo, GetTypeInfoType, GetTypeInfoOfGuid,
   GetLibAttr (7), GetTypeComp, GetDocumentation, IsName, FindName, ReleaseTLibAttr (12) */
typedef struct { void **vtbl; } ITypeLib;

static const char *platforms[] = { "win16", "win32", "mac", "win64" };

static void version_key(char *out, size_t n, const GUID *g, unsigned major, unsigned minor)
{
    char s[39];
    wh_guid_str(g, s);
    snprintf(out, n, "HKEY_CLASSES_ROOT\\TypeLib\\%s\\%x.%x", s, major, minor);
}

static void set_text(const char *key, const char *value)
{
    size_t bytes;
    WCHAR *w = wh_u2w(value, &bytes);
    reg_set(key, "", REG_SZ, w, (DWORD)bytes);
    free(w);
}

EXPORT uint32_t RegisterTypeLib(ITypeLib *ptlib, const WCHAR *szFullPath, const WCHAR *szHelpDir)
{
    if (!ptlib || !szFullPath)
        return E_INVALIDARG;
    TLibAttr *attr = NULL;
    uint32_t hr = ((uint32_t (*)(ITypeLib *, TLibAttr **))ptlib->vtbl[7])(ptlib, &attr);
    if (hr || !attr)
        return hr ? hr : E_INVALIDARG;
    char key[256], sub[320];
    version_key(key, sizeof key, &attr->guid, attr->wMajorVerNum, attr->wMinorVerNum);
    snprintf(sub, sizeof sub, "%s\\%x\\%s", key, attr->lcid, platforms[attr->syskind & 3]);
    char *path = wh_w2u(szFullPath);
    set_text(sub, path);
    free(path);
    snprintf(sub, sizeof sub, "%s\\FLAGS", key);
    snprintf(key, sizeof key, "%u", attr->wLibFlags);
    set_text(sub, key);
    if (szHelpDir)
    {
        char *help = wh_w2u(szHelpDir);
        *strrchr(sub, '\\') = 0;
        strcat(sub, "\\HELPDIR");
        set_text(sub, help);
        free(help);
    }
    ((void (*)(ITypeLib *, TLibAttr *))ptlib->vtbl[12])(ptlib, attr);
    return 0;
}

EXPORT uint32_t UnRegisterTypeLib(const GUID *libID, uint16_t wVerMajor, uint16_t wVerMinor, uint32_t lcid, uint32_t syskind)
{
    (void)lcid, (void)syskind;
    if (!libID)
        return E_INVALIDARG;
    char key[256];
    version_key(key, sizeof key, libID, wVerMajor, wVerMinor);
    if (reg_delete_tree(key) != ERROR_SUCCESS)
        return TYPE_E_REGISTRYACCESS;
    *strrchr(key, '\\') = 0;
    if (!reg_key_exists(key))
        reg_delete_tree(key);
    return 0;
}
