/*
 * kernel32 of the simulated machine: loading a library by its Windows file name (a bare name is
 * looked for next to this library, as Windows looks in the program's folder, also under the names
 * .NET gives native libraries on Linux), resolving its exports, freeing it; and the calling
 * thread's last error (LocalFree is in shell32.c).
 */
#define _GNU_SOURCE
#include "host.h"
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

EXPORT void *LoadLibraryW(const WCHAR *lpLibFileName)
{
    if (!lpLibFileName)
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return NULL;
    }
    char *name = wh_w2u(lpLibFileName), path[4200];
    for (char *p = name; *p; p++)
        if (*p == '\\')
            *p = '/';
    void *h = NULL;
    if (strchr(name, '/'))
        h = dlopen(name, RTLD_NOW | RTLD_LOCAL);
    else
    {
        const char *forms[] = { "%s/%s", "%s/%s.so", "%s/lib%s.so" };
        for (int i = 0; !h && i < 3; i++)
        {
            snprintf(path, sizeof path, forms[i], wh_lib_dir(), name);
            h = dlopen(path, RTLD_NOW | RTLD_LOCAL);
        }
        if (!h)
            h = dlopen(name, RTLD_NOW | RTLD_LOCAL);
    }
    free(name);
    if (!h)
        wh_set_error(ERROR_MOD_NOT_FOUND);
    return h;
}

EXPORT void *GetProcAddress(void *hModule, const char *lpProcName)
{
    /* a name below 0x10000 is an ordinal, which no library here exports by */
    void *p = hModule && (uintptr_t)lpProcName >= 0x10000 ? dlsym(hModule, lpProcName) : NULL;
    if (!p)
        wh_set_error(ERROR_PROC_NOT_FOUND);
    return p;
}

EXPORT BOOL FreeLibrary(void *hLibModule)
{
    if (!hLibModule || dlclose(hLibModule) != 0)
    {
        wh_set_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    return 1;
}

EXPORT DWORD GetLastError(void)
{
    return wh_get_error();
}
