/*
 * The machine's registry: keys and values kept in one text file, "registry", in the folder named
 * by WINHOST_DIR (default ~/.local/share/winhost), read and written under an flock on every call so
 * that every process sees the same machine. One line per key ("K\t<key>") or value
 * ("V\t<key>\t<name>\t<type>\t<hex data>"); keys and names compare case-insensitively.
 * The advapi32 functions over it are at the end.
 */
#define _GNU_SOURCE
#include "host.h"
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>

int reg_builtin(const char *key, const char *name, DWORD *type, const void **data, DWORD *len);
int reg_builtin_key(const char *key);

typedef struct { char *key, *name; DWORD type, len; uint8_t *data; } Entry; /* name NULL: a key */
typedef struct { Entry *e; int n, cap; int lock; char path[4200]; } Db;

static void mkdirs(char *path)
{
    for (char *p = path + 1; *p; p++)
        if (*p == '/')
        {
            *p = 0;
            mkdir(path, 0755);
            *p = '/';
        }
    mkdir(path, 0755);
}

static void unescape(char *s)
{
    char *o = s;
    for (; *s; s++)
    {
        unsigned v;
        if (*s == '%' && sscanf(s + 1, "%2x", &v) == 1)
        {
            *o++ = (char)v;
            s += 2;
        }
        else
            *o++ = *s;
    }
    *o = 0;
}

static void put_escaped(FILE *f, const char *s)
{
    for (; *s; s++)
        if (*s == '%' || *s == '\t' || *s == '\n' || *s == '\r')
            fprintf(f, "%%%02x", (unsigned char)*s);
        else
            fputc(*s, f);
}

static Entry *add(Db *db)
{
    if (db->n == db->cap)
    {
        db->cap = db->cap ? db->cap * 2 : 64;
        db->e = realloc(db->e, db->cap * sizeof(Entry));
    }
    Entry *e = &db->e[db->n++];
    memset(e, 0, sizeof *e);
    return e;
}

/* opens the store under the lock (exclusive when it will be written) and reads it */
static void db_open(Db *db, int write)
{
    memset(db, 0, sizeof *db);
    const char *dir = getenv("WINHOST_DIR");
    char folder[4096];
    if (dir && *dir)
        snprintf(folder, sizeof folder, "%s", dir);
    else
        snprintf(folder, sizeof folder, "%s/.local/share/winhost", getenv("HOME") ? getenv("HOME") : "/tmp");
    mkdirs(folder);
    snprintf(db->path, sizeof db->path, "%s/registry.lock", folder);
    db->lock = open(db->path, O_RDWR | O_CREAT | O_CLOEXEC, 0644);
    if (db->lock >= 0)
        flock(db->lock, write ? LOCK_EX : LOCK_SH);
    snprintf(db->path, sizeof db->path, "%s/registry", folder);
    FILE *f = fopen(db->path, "r");
    if (!f)
        return;
    char *line = NULL;
    size_t cap = 0;
    while (getline(&line, &cap, f) > 0)
    {
        line[strcspn(line, "\r\n")] = 0;
        char *fields[5] = { 0 };
        int n = 0;
        for (char *p = line, *t; n < 5 && (t = strsep(&p, "\t")); )
            fields[n++] = t;
        if (n >= 2 && strcmp(fields[0], "K") == 0)
        {
            unescape(fields[1]);
            add(db)->key = strdup(fields[1]);
        }
        else if (n == 5 && strcmp(fields[0], "V") == 0)
        {
            Entry *e = add(db);
            unescape(fields[1]);
            unescape(fields[2]);
            e->key = strdup(fields[1]);
            e->name = strdup(fields[2]);
            e->type = (DWORD)strtoul(fields[3], NULL, 10);
            e->len = (DWORD)(strlen(fields[4]) / 2);
            e->data = malloc(e->len + 1);
            for (DWORD i = 0; i < e->len; i++)
            {
                unsigned v;
                sscanf(fields[4] + 2 * i, "%2x", &v);
                e->data[i] = (uint8_t)v;
            }
        }
    }
    free(line);
    fclose(f);
}

/* writes the store back (when asked), releases the lock and frees it */
static void db_close(Db *db, int save)
{
    if (save)
    {
        char tmp[4300];
        snprintf(tmp, sizeof tmp, "%s.%d", db->path, (int)getpid());
        FILE *f = fopen(tmp, "w");
        if (f)
        {
            for (int i = 0; i < db->n; i++)
            {
                Entry *e = &db->e[i];
                if (!e->key)
                    continue;
                fputs(e->name ? "V\t" : "K\t", f);
                put_escaped(f, e->key);
                if (e->name)
                {
                    fputc('\t', f);
                    put_escaped(f, e->name);
                    fprintf(f, "\t%u\t", e->type);
                    for (DWORD j = 0; j < e->len; j++)
                        fprintf(f, "%02x", e->data[j]);
                }
                fputc('\n', f);
            }
            fclose(f);
            rename(tmp, db->path);
        }
    }
    for (int i = 0; i < db->n; i++)
    {
        free(db->e[i].key);
        free(db->e[i].name);
        free(db->e[i].data);
    }
    free(db->e);
    if (db->lock >= 0)
        close(db->lock);
}

