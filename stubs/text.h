/* UTF-16 (the programs' strings) to and from UTF-8, for the stand-ins in stubs/. */
#ifndef STUBS_TEXT_H
#define STUBS_TEXT_H
#include <stdint.h>

/* Writes code point c as UTF-8 at o and returns the end. */
char *put_utf8(char *o, uint32_t c);
/* NUL-terminated UTF-16 into malloc'd UTF-8. */
char *u16_to_utf8(const uint16_t *s);
/* UTF-8 (NULL is "") into malloc'd NUL-terminated UTF-16. */
uint16_t *utf8_to_u16(const char *s);
#endif
