/*
 * The simulated machine: one graphics adapter (one LUID) on the PCI root, driving one built-in
 * panel with an EDID and a few modes; plus the helpers every part of the stand-in shares.
 */
#define _GNU_SOURCE
#include "host.h"
#include <dlfcn.h>
#include <stdarg.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

const LUID sim_luid = { 0x0000D1A5, 0 };

const GUID guid_class_display = { 0x4d36e968, 0xe325, 0x11ce, { 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18 } };
const GUID guid_class_system = { 0x4d36e97d, 0xe325, 0x11ce, { 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18 } };
const GUID guid_class_monitor = { 0x4d36e96e, 0xe325, 0x11ce, { 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18 } };
const GUID guid_display_arrival = { 0x1ca05180, 0xa699, 0x450a, { 0x9a, 0x0c, 0xde, 0x4f, 0xbe, 0x3d, 0xdd, 0x89 } };
const GUID guid_adapter_iface = { 0x5b45201d, 0xf2f2, 0x4f3b, { 0x85, 0xbb, 0x30, 0xff, 0x1f, 0x95, 0x35, 0x99 } };
const GUID guid_monitor_iface = { 0xe6f07b5f, 0xee97, 0x4a90, { 0xb0, 0x76, 0x33, 0xf5, 0x7b, 0xf4, 0xea, 0xa7 } };

const SimDevice sim_devices[] = {
    { "PCI\\VEN_8086&DEV_3E92&SUBSYS_00008086&REV_02\\3&11583659&0&10", &guid_class_display,
      "{4d36e968-e325-11ce-bfc1-08002be10318}\\0000", 1, { &guid_display_arrival, &guid_adapter_iface },
      "\\\\?\\PCI#VEN_8086&DEV_3E92&SUBSYS_00008086&REV_02#3&11583659&0&10#",
      "PCI bus 0, device 2, function 0", SIM_ADAPTER_NAME },
    { "ACPI\\PNP0A08\\0", &guid_class_system, "{4d36e97d-e325-11ce-bfc1-08002be10318}\\0000", -1,
      { NULL, NULL }, NULL, NULL, "PCI Express Root Complex" },
    { "DISPLAY\\SIM0001\\4&2f5b1a3c&0&UID4352", &guid_class_monitor, "{4d36e96e-e325-11ce-bfc1-08002be10318}\\0000", 0,
      { &guid_monitor_iface, NULL }, "\\\\?\\DISPLAY#SIM0001#4&2f5b1a3c&0&UID4352#", NULL, "Generic PnP Monitor" },
};
const int sim_device_count = sizeof sim_devices / sizeof sim_devices[0];

/* the panel's modes, preferred first; the EDID below lists the same ones */
const SimMode sim_modes[] = { { 1920, 1080, 60 }, { 1680, 1050, 60 }, { 1600, 900, 60 }, { 1280, 720, 60 }, { 1024, 768, 60 } };
const int sim_mode_count = sizeof sim_modes / sizeof sim_modes[0];

/* EDID 1.4 of a 34x19 cm panel "SIM Panel": 1920x1080@60 preferred, standard timings for the rest */
const uint8_t sim_edid[128] = {
    0x00, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0x00, 0x4d, 0x2d, 0x01, 0x00, 0x01, 0x00, 0x00, 0x00,
    0x01, 0x20, 0x01, 0x04, 0xa5, 0x22, 0x13, 0x78, 0x0a, 0xee, 0x91, 0xa3, 0x54, 0x4c, 0x99, 0x26,
    0x0f, 0x50, 0x54, 0x00, 0x08, 0x00, 0xb3, 0x00, 0xa9, 0xc0, 0x81, 0xc0, 0x01, 0x01, 0x01, 0x01,
    0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x02, 0x3a, 0x80, 0x18, 0x71, 0x38, 0x2d, 0x40, 0x58, 0x2c,
    0x45, 0x00, 0x58, 0xc2, 0x10, 0x00, 0x00, 0x1e, 0x00, 0x00, 0x00, 0xfd, 0x00, 0x38, 0x4b, 0x1e,
    0x53, 0x11, 0x00, 0x0a, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x00, 0x00, 0x00, 0xfc, 0x00, 'S',
    'I', 'M', ' ', 'P', 'a', 'n', 'e', 'l', 0x0a, 0x20, 0x20, 0x20, 0x00, 0x00, 0x00, 0x10, 0x00,
    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2f,
};

static __thread DWORD last_error;

void wh_set_error(DWORD err)
{
    last_error = err;
    errno = (int)err;
}

DWORD wh_get_error(void)
{
    return last_error;
}

size_t wh_wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