static Entry *find(Db *db, const char *key, const char *name)
{
    for (int i = 0; i < db->n; i++)
    {
        Entry *e = &db->e[i];
        if (e->key && strcasecmp(e->key, key) == 0 && (name ? e->name && strcasecmp(e->name, name) == 0 : !e->name))
            return e;
    }
    return NULL;
}

/* the key, or anything below it, is stored */
static int has_key(Db *db, const char *key)
{
    size_t n = strlen(key);
    for (int i = 0; i < db->n; i++)
        if (db->e[i].key && strncasecmp(db->e[i].key, key, n) == 0 && (db->e[i].key[n] == 0 || db->e[i].key[n] == '\\'))
            return 1;
    return reg_builtin_key(key);
}

LONG reg_get(const char *key, const char *name, DWORD *type, void *data, DWORD *len)
{
    Db db;
    db_open(&db, 0);
    Entry *e = find(&db, key, name ? name : "");
    const void *src = NULL;
    DWORD t = 0, n = 0;
    LONG rc = ERROR_SUCCESS;
    if (e)
    {
        src = e->data;
        t = e->type;
        n = e->len;
    }
    else if (!reg_builtin(key, name ? name : "", &t, &src, &n))
        rc = ERROR_FILE_NOT_FOUND;
    if (rc == ERROR_SUCCESS)
    {
        if (type)
            *type = t;
        if (data && len && *len < n)
            rc = ERROR_MORE_DATA;
        else if (data && len)
            memcpy(data, src, n);
        if (len)
            *len = n;
    }
    db_close(&db, 0);
    return rc;
}

LONG reg_set(const char *key, const char *name, DWORD type, const void *data, DWORD len)
{
    Db db;
    db_open(&db, 1);
    Entry *e = find(&db, key, name ? name : "");
    if (!e)
    {
        e = add(&db);
        e->key = strdup(key);
        e->name = strdup(name ? name : "");
    }
    free(e->data);
    e->type = type;
    e->len = len;
    e->data = malloc(len + 1);
    if (len)
        memcpy(e->data, data, len);
    db_close(&db, 1);
    return ERROR_SUCCESS;
}

LONG reg_delete_tree(const char *key)
{
    Db db;
    db_open(&db, 1);
    LONG rc = ERROR_FILE_NOT_FOUND;
    size_t n = strlen(key);
    for (int i = 0; i < db.n; i++)
    {
        Entry *e = &db.e[i];
        if (e->key && strncasecmp(e->key, key, n) == 0 && (e->key[n] == 0 || e->key[n] == '\\'))
        {
            free(e->key);
            e->key = NULL;
            rc = ERROR_SUCCESS;
        }
    }
    db_close(&db, rc == ERROR_SUCCESS);
    return rc;
}

LONG reg_delete_value(const char *key, const char *name)
{
    Db db;
    db_open(&db, 1);
    Entry *e = find(&db, key, name);
    if (e)
    {
        free(e->key);
        e->key = NULL;
    }
    db_close(&db, e != NULL);
    return e ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND;
}

int reg_key_exists(const char *key)
{
    Db db;
    db_open(&db, 0);
    int found = has_key(&db, key);
    db_close(&db, 0);
    return found;
}

LONG reg_create_key(const char *key)
{
    Db db;
    db_open(&db, 1);
    int save = !find(&db, key, NULL);
    if (save)
        add(&db)->key = strdup(key);
    db_close(&db, save);
    return ERROR_SUCCESS;
}

DWORD reg_get_dword(const char *key, const char *name, DWORD dflt)
{
    DWORD type, v, len = sizeof v;
    return reg_get(key, name, &type, &v, &len) == ERROR_SUCCESS && type == REG_DWORD && len == sizeof v ? v : dflt;
}

LONG reg_set_dword(const char *key, const char *name, DWORD value)
{
    return reg_set(key, name, REG_DWORD, &value, sizeof value);
}

/* ---- key handles: the predefined roots, or an open key naming its full path ---- */

#define KEY_MAGIC 0x4B455931u
typedef struct { uint32_t magic; char path[]; } KeyHandle;
static const char *roots[] = { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS",
                               "HKEY_PERFORMANCE_DATA", "HKEY_CURRENT_CONFIG" };

HKEY reg_handle(const char *key)
{
    KeyHandle *h = malloc(sizeof *h + strlen(key) + 1);
    h->magic = KEY_MAGIC;
    strcpy(h->path, key);
    return h;
}

/* HKEY_LOCAL_MACHINE is (HKEY)(LONG)0x80000002: sign-extended, or zero-extended by some callers */
static int root_index(HKEY h)
{
    uint64_t v = (uint64_t)(uintptr_t)h;
    return (v >> 32 == 0 || v >> 32 == 0xFFFFFFFFu) && (uint32_t)v >= 0x80000000u && (uint32_t)v <= 0x80000005u
        ? (int)((uint32_t)v - 0x80000000u) : -1;
}

