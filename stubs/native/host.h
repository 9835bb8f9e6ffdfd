/*
 * Shared part of the native stand-in: Windows ABI types as fixed-width C types (on Linux x64 a
 * Windows LONG/DWORD/BOOL is 32 bits and .NET passes Unicode strings as UTF-16), the description
 * of the one simulated machine, and the file-backed registry that keeps everything that changes.
 */
#ifndef WINHOST_H
#define WINHOST_H

#include <stddef.h>
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint16_t WCHAR;
typedef uint32_t DWORD;
typedef int32_t LONG;
typedef int32_t BOOL;
typedef int32_t NTSTATUS;
typedef void *HANDLE;
typedef void *HKEY;

typedef struct { uint32_t LowPart; int32_t HighPart; } LUID;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

/* Win32 errors and NTSTATUS values the stand-in answers with */
#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_GEN_FAILURE 31
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_DATA 13
#define ERROR_NOT_FOUND 1168
#define STATUS_SUCCESS 0
#define STATUS_INVALID_PARAMETER ((NTSTATUS)0xC000000D)
#define STATUS_BUFFER_TOO_SMALL ((NTSTATUS)0xC0000023)
#define STATUS_NOT_SUPPORTED ((NTSTATUS)0xC00000BB)

#define REG_SZ 1
#define REG_BINARY 3
#define REG_DWORD 4
#define REG_MULTI_SZ 7

/* last error of the calling thread (GetLastError), also left in errno for SetLastError marshalling */
void wh_set_error(DWORD err);
DWORD wh_get_error(void);

/* strings: UTF-16 (as .NET passes Unicode strings) and UTF-8 (as it passes Ansi ones) */
size_t wh_wlen(const WCHAR *s);
char *wh_w2u(const WCHAR *s);                                   /* malloc'd UTF-8 copy */
WCHAR *wh_u2w(const char *s, size_t *bytes);                    /* malloc'd UTF-16 copy; bytes with NUL */
void wh_put_w(WCHAR *dst, size_t chars, const char *src);       /* UTF-8 -> fixed UTF-16 field */
int wh_guid_eq(const GUID *a, const GUID *b);
void wh_guid_str(const GUID *g, char out[39]);                  /* {xxxxxxxx-...} lowercase */
const char *wh_lib_dir(void);                                   /* folder this library was loaded from */
double wh_now(void);                                            /* machine clock: seconds since boot */

/* ---- the simulated machine ---- */
#define SIM_VENDOR_ID 0x8086
#define SIM_DEVICE_ID 0x3E92
#define SIM_REVISION 0x02
#define SIM_SUBSYS 0x00008086
#define SIM_TARGET_ID 0x1100           /* also the UID in the monitor's device path */
#define SIM_ADAPTER_NAME "Simulated Graphics Adapter"
#define SIM_GDI_NAME "\\\\.\\DISPLAY1"
#define SIM_MEMORY (16ULL << 30)       /* system memory */
#define SIM_DRIVER_VERSION "26.20.100.7158"
#define SIM_DRIVER_DATE "8-27-2019"        /* month-day-year, as the driver key keeps it */
#define SIM_EUS_PER_SUBSLICE 8
#define SIM_SUBSLICES_PER_SLICE 3
#define SIM_SLICES 1
#define SIM_MIN_MHZ 350
#define SIM_MAX_MHZ 1150
#define SIM_DEDICATED (128ULL << 20)   /* stolen video memory */
#define SIM_MIN_VIDMEM 64              /* MB */
#define SIM_WDDM_VERSION 2600          /* WDDM 2.6, as a 26.20 driver */
#define SIM_GOP_VERSION "9.0.1079"
#define SIM_PLATFORM_TYPE 2            /* mobile */
#define SIM_PRODUCT_FAMILY 20          /* a Gen9 family */
#define SIM_CPU_TYPE 3
double sim_gpu_temperature(void);      /* sysman.c: the GPU's temperature now, degrees C */

/* the header of a driver escape's private data (both escape generations) */
typedef struct { uint32_t reserved; uint16_t escapeVersion, fileVersion; uint32_t major, minor; } EscapeHeader;
extern const LUID sim_luid;
extern const uint8_t sim_edid[128];
extern const GUID guid_class_display, guid_class_system, guid_class_monitor;
extern const GUID guid_display_arrival, guid_adapter_iface, guid_monitor_iface;

/* devices of the machine, as SetupAPI enumerates them */
typedef struct
{
    const char *instance;       /* device instance id */
    const GUID *cls;            /* setup class */
    const char *driver;         /* driver key under Control\Class: {class}\NNNN */
    int parent;                 /* index of the parent device, -1 for the root */
    const GUID *ifaces[2];      /* device interface classes it exposes */
    const char *iface_path;     /* the device interface path (lowercase, as Windows gives it) */
    const char *location;       /* SPDRP_LOCATION_INFORMATION */
    const char *desc;           /* SPDRP_DEVICEDESC */
} SimDevice;
extern const SimDevice sim_devices[];
extern const int sim_device_count;
#define SIM_DEV_ADAPTER 0
#define SIM_DEV_MONITOR 2

/* display modes of the one display; the active one lives in the registry */
typedef struct { uint32_t w, h, hz; } SimMode;
extern const SimMode sim_modes[];
extern const int sim_mode_count;
typedef struct { int mode; int32_t x, y; uint32_t rotation, scaling; uint32_t disable_virtual; } DisplayState;
void display_state(DisplayState *st);
int display_apply(const DisplayState *st);

/* ---- registry (registry.c) ---- keys are full UTF-8 paths "HKEY_LOCAL_MACHINE\...", case-insensitive */
#define DRIVER_KEY "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Class\\"
#define ENUM_KEY "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\"
#define DISPLAY_CONFIG_KEY "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\GraphicsDrivers\\Configuration\\SIM0001\\00"
#define POWER_KEY "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Power\\User\\PowerSchemes"
LONG reg_get(const char *key, const char *name, DWORD *type, void *data, DWORD *len);
LONG reg_set(const char *key, const char *name, DWORD type, const void *data, DWORD len);
LONG reg_delete_tree(const char *key);                          /* the key, its values and subkeys */
LONG reg_delete_value(const char *key, const char *name);
int reg_key_exists(const char *key);
LONG reg_create_key(const char *key);
DWORD reg_get_dword(const char *key, const char *name, DWORD dflt);
LONG reg_set_dword(const char *key, const char *name, DWORD value);
/* the adapter's driver key, then \ and the printf-formatted subkey (sub NULL: the key itself) */
void sim_adapter_key(char *key, size_t n, const char *sub, ...) __attribute__((format(printf, 3, 4)));
HKEY reg_handle(const char *key);                               /* new open-key handle */
const char *reg_handle_path(HKEY h);                            /* NULL if not a key handle */

#endif
