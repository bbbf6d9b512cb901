/*
 * Stand-in for the three INI-file calls of Windows' kernel32 that AppSettings makes
 * (GetPrivateProfileString, WritePrivateProfileString, GetPrivateProfileInt), for machines
 * without Windows. Mono loads it through the dllmap in TinyDownloader.exe.config. Strings arrive
 * as UTF-16, as CharSet.Unicode marshals them; the file itself is kept as UTF-8 text.
 * Like Windows: sections and keys match without regard to case, the default is copied when the
 * key is missing, a value is cut to the buffer, the count of characters copied is returned, and
 * writing a null value removes the key.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar;

static size_t wlen(const wchar *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    return n;
}

/* Converts n bytes from one encoding to another into out (cap bytes); returns bytes written. */
static size_t convert(const char *to, const char *from, const char *in, size_t n, char *out, size_t cap)
{
    iconv_t cd = iconv_open(to, from);
    char *src = (char *)in, *dst = out;
    size_t left = cap;
    iconv(cd, &src, &n, &dst, &left);
    iconv_close(cd);
    return cap - left;
}

static char *to_utf8(const wchar *s)
{
    if (!s)
        return NULL;
    size_t n = wlen(s) * 2, cap = n * 2 + 1;
    char *out = malloc(cap);
    out[convert("UTF-8", "UTF-16LE", (const char *)s, n, out, cap - 1)] = 0;
    return out;
}

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = malloc(size + 1);
    text[fread(text, 1, size, f)] = 0;
    fclose(f);
    return text;
}

static void trim(const char **a, const char **b)
{
    while (*a < *b && strchr(" \t\r", **a))
        (*a)++;
    while (*b > *a && strchr(" \t\r", (*b)[-1]))
        (*b)--;
}

static int same(const char *a, const char *b, const char *name)
{
    return (size_t)(b - a) == strlen(name) && strncasecmp(a, name, b - a) == 0;
}

/* Where a key stands in the text: its line and value, or else the end of its section. */
struct spot {
    const char *section_end; /* after the section's last entry; NULL when there is no section */
    const char *line, *line_end, *value;
    size_t value_len;
};

static void find(const char *text, const char *section, const char *key, struct spot *s)
{
    int inside = 0;
    memset(s, 0, sizeof *s);
    for (const char *p = text; *p;) {
        const char *end = strchr(p, '\n');
        const char *next = end ? end + 1 : p + strlen(p);
        const char *a = p, *b = end ? end : next;
        trim(&a, &b);
        if (a < b && *a == '[') {
            if (inside)
                return;
            const char *close = memchr(a, ']', b - a);
            const char *na = a + 1, *nb = close ? close : b;
            trim(&na, &nb);
            if (same(na, nb, section)) {
                inside = 1;
                s->section_end = next;
            }
        } else if (inside && a < b && *a != ';') {
            s->section_end = next;
            const char *eq = memchr(a, '=', b - a);
            const char *ka = a, *kb = eq ? eq : b;
            trim(&ka, &kb);
            if (eq && same(ka, kb, key)) {
                const char *va = eq + 1, *vb = b;
                trim(&va, &vb);
                s->line = p;
                s->line_end = next;
                s->value = va;
                s->value_len = vb - va;
                return;
            }
        }
        p = next;
    }
}

int GetPrivateProfileString(const wchar *section, const wchar *key, const wchar *def,
                            wchar *buffer, int size, const wchar *file)
{
    if (!buffer || size <= 0)
        return 0;
    char *sec = to_utf8(section), *name = to_utf8(key), *path = to_utf8(file);
    char *fallback = to_utf8(def);
    char *text = path ? read_file(path) : NULL;
    struct spot s = {0};
    if (text && sec && name)
        find(text, sec, name, &s);
    const char *value = s.value;
    size_t len = s.value_len;
    if (!value) {
        const char *a = fallback ? fallback : "", *b = a + strlen(a);
        while (b > a && b[-1] == ' ')
            b--;
        value = a;
        len = b - a;
    }
    size_t bytes = convert("UTF-16LE", "UTF-8", value, len, (char *)buffer, (size_t)(size - 1) * 2);
    int count = (int)(bytes / 2);
    buffer[count] = 0;
    free(sec);
    free(name);
    free(path);
    free(fallback);
    free(text);
    return count;
}

int GetPrivateProfileInt(const wchar *section, const wchar *key, int def, const wchar *file)
{
    wchar buffer[64];
    if (GetPrivateProfileString(section, key, NULL, buffer, 64, file) == 0)
        return def;
    char *value = to_utf8(buffer);
    int result = (int)strtol(value, NULL, 10);
    free(value);
    return result;
}

int WritePrivateProfileString(const wchar *section, const wchar *key, const wchar *value, const wchar *file)
{
    if (!section || !key || !file)
        return 0;
    char *sec = to_utf8(section), *name = to_utf8(key), *val = to_utf8(value), *path = to_utf8(file);
    char *text = read_file(path);
    if (!text)
        text = calloc(1, 1);
    struct spot s;
    find(text, sec, name, &s);
    /* The text from cut to resume is replaced by the new entry. */
    const char *cut, *resume;
    if (s.line) {
        cut = s.line;
        resume = s.line_end;
    } else {
        cut = resume = s.section_end ? s.section_end : text + strlen(text);
    }
    FILE *f = fopen(path, "wb");
    int ok = f != NULL;
    if (ok) {
        fwrite(text, 1, cut - text, f);
        if (cut > text && cut[-1] != '\n' && (val || !s.section_end))
            fputc('\n', f);
        if (!s.section_end && val)
            fprintf(f, "[%s]\n", sec);
        if (val)
            fprintf(f, "%s=%s\n", name, val);
        fputs(resume, f);
        ok = fclose(f) == 0;
    }
    free(sec);
    free(name);
    free(val);
    free(path);
    free(text);
    return ok;
}
