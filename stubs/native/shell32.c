/*
 * Native stand-in for shell32 CommandLineToArgvW and kernel32 LocalFree, which the installer
 * plug-in's library (Command.GetCommandLineArgs) calls to split its command line. Strings are
 * UTF-16, as the caller marshals them. The result is one block (the pointer array followed by the
 * strings) that LocalFree releases.
 */
#include "host.h"
#include <stdlib.h>

static int is_blank(WCHAR c)
{
    return c == ' ' || c == '\t';
}

/*
 * Windows rules: blanks separate arguments; the first argument (the program) ends at the next
 * blank, or at the closing quote if it starts with one, and backslashes are plain in it. Elsewhere
 * quotes group blanks into an argument, "" inside quotes is a literal quote, 2n backslashes before
 * a quote give n backslashes (the quote groups), 2n+1 give n backslashes and a literal quote, and
 * backslashes before anything else stay as they are.
 */
EXPORT WCHAR **CommandLineToArgvW(const WCHAR *cmd, int *argc)
{
    size_t len = 0;
    if (cmd == NULL || argc == NULL)
        return NULL;
    while (cmd[len])
        len++;

    /* At most len + 1 arguments, each no longer than the line. */
    WCHAR **argv = malloc((len + 2) * sizeof(WCHAR *) + (2 * len + 2) * sizeof(WCHAR));
    if (argv == NULL)
        return NULL;
    WCHAR *out = (WCHAR *)(argv + len + 2);
    const WCHAR *s = cmd;
    int n = 0;

    argv[n++] = out;
    if (*s == '"')
    {
        for (s++; *s && *s != '"'; s++)
            *out++ = *s;
        if (*s)
            s++;
    }
    else
    {
        while (*s && !is_blank(*s))
            *out++ = *s++;
    }
    *out++ = 0;

    for (;;)
    {
        while (is_blank(*s))
            s++;
        if (!*s)
            break;
        argv[n++] = out;
        int quoted = 0;
        while (*s && (quoted || !is_blank(*s)))
        {
            if (*s == '\\')
            {
                size_t slashes = 0;
                while (*s == '\\')
                {
                    slashes++;
                    s++;
                }
                if (*s == '"')
                {
                    for (size_t i = 0; i < slashes / 2; i++)
                        *out++ = '\\';
                    if (slashes % 2)
                        *out++ = *s++;
                }
                else
                {
                    for (size_t i = 0; i < slashes; i++)
                        *out++ = '\\';
                }
            }
            else if (*s == '"')
            {
                if (quoted && s[1] == '"')
                {
                    *out++ = '"';
                    s += 2;
                }
                else
                {
                    quoted = !quoted;
                    s++;
                }
            }
            else
            {
                *out++ = *s++;
            }
        }
        *out++ = 0;
    }
    argv[n] = NULL;
    *argc = n;
    return argv;
}

EXPORT void *LocalFree(void *block)
{
    free(block);
    return NULL;
}
