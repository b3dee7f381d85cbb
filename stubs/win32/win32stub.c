/*
 * Stand-in for the few Windows API functions that the project imports and that Mono on Linux
 * lacks: kernel32 GetPrivateProfileString / WritePrivateProfileString (real INI reading and
 * writing), user32 GetActiveWindow (no active window: 0) and dwmapi DwmIsCompositionEnabled
 * (composition off). The build compiles it to libwin32stub.so and the dllmap files beside
 * BelreTo.dll and TSscan_Client.exe point those DLL names at it.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *read_file(const char *path)
{
    char *p = unix_path(path), *data = NULL;
    FILE *f = fopen(p, "rb");
    long n;
    free(p);
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = calloc(n + 1, 1);
    if (fread(data, 1, n, f) != (size_t)n)
        n = 0;
    data[n] = 0;
    fclose(f);
    return data;
}

/* Bounds of the trimmed text between s and e. */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s))
        (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1]))
        (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/*
 * Walks the lines of data. Returns the offset where the wanted key's line starts (or -1) and sets
 * *value and *value_end to its value, *section_end to the offset just after the section's last
 * non-blank line (-1 when the section is missing).
 */
static long find(const char *data, const char *section, const char *key,
                 const char **value, const char **value_end, long *section_end)
{
    const char *line = data;
    int in_section = 0;
    *section_end = -1;
    while (*line) {
        const char *end = strchr(line, '\n'), *s = line, *e;
        const char *next = end ? end + 1 : line + strlen(line);
        e = end ? end : next;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const char *close = memchr(s, ']', e - s);
            const char *ns = s + 1, *ne = close ? close : e;
            trim(&ns, &ne);
            in_section = same(ns, ne, section);
            if (in_section)
                *section_end = next - data;
        } else if (in_section && s < e && *s != ';') {
            const char *eq = memchr(s, '=', e - s);
            *section_end = next - data;
            if (eq) {
                const char *ks = s, *ke = eq, *vs = eq + 1, *ve = e;
                trim(&ks, &ke);
                trim(&vs, &ve);
                if (same(ks, ke, key)) {
                    *value = vs;
                    *value_end = ve;
                    return line - data;
                }
            }
        }
        line = next;
    }
    return -1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char *data = read_file(path);
    const char *vs = def ? def : "", *ve = vs + strlen(vs);
    long section_end;
    int n;
    if (size <= 0)
        return 0;
    if (data && section && key)
        find(data, section, key, &vs, &ve, &section_end);
    n = (int)(ve - vs);
    if (n > size - 1)
        n = size - 1;
    memcpy(ret, vs, n);
    ret[n] = 0;
    free(data);
    return n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char *data = read_file(path), *p;
    const char *vs, *ve;
    long at, section_end, rest;
    FILE *f;
    if (!section || !key || !val) {
        free(data);
        return 0;
    }
    if (!data)
        data = calloc(1, 1);
    at = find(data, section, key, &vs, &ve, &section_end);
    p = unix_path(path);
    f = fopen(p, "wb");
    free(p);
    if (!f) {
        free(data);
        return 0;
    }
    if (at >= 0) {
        /* replace the value of the existing line, keeping the rest of the file */
        const char *end = strchr(data + at, '\n');
        rest = end ? end - data : (long)strlen(data);
        if (end && end > data && end[-1] == '\r')
            rest--;
        fwrite(data, 1, at, f);
        fprintf(f, "%s=%s", key, val);
        fputs(data + rest, f);
    } else if (section_end >= 0) {
        /* a new key at the end of its section */
        fwrite(data, 1, section_end, f);
        if (section_end > 0 && data[section_end - 1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, val);
        fputs(data + section_end, f);
    } else {
        /* a new section at the end of the file */
        size_t n = strlen(data);
        fputs(data, f);
        if (n > 0 && data[n - 1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val);
    }
    fclose(f);
    free(data);
    return 1;
}

void *GetActiveWindow(void)
{
    return NULL;
}

int DwmIsCompositionEnabled(int *enabled)
{
    *enabled = 0;
    return 0;
}
