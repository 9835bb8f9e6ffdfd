/*
 * wtsapi32 of the simulated machine: its sessions and the tokens of their users. Session 0 holds
 * the services and no user; session 1, the console, is active with the user that runs the
 * calling program logged on. A token is an object that CloseHandle (kernel32) releases.
 */
#include "host.h"
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_NO_TOKEN 1008
#define TOKEN_MAGIC 0x544F4B31u

typedef struct { DWORD SessionId; WCHAR *pWinStationName; int32_t State; } WTS_SESSION_INFOW;
typedef struct { uint32_t magic; uint32_t uid; } Token;

static const struct { const char *station; int32_t state; int has_user; } sessions[] = {
    { "Services", 4 /* WTSDisconnected */, 0 },
    { "Console", 0 /* WTSActive */, 1 },
};
#define SESSION_COUNT ((int)(sizeof sessions / sizeof sessions[0]))

/* one block: the entries, then their station names; WTSFreeMemory releases it */
EXPORT BOOL WTSEnumerateSessionsW(HANDLE hServer, DWORD Reserved, DWORD Version, WTS_SESSION_INFOW **ppSessionInfo, DWORD *pCount)
{
    if (hServer || Reserved || Version != 1 || !ppSessionInfo || !pCount)
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    size_t bytes = SESSION_COUNT * sizeof(WTS_SESSION_INFOW);
    for (int i = 0; i < SESSION_COUNT; i++)
        bytes += (strlen(sessions[i].station) + 1) * sizeof(WCHAR);
    WTS_SESSION_INFOW *info = malloc(bytes);
    WCHAR *names = (WCHAR *)(info + SESSION_COUNT);
    for (int i = 0; i < SESSION_COUNT; i++)
    {
        size_t chars = strlen(sessions[i].station) + 1;
        wh_put_w(names, chars, sessions[i].station);
        info[i] = (WTS_SESSION_INFOW){ (DWORD)i, names, sessions[i].state };
        names += chars;
    }
    *ppSessionInfo = info;
    *pCount = SESSION_COUNT;
    return 1;
}

EXPORT void WTSFreeMemory(void *pMemory)
{
    free(pMemory);
}

EXPORT BOOL WTSQueryUserToken(DWORD SessionId, HANDLE *phToken)
{
    if (!phToken)
    {
        wh_set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    if (SessionId >= (DWORD)SESSION_COUNT || !sessions[SessionId].has_user)
    {
        wh_set_error(SessionId >= (DWORD)SESSION_COUNT ? ERROR_FILE_NOT_FOUND : ERROR_NO_TOKEN);
        return 0;
    }
    Token *token = malloc(sizeof *token);
    *token = (Token){ TOKEN_MAGIC, (uint32_t)getuid() };
    *phToken = token;
    return 1;
}

EXPORT BOOL CloseHandle(HANDLE hObject)
{
    if ((uintptr_t)hObject < 0x10000 || ((Token *)hObject)->magic != TOKEN_MAGIC)
    {
        wh_set_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    ((Token *)hObject)->magic = 0;
    free(hObject);
    return 1;
}
