/* Stand-in for the vendor's dtsl.dll, written for this Linux host: the parts shared by
 * libdtsl.so and its task engine dtcmd.exe (task XML, paths, the store). */
#define _GNU_SOURCE
#include "dtsl.h"
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

const char *comp_names[NCOMP] = { "ALL", "RSLT", "SYST", "UTIL", "ELOG", "NPIPE", "MSDF", "SOLTERO",
    "DTCMD", "DTEE", "DTXML", "DTMGR", "DTTASK", "DTMON", "DTSDK", "DTIOF", "DTLIC", "DTSRCM" };
const char *sev_names[NSEV] = { "DEBUG_LOUD", "DEBUG", "INFO", "WARNING", "ERROR", "FATAL", "OFF" };

/* ---- XML ---- */

/* Raw inner text of the next <tag>..</tag> (or empty <tag/>) at or after xml; NULL when
 * there is none. *next (if given) is set past the element. */
char *xml_raw(const char *xml, const char *tag, const char **next)
{
    size_t tl = strlen(tag);
    const char *p = xml;
    while (p && (p = strchr(p, '<'))) {
        p++;
        if (strncmp(p, tag, tl) || !strchr(" />", p[tl])) continue;
        const char *gt = strchr(p, '>');
        if (!gt) return NULL;
        if (gt[-1] == '/') { if (next) *next = gt + 1; return strdup(""); }
        const char *e = gt + 1;
        while ((e = strstr(e, "</")) && (strncmp(e + 2, tag, tl) || e[2 + tl] != '>')) e += 2;
        if (!e) return NULL;
        if (next) *next = e + 3 + tl;
        return strndup(gt + 1, e - gt - 1);
    }
    return NULL;
}

/* The same with the entities decoded and the surrounding white space (of an empty element
 * written indented) dropped. */
char *xml_get(const char *xml, const char *tag, const char **next)
{
    char *r = xml_raw(xml, tag, next), *o = r;
    for (const char *b = r; b && *b;) {
        const char *semi = *b == '&' ? strchr(b, ';') : NULL;
        if (!semi) { *o++ = *b++; continue; }
        if (b[1] == '#') o = put_utf8(o, b[2] == 'x' ? strtoul(b + 3, NULL, 16) : strtoul(b + 2, NULL, 10));
        else if (!strncmp(b, "&lt;", 4)) *o++ = '<';
        else if (!strncmp(b, "&gt;", 4)) *o++ = '>';
        else if (!strncmp(b, "&amp;", 5)) *o++ = '&';
        else if (!strncmp(b, "&quot;", 6)) *o++ = '"';
        else if (!strncmp(b, "&apos;", 6)) *o++ = '\'';
        else { *o++ = *b++; continue; }
        b = semi + 1;
    }
    if (o) {
        while (o > r && strchr(" \t\r\n", o[-1])) o--;
        *o = 0;
        memmove(r, r + strspn(r, " \t\r\n"), strlen(r + strspn(r, " \t\r\n")) + 1);
    }
    return r;
}

/* The code's Windows-style path on this host: backslashes become slashes, and a
 * drive-letter path X:\a\b lands in <DTSL_DRIVES>/X/a/b. */
char *map_path(const char *p)
{
    char *r;
    if (((p[0] | 32) >= 'a' && (p[0] | 32) <= 'z') && p[1] == ':') {
        const char *drives = getenv("DTSL_DRIVES");
        if (asprintf(&r, "%s%s/%c/%s", drives ? drives : data_dir(), drives ? "" : "/drives",
                     p[0] & ~32, p + 2 + (p[2] == '\\' || p[2] == '/')) < 0) return NULL;
    } else r = strdup(p);
    for (char *c = r; *c; c++) if (*c == '\\') *c = '/';
    return r;
}

char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    char *buf = NULL;
    size_t len = 0;
    FILE *m = open_memstream(&buf, &len);
    char tmp[65536];
    size_t k;
    while ((k = fread(tmp, 1, sizeof tmp, f)) > 0) fwrite(tmp, 1, k, m);
    fclose(f);
    fclose(m);
    return buf;
}

/* ---- the task XML: <Task><OperationName/><OperationType/><SourceTargetList>
 *      <SourceTargetPair><Source/><Target/><IsFile/></SourceTargetPair>... ---- */

