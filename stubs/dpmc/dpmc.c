/*
 * Stand-in for the vendor's dpmc.dll, the client of a data-protection (DPM) server.
 * There is no such server here: this library serves a folder tree on this machine.
 *
 *   $DPMC_ROOT (default $HOME/dpmc)
 *     <server>/                       the DPM server, by the name typed in the programs
 *       <machine>/                    a protected machine
 *         <data source>/              a data source
 *           type                      optional: FS, SQL, EXCH, MOSS_SERVICE, MOSS_SEARCH or HYPERV
 *           <version>/                a recovery point; names sort by time, newest listed first
 *             ...                     what the version holds
 *
 * A file-system version holds the files and folders themselves. Any other version holds
 * containers (e.g. Full/C/... and <container>/<stamp>/C/...): a container opened from the
 * root lists every file beneath it by its path from the root, with backslashes.
 *
 * Handles are numbers into one table and are never reused; every object belongs to its
 * connection (files to their mount), so a stale or foreign handle gives DPMC_RC_INVALID_*.
 */
#define _GNU_SOURCE
#include "../text.h"
#include <dirent.h>
#include <dlfcn.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

enum { RC_OK = 0, RC_COMM_FAILURE = 2, RC_INVALID_DPMC_HANDLE = 10, RC_INVALID_REF_HANDLE,
       RC_INVALID_FILE_HANDLE, RC_NO_CHILD, RC_FILE_NOT_FOUND,
       RC_INVALID_TASK_INFO = 21, RC_ERR_BEAM = 23 };
enum { ATTR_NORMAL = 1, ATTR_DIRECTORY = 2 };
enum { K_FREE, K_CONN, K_MACHINE, K_DS, K_VERSION, K_MOUNT, K_FILE };

typedef struct { int32_t handle; uint16_t name[256]; } rec_t;
typedef struct { int32_t attr; uint16_t name[1024]; } fattr_t;
_Static_assert(sizeof(rec_t) == 516, "record size");
_Static_assert(sizeof(fattr_t) == 2052, "file attr size");

static const char *type_words[] = { "UNKNOWN", "FS", "SQL", "EXCH", "MOSS_SERVICE", "MOSS_SEARCH", "HYPERV" };
static const char *type_names[] = { "Unknown", "File System", "SQL Database", "Exchange Storage Group",
                                    "MOSS Service", "MOSS Search", "Hyper-V" };

typedef struct { int attr; char *name; } ent_t;
typedef struct {
    int kind, owner, parent, type; /* owner: connection (files: mount); parent: machine or data source */
    char *path;                    /* folder on disk */
    char *name;                    /* display name; for a file handle its path from the mount root */
    ent_t *ent; int n, pos;        /* file handle listing */
} obj_t;

static obj_t *tab;
static int ntab;

static int add(int kind, int owner, int parent, const char *path, const char *name)
{
    tab = realloc(tab, (ntab + 1) * sizeof *tab);
    obj_t *o = &tab[ntab];
    memset(o, 0, sizeof *o);
    o->kind = kind; o->owner = owner; o->parent = parent;
    o->path = strdup(path); o->name = strdup(name);
    return ++ntab;
}

static obj_t *get(intptr_t h, int kind)
{
    return (h > 0 && h <= ntab && tab[h - 1].kind == kind) ? &tab[h - 1] : NULL;
}

static void drop(int h)
{
    for (int i = 0; i < ntab; i++)
        if (tab[i].kind != K_FREE && tab[i].owner == h)
            drop(i + 1);
    obj_t *o = &tab[h - 1];
    for (int i = 0; i < o->n; i++)
        free(o->ent[i].name);
    free(o->ent); free(o->path); free(o->name);
    memset(o, 0, sizeof *o);
}

/* ---- text ---- */

/* UTF-8 into a UTF-16 buffer of max units, NUL-terminated, cut before a pair that does not fit */
static void put16(uint16_t *d, const char *s, int max)
{
    uint16_t *w = utf8_to_u16(s);
    int i = 0;
    while (w[i] && i + 1 < max) i++;
    if (w[i] && i > 0 && w[i - 1] >= 0xD800 && w[i - 1] < 0xDC00) i--;
    memcpy(d, w, i * sizeof *d);
    d[i] = 0;
    free(w);
}

