/* Stands in for the engine libraries' string handling: UTF-16 <-> UTF-8 for the file system. */
#include <stdlib.h>
#include <string.h>
#include "avengine.h"

size_t av_wlen(const wchar16 *s)
{
    size_t n = 0;
    if (s)
        while (s[n])
            n++;
    return n;
}

void av_wcopy(wchar16 *dst, size_t size, const wchar16 *src)
{
    size_t n = av_wlen(src);
    if (n >= size)
        n = size - 1;
    memcpy(dst, src, n * sizeof(wchar16));
    dst[n] = 0;
}

int av_wequal(const wchar16 *a, const wchar16 *b)
{
    size_t n = av_wlen(a);
    return n == av_wlen(b) && memcmp(a, b, n * sizeof(wchar16)) == 0;
}

/* Decodes UTF-8; code points beyond the BMP become surrogate pairs. */
void av_wfromutf8(wchar16 *dst, size_t size, const char *src)
{
    const unsigned char *s = (const unsigned char *)src;
    size_t n = 0;
    while (*s && n + 1 < size)
    {
        uint32_t c = *s++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra)
            c &= 0x3F >> extra;
        while (extra-- > 0 && (*s & 0xC0) == 0x80)
            c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000)
        {
            if (n + 2 >= size)
                break;
            c -= 0x10000;
            dst[n++] = (wchar16)(0xD800 | (c >> 10));
            dst[n++] = (wchar16)(0xDC00 | (c & 0x3FF));
        }
        else
            dst[n++] = (wchar16)c;
    }
    dst[n] = 0;
}

/* Encodes UTF-16 as a new NUL-terminated UTF-8 string, which the caller frees. */
char *av_wtoutf8(const wchar16 *src)
{
    size_t n = av_wlen(src);
    char *out = malloc(n * 3 + 1);
    size_t o = 0;
    if (!out)
        return NULL;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = src[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && src[i + 1] >= 0xDC00 && src[i + 1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (src[++i] - 0xDC00);
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c >= 0x800)
        {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c >= 0x80)
        {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
        else
            out[o++] = (char)c;
    }
    out[o] = 0;
    return out;
}