int task_parse(const char *xml, char **name, int *type, struct pair **pairs, char *err, size_t errlen)
{
    int n = 0, idx = 0;
    *pairs = NULL;
    char *t = xml_get(xml, "OperationType", NULL);
    *type = t && (!strcasecmp(t, "VIEW") || !strcasecmp(t, "PROJECT")) ? 1 : 0;
    free(t);
    *name = xml_get(xml, "OperationName", NULL);
    if (!*name) *name = strdup("");
    const char *p = xml;
    char *blk;
    while ((blk = xml_raw(p, "SourceTargetPair", &p))) {
        char *s = xml_get(blk, "Source", NULL), *d = xml_get(blk, "Target", NULL);
        free(blk);
        idx++;
        if ((s && *s) || (d && *d)) {
            if (!s || !*s || !d || !*d) {
                snprintf(err, errlen, "Source/target pair %d has no %s.", idx, s && *s ? "target" : "source");
                free(s); free(d);
                pairs_free(*pairs, n);
                return -1;
            }
            *pairs = realloc(*pairs, (n + 1) * sizeof **pairs);
            (*pairs)[n].src = map_path(s);
            (*pairs)[n++].dst = map_path(d);
        }
        free(s); free(d);
    }
    if (!n) snprintf(err, errlen, "The task has no source/target pair.");
    return n ? n : -1;
}

void pairs_free(struct pair *p, int n)
{
    for (int i = 0; i < n; i++) { free(p[i].src); free(p[i].dst); }
    free(p);
}

/* Counts path itself and everything beneath it; -1 when something can't be read. */
int count_tree(const char *path, long long *objs, long long *bytes)
{
    struct stat st;
    if (lstat(path, &st)) return -1;
    ++*objs;
    if (S_ISREG(st.st_mode)) *bytes += st.st_size;
    if (!S_ISDIR(st.st_mode)) return 0;
    DIR *d = opendir(path);
    if (!d) return -1;
    struct dirent *e;
    int rc = 0;
    char sub[PATH_MAX];
    while (!rc && (e = readdir(d))) {
        if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
        snprintf(sub, sizeof sub, "%s/%s", path, e->d_name);
        rc = count_tree(sub, objs, bytes);
    }
    closedir(d);
    return rc;
}

/* ---- the store ---- */

/* DTSL_DATA, default $HOME/.dtsl; read on each use, so a setting made at run time counts. */
const char *data_dir(void)
{
    static __thread char dir[PATH_MAX];
    const char *d = getenv("DTSL_DATA"), *home = getenv("HOME");
    if (d && *d) snprintf(dir, sizeof dir, "%s", d);
    else snprintf(dir, sizeof dir, "%s/.dtsl", home ? home : "/tmp");
    return dir;
}

/* Creates the store folder and its tasks/ folder. */
int mkdir_data(void)
{
    char path[PATH_MAX];
    snprintf(path, sizeof path, "%s/tasks", data_dir());
    for (char *c = path + 1; *c; c++)
        if (*c == '/') { *c = 0; mkdir(path, 0777); *c = '/'; }
    return mkdir(path, 0777) && errno != EEXIST ? -1 : 0;
}

/* Store strings are kept on one line: backslash, tab and newline are escaped. */
void put_str(FILE *f, const char *s)
{
    for (; s && *s; s++)
        if (*s == '\\') fputs("\\\\", f);
        else if (*s == '\t') fputs("\\t", f);
        else if (*s == '\n') fputs("\\n", f);
        else if (*s != '\r') fputc(*s, f);
}

char *store_field(char **line)
{
    char *s = strsep(line, "\t\n"), *o = s;
    if (!s) return strdup("");
    for (char *i = s; *i; i++) *o++ = *i == '\\' && i[1] ? (*++i == 't' ? '\t' : *i == 'n' ? '\n' : *i) : *i;
    *o = 0;
    return strdup(s);
}

/* The engine may be stopped (SIGSTOP) at any moment, so it never holds the store lock:
 * an event is one O_APPEND write, which lands whole. */
void event_add(uint32_t task, int comp, int sev, const char *msg)
{
    char *line = NULL, path[PATH_MAX];
    size_t len = 0;
    FILE *m = open_memstream(&line, &len);
    fprintf(m, "%u %u %d %d\t", (uint32_t)time(NULL), task, comp, sev);
    put_str(m, msg);
    fputc('\n', m);
    fclose(m);
    snprintf(path, sizeof path, "%s/events", data_dir());
    int fd = open(path, O_WRONLY | O_APPEND | O_CREAT | O_CLOEXEC, 0666);
    if (fd < 0 && mkdir_data() == 0) fd = open(path, O_WRONLY | O_APPEND | O_CREAT | O_CLOEXEC, 0666);
    if (fd >= 0) {
        if (write(fd, line, len) < 0) {}
        close(fd);
    }
    free(line);
}