char *wh_w2u(const WCHAR *s)
{
    size_t n = wh_wlen(s), o = 0;
    char *out = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80)
            out[o++] = (char)c;
        else if (c < 0x800)
        {
            out[o++] = (char)(0xC0 | c >> 6);
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[o++] = (char)(0xE0 | c >> 12);
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[o++] = (char)(0xF0 | c >> 18);
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

WCHAR *wh_u2w(const char *s, size_t *bytes)
{
    size_t n = strlen(s), o = 0;
    WCHAR *out = malloc((n + 1) * sizeof(WCHAR));
    const unsigned char *p = (const unsigned char *)s;
    while (*p)
    {
        uint32_t c = *p++;
        if (c >= 0xF0 && p[0] && p[1] && p[2])
        {
            c = ((c & 7) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
            p += 3;
            c -= 0x10000;
            out[o++] = (WCHAR)(0xD800 + (c >> 10));
            out[o++] = (WCHAR)(0xDC00 + (c & 0x3FF));
            continue;
        }
        if (c >= 0xE0 && p[0] && p[1])
        {
            c = ((c & 0xF) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F);
            p += 2;
        }
        else if (c >= 0xC0 && p[0])
            c = ((c & 0x1F) << 6) | (*p++ & 0x3F);
        out[o++] = (WCHAR)c;
    }
    out[o++] = 0;
    if (bytes)
        *bytes = o * sizeof(WCHAR);
    return out;
}

void wh_put_w(WCHAR *dst, size_t chars, const char *src)
{
    WCHAR *w = wh_u2w(src, NULL);
    size_t n = wh_wlen(w);
    if (n >= chars)
        n = chars - 1;
    memcpy(dst, w, n * sizeof(WCHAR));
    memset(dst + n, 0, (chars - n) * sizeof(WCHAR));
    free(w);
}

int wh_guid_eq(const GUID *a, const GUID *b)
{
    return a && b && memcmp(a, b, sizeof(GUID)) == 0;
}

void wh_guid_str(const GUID *g, char out[39])
{
    snprintf(out, 39, "{%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x}", g->Data1, g->Data2, g->Data3,
             g->Data4[0], g->Data4[1], g->Data4[2], g->Data4[3], g->Data4[4], g->Data4[5], g->Data4[6], g->Data4[7]);
}

static char lib_dir[4096];

/* the folder is found once, when the library is loaded */
__attribute__((constructor)) static void find_lib_dir(void)
{
    Dl_info info;
    if (dladdr((void *)find_lib_dir, &info) && info.dli_fname && realpath(info.dli_fname, lib_dir))
        *strrchr(lib_dir, '/') = 0;
    else
        strcpy(lib_dir, ".");
}

const char *wh_lib_dir(void)
{
    return lib_dir;
}

double wh_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_BOOTTIME, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* The installed driver's own values, present until someone overwrites them: its description,
   version and date, and the driver-store folder that holds the sysman loader and vulkan (this library's folder, where the
   build puts them). The monitor's hardware key holds its EDID, as Windows keeps it. */
int reg_builtin(const char *key, const char *name, DWORD *type, const void **data, DWORD *len)
{
    static __thread char buf[4096];
    static __thread WCHAR wbuf[4096];
    const char *text = NULL;
    if (strcasecmp(key, DRIVER_KEY "{4d36e968-e325-11ce-bfc1-08002be10318}\\0000") == 0)
    {
        if (strcasecmp(name, "DriverDesc") == 0)
            text = SIM_ADAPTER_NAME;
        else if (strcasecmp(name, "DriverStorePathForMDF") == 0)
            text = wh_lib_dir();
        else if (strcasecmp(name, "DriverVersion") == 0)
            text = SIM_DRIVER_VERSION;
        else if (strcasecmp(name, "DriverDate") == 0)
            text = SIM_DRIVER_DATE;
    }
    snprintf(buf, sizeof buf, ENUM_KEY "%s\\Device Parameters", sim_devices[SIM_DEV_MONITOR].instance);
    if (strcasecmp(key, buf) == 0 && strcasecmp(name, "EDID") == 0)
    {
        *type = REG_BINARY;
        *data = sim_edid;
        *len = sizeof sim_edid;
        return 1;
    }
    if (!text)
        return 0;
    size_t bytes;
    WCHAR *w = wh_u2w(text, &bytes);
    memcpy(wbuf, w, bytes < sizeof wbuf ? bytes : sizeof wbuf);
    free(w);
    *type = REG_SZ;
    *data = wbuf;
    *len = (DWORD)bytes;
    return 1;
}

void sim_adapter_key(char *key, size_t n, const char *sub, ...)
{
    int len = snprintf(key, n, DRIVER_KEY "%s", sim_devices[SIM_DEV_ADAPTER].driver);
    if (!sub || len < 0 || (size_t)len + 1 >= n)
        return;
    key[len++] = '\\';
    va_list ap;
    va_start(ap, sub);
    vsnprintf(key + len, n - len, sub, ap);
    va_end(ap);
}

/* keys that exist on the machine from the start: the devices' hardware and driver keys */
int reg_builtin_key(const char *key)
{
    char buf[512];
    for (int i = 0; i < sim_device_count; i++)
    {
        snprintf(buf, sizeof buf, DRIVER_KEY "%s", sim_devices[i].driver);
        if (strcasecmp(key, buf) == 0)
            return 1;
        snprintf(buf, sizeof buf, ENUM_KEY "%s\\Device Parameters", sim_devices[i].instance);
        if (strcasecmp(key, buf) == 0)
            return 1;
    }
    return 0;
}
