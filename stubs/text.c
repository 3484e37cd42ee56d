/* UTF-16 (the programs' strings) to and from UTF-8, for the stand-ins of dtsl.dll and
 * dpmc.dll (libdtsl.so, dtcmd.exe and libdpmc.so). */
#include "text.h"
#include <stdlib.h>
#include <string.h>

char *put_utf8(char *o, uint32_t c)
{
    if (c < 0x80) *o++ = c;
    else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 63); }
    else if (c < 0x10000) { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | (c >> 6 & 63); *o++ = 0x80 | (c & 63); }
    else { *o++ = 0xF0 | c >> 18; *o++ = 0x80 | (c >> 12 & 63); *o++ = 0x80 | (c >> 6 & 63); *o++ = 0x80 | (c & 63); }
    return o;
}

char *u16_to_utf8(const uint16_t *s)
{
    size_t n = 0;
    while (s && s[n]) n++;
    char *r = malloc(n * 3 + 1), *o = r;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        o = put_utf8(o, c);
    }
    *o = 0;
    return r;
}

uint16_t *utf8_to_u16(const char *s)
{
    const unsigned char *p = (const unsigned char *)(s ? s : "");
    uint16_t *r = malloc((strlen((const char *)p) + 1) * 2), *o = r;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 63);
        if (c >= 0x10000) { c -= 0x10000; *o++ = 0xD800 + (c >> 10); *o++ = 0xDC00 + (c & 0x3FF); }
        else *o++ = c;
    }
    *o = 0;
    return r;
}