const char *reg_handle_path(HKEY h)
{
    uint64_t v = (uint64_t)(uintptr_t)h;
    if (root_index(h) >= 0)
        return roots[root_index(h)];
    if (v < 0x10000 || v == (uint64_t)-1 || ((KeyHandle *)h)->magic != KEY_MAGIC)
        return NULL;
    return ((KeyHandle *)h)->path;
}

/* path of sub below the open key h, in a malloc'd string (NULL if h is no key) */
static char *subkey_path(HKEY h, const char *sub)
{
    const char *base = reg_handle_path(h);
    if (!base)
        return NULL;
    char *p = malloc(strlen(base) + (sub ? strlen(sub) : 0) + 2);
    strcpy(p, base);
    if (sub && *sub)
    {
        while (*sub == '\\')
            sub++;
        strcat(p, "\\");
        strcat(p, sub);
        for (size_t n = strlen(p); n && p[n - 1] == '\\'; n--)
            p[n - 1] = 0;
    }
    return p;
}

/* ---- advapi32 (Unicode) ---- */

EXPORT LONG RegOpenKeyExW(HKEY hKey, const WCHAR *lpSubKey, DWORD ulOptions, DWORD samDesired, HKEY *phkResult)
{
    (void)ulOptions;
    (void)samDesired;
    char *sub = lpSubKey ? wh_w2u(lpSubKey) : NULL;
    char *path = subkey_path(hKey, sub);
    free(sub);
    LONG rc = !path ? ERROR_INVALID_HANDLE : reg_key_exists(path) || !strchr(path, '\\') ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND;
    if (phkResult)
        *phkResult = rc == ERROR_SUCCESS ? reg_handle(path) : NULL;
    free(path);
    return rc;
}

EXPORT LONG RegCreateKeyExW(HKEY hKey, const WCHAR *lpSubKey, DWORD Reserved, WCHAR *lpClass, DWORD dwOptions,
                            DWORD samDesired, void *lpSecurityAttributes, HKEY *phkResult, DWORD *lpdwDisposition)
{
    (void)Reserved, (void)lpClass, (void)dwOptions, (void)samDesired, (void)lpSecurityAttributes;
    char *sub = lpSubKey ? wh_w2u(lpSubKey) : NULL;
    char *path = subkey_path(hKey, sub);
    free(sub);
    if (!path)
        return ERROR_INVALID_HANDLE;
    int existed = reg_key_exists(path);
    if (!existed)
        reg_create_key(path);
    if (lpdwDisposition)
        *lpdwDisposition = existed ? 2 /* REG_OPENED_EXISTING_KEY */ : 1 /* REG_CREATED_NEW_KEY */;
    if (phkResult)
        *phkResult = reg_handle(path);
    free(path);
    return ERROR_SUCCESS;
}

EXPORT LONG RegQueryValueExW(HKEY hKey, const WCHAR *lpValueName, DWORD *lpReserved, DWORD *lpType, uint8_t *lpData, DWORD *lpcbData)
{
    (void)lpReserved;
    const char *key = reg_handle_path(hKey);
    if (!key)
        return ERROR_INVALID_HANDLE;
    if (lpData && !lpcbData)
        return ERROR_INVALID_PARAMETER;
    char *name = lpValueName ? wh_w2u(lpValueName) : strdup("");
    LONG rc = reg_get(key, name, lpType, lpData, lpcbData);
    free(name);
    return rc;
}

EXPORT LONG RegSetValueExW(HKEY hKey, const WCHAR *lpValueName, DWORD Reserved, DWORD dwType, const uint8_t *lpData, DWORD cbData)
{
    (void)Reserved;
    const char *key = reg_handle_path(hKey);
    if (!key || !strchr(key, '\\'))
        return key ? ERROR_ACCESS_DENIED : ERROR_INVALID_HANDLE;
    char *name = lpValueName ? wh_w2u(lpValueName) : strdup("");
    LONG rc = reg_set(key, name, dwType, lpData, lpData ? cbData : 0);
    free(name);
    return rc;
}

EXPORT LONG RegDeleteValueW(HKEY hKey, const WCHAR *lpValueName)
{
    const char *key = reg_handle_path(hKey);
    if (!key)
        return ERROR_INVALID_HANDLE;
    char *name = lpValueName ? wh_w2u(lpValueName) : strdup("");
    LONG rc = reg_delete_value(key, name);
    free(name);
    return rc;
}

EXPORT LONG RegCloseKey(HKEY hKey)
{
    const char *key = reg_handle_path(hKey);
    if (!key)
        return ERROR_INVALID_HANDLE;
    if (root_index(hKey) < 0)
    {
        ((KeyHandle *)hKey)->magic = 0;
        free(hKey);
    }
    return ERROR_SUCCESS;
}