static char *join(const char *a, const char *sep, const char *b)
{
    char *s;
    if (asprintf(&s, "%s%s%s", a, *a && *b ? sep : "", b) < 0) abort();
    return s;
}

/* ---- folders ---- */

static int is_dir(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static int by_name(const void *a, const void *b) { return strcmp(*(char **)a, *(char **)b); }

/* sorted entry names of a folder (all, or subfolders only); NULL-terminated, malloc'd */
static char **names(const char *dir, int dirs_only)
{
    DIR *d = opendir(dir);
    char **v = malloc(sizeof *v);
    int n = 0;
    struct dirent *e;
    while (d && (e = readdir(d))) {
        if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
            continue;
        char *p = join(dir, "/", e->d_name);
        int ok = !dirs_only || is_dir(p);
        free(p);
        if (!ok) continue;
        v = realloc(v, (n + 2) * sizeof *v);
        v[n++] = strdup(e->d_name);
    }
    if (d) closedir(d);
    qsort(v, n, sizeof *v, by_name);
    v[n] = NULL;
    return v;
}

static void free_names(char **v)
{
    for (char **p = v; *p; p++) free(*p);
    free(v);
}

static int read_type(const char *ds_dir)
{
    char *p = join(ds_dir, "/", "type"), word[32] = "FS";
    FILE *f = fopen(p, "r");
    free(p);
    if (f) {
        if (fscanf(f, "%31s", word) != 1) strcpy(word, "FS");
        fclose(f);
    }
    for (int t = 0; t < 7; t++)
        if (!strcasecmp(word, type_words[t])) return t;
    return 0;
}

/* reads the server folder: machines, data sources, versions (newest first) */
static void scan(int conn)
{
    char *server = strdup(tab[conn - 1].path);
    char **ms = names(server, 1);
    for (char **m = ms; *m; m++) {
        char *mp = join(server, "/", *m);
        int hm = add(K_MACHINE, conn, 0, mp, *m);
        char **ds = names(mp, 1);
        for (char **d = ds; *d; d++) {
            char *dp = join(mp, "/", *d);
            int hd = add(K_DS, conn, hm, dp, *d);
            tab[hd - 1].type = read_type(dp);
            char **vs = names(dp, 1);
            int nv = 0;
            while (vs[nv]) nv++;
            for (int i = nv - 1; i >= 0; i--) {
                char *vp = join(dp, "/", vs[i]);
                add(K_VERSION, conn, hd, vp, vs[i]);
                free(vp);
            }
            free_names(vs);
            free(dp);
        }
        free_names(ds);
        free(mp);
    }
    free_names(ms);
    free(server);
}

/* ---- connection ---- */

int dpmc_connect(const char *server, void **out)
{
    const char *root = getenv("DPMC_ROOT"), *home = getenv("HOME");
    if (!server || !*server || strchr(server, '/') || !strcmp(server, ".") || !strcmp(server, ".."))
        return RC_COMM_FAILURE;
    char *p, full[PATH_MAX];
    if (root && *root) p = join(root, "/", server);
    else if (asprintf(&p, "%s/dpmc/%s", home ? home : "", server) < 0) abort();
    int ok = realpath(p, full) && is_dir(full);
    free(p);
    if (!ok)
        return RC_COMM_FAILURE;
    int h = add(K_CONN, 0, 0, full, server);
    scan(h);
    *out = (void *)(intptr_t)h;
    return RC_OK;
}

int dpmc_disconnect(void *h)
{
    if (!get((intptr_t)h, K_CONN)) return RC_INVALID_DPMC_HANDLE;
    drop((intptr_t)h);
    return RC_OK;
}

int dpmc2_refresh(void *h)
{
    int conn = (intptr_t)h;
    if (!get(conn, K_CONN)) return RC_INVALID_DPMC_HANDLE;
    for (int i = 0; i < ntab; i++)
        if (tab[i].owner == conn && tab[i].kind >= K_MACHINE && tab[i].kind <= K_VERSION)
            drop(i + 1);
    scan(conn);
    return RC_OK;
}

/* the records of one kind of a connection under one parent (0: any) */
static int list(void *h, int kind, int parent, int16_t *count, rec_t **out)
{
    int conn = (intptr_t)h, n = 0;
    if (!get(conn, K_CONN)) return RC_INVALID_DPMC_HANDLE;
    if (parent && (!get(parent, kind - 1) || tab[parent - 1].owner != conn)) return RC_INVALID_REF_HANDLE;
    rec_t *r = malloc(sizeof *r);
    for (int i = 0; i < ntab; i++) {
        if (tab[i].kind != kind || tab[i].owner != conn || tab[i].parent != parent) continue;
        r = realloc(r, (n + 1) * sizeof *r);
        r[n].handle = i + 1;
        put16(r[n].name, tab[i].name, 256);
        n++;
    }
    *count = n;
    *out = r;
    return RC_OK;
}

int dpmc_get_machine_list(void *h, int16_t *count, rec_t **out) { return list(h, K_MACHINE, 0, count, out); }
int dpmc_get_ds_list(void *h, int32_t machine, int16_t *count, rec_t **out) { return list(h, K_DS, machine, count, out); }
int dpmc_get_version_list(void *h, int32_t ds, int16_t *count, rec_t **out) { return list(h, K_VERSION, ds, count, out); }
int dpmc_clean_machine_list(rec_t *r) { free(r); return RC_OK; }
int dpmc_clean_ds_list(rec_t *r) { free(r); return RC_OK; }
int dpmc_clean_version_list(rec_t *r) { free(r); return RC_OK; }

int dpmc_get_ds_type(void *h, int32_t ds, int32_t *typecode, uint16_t *type_name)
{
    if (!get((intptr_t)h, K_CONN)) return RC_INVALID_DPMC_HANDLE;
    obj_t *d = get(ds, K_DS);
    if (!d || d->owner != (intptr_t)h) return RC_INVALID_REF_HANDLE;
    *typecode = d->type;
    put16(type_name, type_names[d->type], 256);
    return RC_OK;
}

/* ---- mounts ---- */

int dpmc_mount_version(void *h, int32_t ds, int32_t version, void **out)
{
    int conn = (intptr_t)h;
    if (!get(conn, K_CONN)) return RC_INVALID_DPMC_HANDLE;
    obj_t *d = get(ds, K_DS), *v = get(version, K_VERSION);
    if (!d || d->owner != conn || !v || v->parent != ds) return RC_INVALID_REF_HANDLE;
    if (!is_dir(v->path)) return RC_FILE_NOT_FOUND;
    int type = d->type;
    int mp = add(K_MOUNT, conn, ds, v->path, v->name);
    tab[mp - 1].type = type;
    *out = (void *)(intptr_t)mp;
    return RC_OK;
}

int dpmc_unmount_version(void *mp)
{
    if (!get((intptr_t)mp, K_MOUNT)) return RC_INVALID_REF_HANDLE;
    drop((intptr_t)mp);
    return RC_OK;
}

int dpmc_mp_get_root_path(void *mp, char **out, int16_t *len)
{
    obj_t *m = get((intptr_t)mp, K_MOUNT);
    if (!m) return RC_INVALID_REF_HANDLE;
    *out = strdup(m->path);
    *len = strlen(m->path);
    return RC_OK;
}

int dpmc_mp_clean_root_path(char *p) { free(p); return RC_OK; }

/* ---- files ---- */

static void add_ent(obj_t *f, int attr, char *name)
{
    f->ent = realloc(f->ent, (f->n + 1) * sizeof *f->ent);
    f->ent[f->n].attr = attr;
    f->ent[f->n++].name = name;
}

/* every file at or beneath path, named by rel (its path from the mount root) */
static void walk(obj_t *f, const char *path, const char *rel)
{
    if (!is_dir(path)) {
        add_ent(f, ATTR_NORMAL, strdup(rel));
        return;
    }
    char **v = names(path, 0);
    for (char **e = v; *e; e++) {
        char *p = join(path, "/", *e), *r = join(rel, "\\", *e);
        walk(f, p, r);
        free(p); free(r);
    }
    free_names(v);
}

/* Opens (mp, NULL, "") the root, (mp, NULL, "\dir\sub") a path from the root, or
 * (mp, parent, name) a name below an open handle. */
int dpmc_mp_file_open(void *mp, void *parent, const uint16_t *child, void **out)
{
    int hm = (intptr_t)mp;
    obj_t *m = get(hm, K_MOUNT), *pf = parent ? get((intptr_t)parent, K_FILE) : NULL;
    if (!m) return RC_INVALID_REF_HANDLE;
    if (parent && (!pf || pf->owner != hm)) return RC_INVALID_FILE_HANDLE;
    char *c = u16_to_utf8(child), *s = c, *rel, *path;
    for (char *q = c; *q; q++) if (*q == '/') *q = '\\';
    while (*s == '\\') s++;
    rel = join(pf ? pf->name : "", "\\", s);
    path = join(m->path, "/", rel);
    for (char *q = path + strlen(m->path); *q; q++) if (*q == '\\') *q = '/';
    free(c);
    struct stat st;
    if (stat(path, &st) != 0) {
        free(rel); free(path);
        return RC_FILE_NOT_FOUND;
    }
    int type = m->type;
    int h = add(K_FILE, hm, 0, path, rel);
    obj_t *f = &tab[h - 1];
    if (type != 1 && *rel) {
        walk(f, path, rel);
    } else if (S_ISDIR(st.st_mode)) {
        char **v = names(path, 0);
        for (char **e = v; *e; e++) {
            char *p = join(path, "/", *e);
            add_ent(f, is_dir(p) ? ATTR_DIRECTORY : ATTR_NORMAL, strdup(*e));
            free(p);
        }
        free_names(v);
    }
    free(rel); free(path);
    *out = (void *)(intptr_t)h;
    return RC_OK;
}

static int fill(obj_t *f, fattr_t *out)
{
    if (f->pos >= f->n) return RC_NO_CHILD;
    out->attr = f->ent[f->pos].attr;
    put16(out->name, f->ent[f->pos].name, 1024);
    f->pos++;
    return RC_OK;
}

int dpmc_mp_file_getfirst(void *fh, fattr_t *out)
{
    obj_t *f = get((intptr_t)fh, K_FILE);
    if (!f) return RC_INVALID_FILE_HANDLE;
    f->pos = 0;
    return fill(f, out);
}

int dpmc_mp_file_getnext(void *fh, fattr_t *out)
{
    obj_t *f = get((intptr_t)fh, K_FILE);
    if (!f) return RC_INVALID_FILE_HANDLE;
    return fill(f, out);
}

int dpmc_mp_file_close(void *mp, void *fh)
{
    if (!get((intptr_t)mp, K_MOUNT)) return RC_INVALID_REF_HANDLE;
    obj_t *f = get((intptr_t)fh, K_FILE);
    if (!f || f->owner != (intptr_t)mp) return RC_INVALID_FILE_HANDLE;
    drop((intptr_t)fh);
    return RC_OK;
}

/* ---- restore: a task of the XML's pairs through the task engine of libdtsl.so ---- */

int dpmc_restore(const uint16_t *root, const uint16_t *xml, const uint16_t *dtprog, int32_t is_post_restore)
{
    (void)dtprog; (void)is_post_restore;
    char *r = u16_to_utf8(root);
    for (char *q = r; *q; q++) if (*q == '\\') *q = '/';
    int ok = is_dir(r);
    free(r);
    if (!ok) return RC_FILE_NOT_FOUND;
    if (!xml || !xml[0]) return RC_INVALID_TASK_INFO;

    Dl_info di;
    char self[PATH_MAX];
    if (!dladdr((void *)dpmc_restore, &di) || !realpath(di.dli_fname, self)) return RC_ERR_BEAM;
    *strrchr(self, '/') = 0;
    char *lib = join(self, "/", "libdtsl.so"), *cmd = join(self, "/", "dtcmd.exe");
    void *dl = dlopen(lib, RTLD_NOW);
    free(lib);
    void *(*create)(const uint16_t *, const uint16_t *, int32_t *) = dl ? dlsym(dl, "UtilCreateTask") : NULL;
    void (*release)(void *) = dl ? dlsym(dl, "HelperReleaseWstring") : NULL;
    if (!create) {
        fprintf(stderr, "dpmc_restore: %s\n", dlerror());
        free(cmd);
        return RC_ERR_BEAM;
    }
    uint16_t cmd16[PATH_MAX];
    put16(cmd16, cmd, PATH_MAX);
    free(cmd);
    int32_t result = -1;
    char *msg = create(cmd16, xml, &result);
    if (result != 0 && msg) fprintf(stderr, "dpmc_restore: %s\n", msg);
    if (release) release(msg);
    return result == 0 ? RC_OK : RC_ERR_BEAM;
}
