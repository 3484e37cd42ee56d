/* Stand-in for the vendor's dtsl.dll, written for this Linux host (built as libdtsl.so).
 * It replaces the resource strings (Rcmgr*), the event and operation log (Elog*), the task
 * engine control (Util*; the engine is dtcmd.exe from dtcmd.c), the licence client (Dtlic*:
 * the licence server always refuses) and the mail / send-home of the log.
 * Strings in are UTF-16 (uint16_t*); strings out are malloc'd UTF-8, freed by
 * HelperReleaseWstring / HelperReleaseString. Settings: DTSL_DATA, DTSL_DRIVES, DTSL_CONFIG,
 * DTSL_HOME (environment). */
#define _GNU_SOURCE
#include "dtsl.h"
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <netdb.h>
#include <pthread.h>
#include <signal.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pwd.h>
#include <sys/file.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct {
    uint32_t taskID, processID;
    int32_t operationType;
    uint32_t taskStatus;
    int32_t progress;
    uint32_t startTime, endTime;
    uint16_t *operationName, *userName, *message;
} OpRec;

typedef struct {
    uint32_t taskID, componentID, serverity, enterTime;
    uint16_t *message;
} EvRec;

static char *fmt(const char *f, ...)
{
    char *r;
    va_list ap;
    va_start(ap, f);
    if (vasprintf(&r, f, ap) < 0) r = strdup("");
    va_end(ap);
    return r;
}

/* ---- the operation store: "operations" in the store folder, one line per task
 *      "id seq pid start end status type progress<TAB>name<TAB>user<TAB>message".
 *      Only this library writes it, under the store lock (flock on "lock"); the engine,
 *      which may be stopped at any moment, reports through tasks/<id>.state instead. ---- */

struct op {
    uint32_t id, seq, pid, start, end, status;
    int32_t type, progress;
    char *name, *user, *msg;
};

static int store_lock(void)
{
    mkdir_data();
    char *path = fmt("%s/lock", data_dir());
    int fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
    free(path);
    if (fd >= 0) while (flock(fd, LOCK_EX) && errno == EINTR) {}
    return fd;
}

static void store_unlock(int fd)
{
    if (fd >= 0) close(fd);
}

static int ops_load(struct op **ops)
{
    int n = 0;
    *ops = NULL;
    char *path = fmt("%s/operations", data_dir()), *line = NULL;
    FILE *f = fopen(path, "r");
    size_t cap = 0;
    while (f && getline(&line, &cap, f) > 0) {
        struct op o;
        char *p = line;
        if (sscanf(p, "%u %u %u %u %u %u %d %d", &o.id, &o.seq, &o.pid, &o.start, &o.end,
                   &o.status, &o.type, &o.progress) != 8) continue;
        strsep(&p, "\t");
        o.name = store_field(&p);
        o.user = store_field(&p);
        o.msg = store_field(&p);
        *ops = realloc(*ops, (n + 1) * sizeof o);
        (*ops)[n++] = o;
    }
    if (f) fclose(f);
    free(line);
    free(path);
    return n;
}

static void ops_save(struct op *ops, int n)
{
    char *tmp = fmt("%s/operations.new", data_dir()), *path = fmt("%s/operations", data_dir());
    FILE *f = fopen(tmp, "w");
    for (int i = 0; f && i < n; i++) {
        struct op *o = &ops[i];
        fprintf(f, "%u %u %u %u %u %u %d %d\t", o->id, o->seq, o->pid, o->start, o->end,
                o->status, o->type, o->progress);
        put_str(f, o->name); fputc('\t', f);
        put_str(f, o->user); fputc('\t', f);
        put_str(f, o->msg); fputc('\n', f);
    }
    if (f && fclose(f) == 0) rename(tmp, path);
    free(tmp);
    free(path);
}

static void ops_free(struct op *ops, int n)
{
    for (int i = 0; i < n; i++) { free(ops[i].name); free(ops[i].user); free(ops[i].msg); }
    free(ops);
}

static struct op *ops_find(struct op *ops, int n, uint32_t id)
{
    for (int i = 0; i < n; i++) if (ops[i].id == id) return &ops[i];
    return NULL;
}

/* Gives o the next change number, so readers past their cursor see it again. */
static void op_touch(struct op *ops, int n, struct op *o)
{
    uint32_t max = 0;
    for (int i = 0; i < n; i++) if (ops[i].seq > max) max = ops[i].seq;
    o->seq = max + 1;
}

/* 0: no such engine process, 1: running, 2: stopped (SIGSTOP/SIGTSTP). */
static int proc_state(uint32_t pid)
{
    char path[64], buf[512];
    snprintf(path, sizeof path, "/proc/%u/stat", pid);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    size_t k = fread(buf, 1, sizeof buf - 1, f);
    fclose(f);
    buf[k] = 0;
    char *l = strchr(buf, '('), *r = strrchr(buf, ')');
    if (!l || !r || r - l - 1 != 9 || strncmp(l + 1, "dtcmd.exe", 9)) return 0;
    return r[2] == 'Z' || r[2] == 'X' ? 0 : r[2] == 'T' || r[2] == 't' ? 2 : 1;
}

/* Folds the engines' reports (tasks/<id>.state: "status progress end<TAB>message") into
 * the running tasks' records, and their process state: stopped from outside reads as
 * paused, continued as in progress, gone without a final report as failed. Returns the
 * number of records changed. */
static int ops_refresh(struct op *ops, int n)
{
    int changed = 0;
    for (int i = 0; i < n; i++) {
        struct op *o = &ops[i];
        if (o->status != ST_IN_PROGRESS && o->status != ST_PAUSE) continue;
        int st = proc_state(o->pid), progress = o->progress;
        char *path = fmt("%s/tasks/%u.state", data_dir(), o->id), *line = read_file(path), *p = line, *msg = NULL;
        uint32_t status = ST_IN_PROGRESS, end = 0;
        if (line && sscanf(line, "%u %d %u", &status, &progress, &end) == 3) { strsep(&p, "\t"); msg = store_field(&p); }
        if (status != ST_IN_PROGRESS) {
            o->status = status;
            o->progress = progress;
            o->end = end;
            free(o->msg);
            o->msg = msg ? msg : strdup("");
            msg = NULL;
            unlink(path);
        } else if (st == 0) {
            o->status = ST_FAILED;
            o->end = time(NULL);
            free(o->msg);
            o->msg = strdup("The task engine ended unexpectedly.");
            unlink(path);
        } else if (o->status != (st == 2 ? ST_PAUSE : ST_IN_PROGRESS) || o->progress != progress) {
            o->status = st == 2 ? ST_PAUSE : ST_IN_PROGRESS;
            o->progress = progress;
        } else st = -1;
        if (st != -1) { op_touch(ops, n, o); changed++; }
        if (o->status != ST_IN_PROGRESS && o->status != ST_PAUSE) {
            char *tmp = fmt("%s.tmp", path);
            unlink(tmp);
            free(tmp);
        }
        free(msg);
        free(line);
        free(path);
    }
    return changed;
}

/* ---- resource strings: RcmgrStrings.txt next to this library, lines "COMPONENT<TAB>ID<TAB>text";
 *      error IDs use component ERROR, numeric error codes component CODE ---- */

static char *strings;
static pthread_once_t strings_once = PTHREAD_ONCE_INIT;

/* The path of a file beside this library. */
static char *beside_lib(const char *name)
{
    Dl_info di;
    if (!dladdr((void *)beside_lib, &di) || !di.dli_fname) return fmt("./%s", name);
    const char *slash = strrchr(di.dli_fname, '/');
    return slash ? fmt("%.*s/%s", (int)(slash - di.dli_fname), di.dli_fname, name) : fmt("./%s", name);
}

static void strings_load(void)
{
    char *path = beside_lib("RcmgrStrings.txt");
    strings = read_file(path);
    free(path);
}

static char *lookup(const char *comp, const char *id)
{
    pthread_once(&strings_once, strings_load);
    size_t cl = strlen(comp), il = strlen(id);
    for (const char *l = strings; l && *l; l = strchr(l, '\n'), l = l ? l + 1 : NULL) {
        if (!strncmp(l, comp, cl) && l[cl] == '\t' && !strncmp(l + cl + 1, id, il) && l[cl + 1 + il] == '\t') {
            const char *t = l + cl + il + 2;
            return strndup(t, strcspn(t, "\r\n"));
        }
    }
    return strdup("");
}

EXPORT int32_t RcmgrInitializeWrapper(void) { pthread_once(&strings_once, strings_load); return 0; }
EXPORT int32_t RcmgrUninitializeWrapper(void) { return 0; }

EXPORT char *RcmgrGetString(const uint16_t *comp, const uint16_t *id)
{
    char *c = u16_to_utf8(comp), *i = u16_to_utf8(id), *r = lookup(c, i);
    free(c);
    free(i);
    return r;
}

EXPORT char *RcmgrGetErrorStringByID(const uint16_t *id)
{
    char *i = u16_to_utf8(id), *r = lookup("ERROR", i);
    free(i);
    return r;
}

EXPORT char *RcmgrGetErrorStringByCode(uint32_t code)
{
    char id[16];
    snprintf(id, sizeof id, "%u", code);
    return lookup("CODE", id);
}

EXPORT void HelperReleaseWstring(void *p) { free(p); }
EXPORT void HelperReleaseString(void *p) { free(p); }

/* No short (8.3) names on this host: the long name is the name given. */
EXPORT char *HelperGetLongPathName(const uint16_t *path) { return u16_to_utf8(path); }

EXPORT int32_t UtilRaiseUserPrivilegesWrapper(void *orig, void *newState)
{
    (void)orig; (void)newState;
    return 0;
}

/* ---- the log ---- */

static int log_handle;
EXPORT void *ElogConnectWrapper(void) { return &log_handle; }
EXPORT int32_t ElogDisconnectWrapper(void *h) { (void)h; return 0; }

EXPORT int32_t ElogLogWrapper(void *h, int32_t sev, int32_t comp, const uint16_t *msg)
{
    (void)h;
    char *m = u16_to_utf8(msg);
    event_add(0, comp, sev, m);
    free(m);
    return 0;
}

static int by_seq(const void *a, const void *b)
{
    const struct op *x = a, *y = b;
    return x->seq < y->seq ? -1 : x->seq > y->seq;
}

/* The operations changed since *cursor (a change number), the given <UserName>'s only when
 * the filter names one; at most *count. Writes back the new cursor and the number returned. */
EXPORT OpRec **ElogRetrieveOperationDataWrapper(void *h, const uint16_t *filter, int32_t *cursor, int32_t *count)
{
    (void)h;
    char *f = u16_to_utf8(filter), *user = xml_get(f, "UserName", NULL);
    struct op *ops;
    int fd = store_lock(), n = ops_load(&ops), k = 0;
    if (ops_refresh(ops, n)) ops_save(ops, n);
    store_unlock(fd);
    qsort(ops, n, sizeof *ops, by_seq);
    OpRec **arr = n ? malloc(n * sizeof *arr) : NULL;
    uint32_t cur = *cursor > 0 ? *cursor : 0;
    for (int i = 0; i < n; i++) {
        struct op *o = &ops[i];
        if (o->seq <= cur) continue;
        if (!user || !*user || !strcmp(user, o->user)) {
            if (k >= *count) break;
            OpRec *r = arr[k++] = malloc(sizeof *r);
            *r = (OpRec){ o->id, o->pid, o->type, o->status, o->progress, o->start, o->end,
                          utf8_to_u16(o->name), utf8_to_u16(o->user), utf8_to_u16(o->msg) };
        }
        cur = o->seq;
    }
    ops_free(ops, n);
    free(f);
    free(user);
    *cursor = cur;
    *count = k;
    return arr;
}

EXPORT void ElogReleaseOperationData(OpRec **arr, int32_t n)
{
    for (int i = 0; arr && i < n; i++) {
        free(arr[i]->operationName);
        free(arr[i]->userName);
        free(arr[i]->message);
        free(arr[i]);
    }
    free(arr);
}

/* Parses one events line: "time task component severity<TAB>message". */
static int event_parse(char *line, EvRec *e, char **msg)
{
    if (sscanf(line, "%u %u %u %u", &e->enterTime, &e->taskID, &e->componentID, &e->serverity) != 4) return -1;
    strsep(&line, "\t");
    *msg = store_field(&line);
    return 0;
}

static int in_list(const char *list, const char *item)
{
    size_t l = strlen(item);
    for (const char *p = list; p; p = strchr(p, ','), p = p ? p + 1 : NULL)
        if (!strncasecmp(p, item, l) && (p[l] == ',' || !p[l])) return 1;
    return 0;
}

/* The events after *cursor (a byte offset in the events file) that match the Events tab
 * filter <filter><taskid>ALL|1,2</taskid><component>ALL|DTCMD,..</component>
 * <debugLevel>INFO</debugLevel></filter>: those tasks, those components, at or above that level. */
EXPORT EvRec **ElogRetrieveEventDataWrapper(void *h, const uint16_t *filter, int32_t *cursor, int32_t *count)
{
    (void)h;
    char *f = u16_to_utf8(filter), *tasks = xml_get(f, "taskid", NULL), *comps = xml_get(f, "component", NULL);
    char *level = xml_get(f, "debugLevel", NULL), *line = NULL, *p;
    int minsev = 0, k = 0, cap = 0;
    for (int i = 0; level && i < NSEV; i++) if (!strcasecmp(level, sev_names[i])) minsev = i;
    if (tasks && (!*tasks || in_list(tasks, "ALL"))) { free(tasks); tasks = NULL; }
    if (comps && (!*comps || in_list(comps, "ALL"))) { free(comps); comps = NULL; }
    EvRec **arr = NULL;
    size_t lcap = 0;
    char path[PATH_MAX];
    snprintf(path, sizeof path, "%s/events", data_dir());
    FILE *ev = fopen(path, "r");
    long pos = *cursor > 0 ? *cursor : 0;
    if (ev && fseek(ev, 0, SEEK_END) == 0 && ftell(ev) < pos) pos = 0;
    if (ev) fseek(ev, pos, SEEK_SET);
    ssize_t len;
    while (ev && k < *count && (len = getline(&line, &lcap, ev)) > 0 && line[len - 1] == '\n') {
        EvRec e;
        char *msg, num[16];
        p = line;
        pos = ftell(ev);
        if (event_parse(p, &e, &msg)) continue;
        snprintf(num, sizeof num, "%u", e.taskID);
        if (e.serverity >= (uint32_t)minsev && (!tasks || in_list(tasks, num)) &&
            (!comps || (e.componentID < NCOMP && in_list(comps, comp_names[e.componentID])))) {
            if (k == cap) arr = realloc(arr, (cap = cap * 2 + 64) * sizeof *arr);
            e.message = utf8_to_u16(msg);
            *(arr[k++] = malloc(sizeof e)) = e;
        }
        free(msg);
    }
    if (ev) fclose(ev);
    free(line); free(f); free(tasks); free(comps); free(level);
    *cursor = pos;
    *count = k;
    return arr;
}

EXPORT void ElogReleaseEventData(EvRec **arr, int32_t n)
{
    for (int i = 0; arr && i < n; i++) { free(arr[i]->message); free(arr[i]); }
    free(arr);
}

/* Send home: the store's events are written to <DTSL_HOME>/<reference>.log instead of
 * being uploaded. */
EXPORT int32_t ElogSendHome(void *h, const uint16_t *reference)
{
    (void)h;
    char *ref = u16_to_utf8(reference), *dir, *path, *line = NULL, *msg;
    if (!*ref) { free(ref); return 1; }
    for (char *c = ref; *c; c++) if (*c == '/') *c = '_';
    dir = getenv("DTSL_HOME") ? strdup(getenv("DTSL_HOME")) : fmt("%s/home", data_dir());
    path = fmt("%s/%s.log", dir, ref);
    for (char *c = dir + 1; *c; c++) if (*c == '/') { *c = 0; mkdir(dir, 0777); *c = '/'; }
    mkdir(dir, 0777);
    int rc = 2;
    char *evpath = fmt("%s/events", data_dir());
    FILE *in = fopen(evpath, "r"), *out = fopen(path, "w");
    size_t cap = 0;
    while (in && out && getline(&line, &cap, in) > 0) {
        EvRec e;
        char when[32];
        if (event_parse(line, &e, &msg)) continue;
        time_t t = e.enterTime;
        struct tm tm;
        strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", gmtime_r(&t, &tm));
        fprintf(out, "%s UTC\ttask %u\t%s\t%s\t%s\n", when, e.taskID,
                e.componentID < NCOMP ? comp_names[e.componentID] : "UNKNOWN",
                e.serverity < NSEV ? sev_names[e.serverity] : "UNKNOWN", msg);
        free(msg);
    }
    if (in) fclose(in);
    if (out && fclose(out) == 0) rc = 0;
    free(line); free(evpath); free(path); free(dir); free(ref);
    return rc;
}

/* ---- tasks ---- */

/* Starts "cmd id" detached (double fork, new session) and returns the engine's pid once it
 * runs the engine (the close-on-exec pipe reaches EOF with just the pid in it). */
static pid_t spawn(const char *cmd, uint32_t id)
{
    char arg[16], buf[16];
    snprintf(arg, sizeof arg, "%u", id);
    char *argv[] = { (char *)cmd, arg, NULL };
    int p[2];
    pid_t g = -1, c;
    if (pipe2(p, O_CLOEXEC)) return -1;
    if ((c = fork()) == 0) {
        setsid();
        if ((g = fork()) == 0) {
            /* SIGTERM and SIGTSTP wait until the engine has its handlers; it unblocks them */
            sigset_t set;
            sigemptyset(&set);
            sigaddset(&set, SIGTERM);
            sigaddset(&set, SIGTSTP);
            sigprocmask(SIG_SETMASK, &set, NULL);
            int nul = open("/dev/null", O_RDWR);
            dup2(nul, 0); dup2(nul, 1); dup2(nul, 2);
            execv(cmd, argv);
            if (write(p[1], "E", 1) < 0) {}
            _exit(127);
        }
        if (write(p[1], &g, sizeof g) < 0) {}
        _exit(0);
    }
    close(p[1]);
    size_t got = 0;
    for (ssize_t k; c > 0 && got < sizeof buf && ((k = read(p[0], buf + got, sizeof buf - got)) > 0 || (k < 0 && errno == EINTR));)
        if (k > 0) got += k;
    close(p[0]);
    g = -1;
    if (got == sizeof g) memcpy(&g, buf, sizeof g);
    while (c > 0 && waitpid(c, NULL, 0) < 0 && errno == EINTR) {}
    return g;
}

/* Starts a task for the task XML with the engine at dtcmdPath and returns at once: result 0
 * and the task id, or a non-zero result and the reason. */
EXPORT char *UtilCreateTask(const uint16_t *dtcmdPath, const uint16_t *xml16, int32_t *result)
{
    char *p8 = u16_to_utf8(dtcmdPath), *cmd = map_path(p8), *xml = u16_to_utf8(xml16), *name, *ret;
    char err[PATH_MAX + 128];
    struct pair *pairs;
    int type, np = task_parse(xml, &name, &type, &pairs, err, sizeof err);
    free(p8);
    *result = 1;
    if (np < 0) { free(cmd); free(xml); return strdup(err); }
    pairs_free(pairs, np);
    if (access(cmd, X_OK)) {
        /* no engine where the caller looks (e.g. a test host elsewhere): the one beside us */
        char *own = beside_lib("dtcmd.exe");
        if (access(own, X_OK) == 0) { free(cmd); cmd = own; }
        else free(own);
    }
    if (access(cmd, X_OK)) {
        ret = fmt("Cannot start the task engine %s: %s", cmd, strerror(errno));
        free(cmd); free(xml); free(name);
        return ret;
    }
    struct op *ops;
    int fd = store_lock(), n = ops_load(&ops);
    uint32_t id = 1;
    for (int i = 0; i < n; i++) if (ops[i].id >= id) id = ops[i].id + 1;
    char *path = fmt("%s/tasks/%u.xml", data_dir(), id);
    FILE *f = fopen(path, "w");
    pid_t pid = -1;
    if (f && fputs(xml, f) >= 0 && fclose(f) == 0) pid = spawn(cmd, id);
    else if (f) fclose(f);
    if (pid > 0) {
        struct passwd *pw = getpwuid(getuid());
        ops = realloc(ops, (n + 1) * sizeof *ops);
        ops[n] = (struct op){ .id = id, .pid = pid, .start = time(NULL), .status = ST_IN_PROGRESS,
                              .type = type, .name = strdup(name),
                              .user = strdup(pw ? pw->pw_name : getenv("USER") ? getenv("USER") : ""),
                              .msg = strdup("") };
        op_touch(ops, n + 1, &ops[n]);
        ops_save(ops, ++n);
        *result = 0;
        ret = fmt("%u", id);
    } else {
        unlink(path);
        ret = fmt("The task engine %s cannot be started.", cmd);
    }
    store_unlock(fd);
    ops_free(ops, n);
    free(path); free(cmd); free(xml); free(name);
    return ret;
}

/* Cancel (SIGTERM, and SIGCONT in case it is stopped) or resume (SIGCONT) a running or
 * paused task. A cancel waits up to 5 s for the engine to record the end. */
static char *task_ctl(const uint16_t *taskid, int32_t *result, int cancel)
{
    char *s = u16_to_utf8(taskid), *msg = NULL;
    uint32_t id = strtoul(s, NULL, 10);
    free(s);
    struct op *ops;
    int fd = store_lock(), n = ops_load(&ops), wait = 0;
    int changed = ops_refresh(ops, n);
    struct op *o = ops_find(ops, n, id);
    if (!o) msg = fmt("Task %u does not exist.", id);
    else if (o->status != ST_IN_PROGRESS && o->status != ST_PAUSE) msg = fmt("Task %u has already ended.", id);
    else if (cancel) {
        kill(o->pid, SIGTERM);
        kill(o->pid, SIGCONT);
        wait = 1;
    } else {
        kill(o->pid, SIGCONT);
        if (o->status == ST_PAUSE) { o->status = ST_IN_PROGRESS; op_touch(ops, n, o); changed = 1; }
    }
    if (changed) ops_save(ops, n);
    ops_free(ops, n);
    store_unlock(fd);
    for (int i = 0; wait && i < 100; i++) {
        usleep(50000);
        fd = store_lock();
        n = ops_load(&ops);
        if (ops_refresh(ops, n)) ops_save(ops, n);
        o = ops_find(ops, n, id);
        wait = o && (o->status == ST_IN_PROGRESS || o->status == ST_PAUSE);
        ops_free(ops, n);
        store_unlock(fd);
    }
    *result = msg ? 1 : 0;
    return msg ? msg : strdup("");
}

EXPORT char *UtilKillTask(const uint16_t *dtcmdPath, const uint16_t *taskid, int32_t *result)
{
    (void)dtcmdPath;
    return task_ctl(taskid, result, 1);
}

EXPORT char *UtilResumeTask(const uint16_t *taskid, int32_t *result)
{
    return task_ctl(taskid, result, 0);
}

/* The number of files and folders the task would copy (each source and everything under
 * it); -1 when a source can't be read, -2 for a task without pairs. */
EXPORT int32_t UtilEstimateRAMRequirement(const uint16_t *xml16, int32_t showDlg)
{
    (void)showDlg;
    char *xml = u16_to_utf8(xml16), *name, err[256];
    struct pair *pairs;
    int type, np = task_parse(xml, &name, &type, &pairs, err, sizeof err);
    long long objs = 0, bytes = 0;
    free(xml);
    if (np < 0) return -2;
    for (int i = 0; i < np && objs >= 0; i++)
        if (count_tree(pairs[i].src, &objs, &bytes) < 0) objs = -1;
    pairs_free(pairs, np);
    free(name);
    return objs > INT32_MAX ? INT32_MAX : objs;
}

/* ---- licence client: the licence server always refuses ---- */

EXPORT int32_t DtlicClientValidateActkeyDateWrapper(void) { return 1; /* LIC_INVALID */ }
EXPORT uint32_t DtlicClientGetExpirationDateWrapper(void) { return 0; }
EXPORT void DtlicClientSetSchemeID(int32_t id) { (void)id; }
EXPORT int32_t DtlicClientMakeActPackage(const char *contractId) { (void)contractId; return 32001; /* DTLIC_LICENSE_INVALID_KEY */ }
EXPORT int32_t DtlicClientGetValueIntWrapper(int32_t id) { (void)id; return 0; }

/* The stored SMTP password: each byte XOR 0x5A, as hex. */
EXPORT char *DtlicEncript(const char *s)
{
    size_t n = strlen(s);
    char *r = malloc(2 * n + 1);
    for (size_t i = 0; i < n; i++) sprintf(r + 2 * i, "%02x", (unsigned char)s[i] ^ 0x5A);
    r[2 * n] = 0;
    return r;
}

EXPORT char *DtlicDecript(const char *s)
{
    size_t n = strlen(s) / 2;
    char *r = malloc(n + 1);
    unsigned v;
    for (size_t i = 0; i < n; i++) r[i] = sscanf(s + 2 * i, "%2x", &v) == 1 ? v ^ 0x5A : '?';
    r[n] = 0;
    return r;
}

/* ---- mail: plain SMTP with the EventLogSettings of the console's config file ---- */

static int smtp(int fd, int want, char *reply, size_t cap, const char *f, ...)
{
    if (f) {
        char *cmd;
        va_list ap;
        va_start(ap, f);
        int len = vasprintf(&cmd, f, ap);
        va_end(ap);
        if (len < 0) return -1;
        ssize_t w = 0;
        for (ssize_t k; w < len && ((k = send(fd, cmd + w, len - w, MSG_NOSIGNAL)) > 0 || errno == EINTR);)
            if (k > 0) w += k;
        free(cmd);
        if (w != len) return -1;
    }
    size_t used = 0;
    for (;;) {
        char line[1024], c = 0;
        size_t l = 0;
        while (c != '\n' && l < sizeof line - 1) {
            ssize_t k = recv(fd, &c, 1, 0); /* with a receive timeout, signals aren't restarted */
            if (k < 0 && errno == EINTR) continue;
            if (k != 1) return -1;
            line[l++] = c;
        }
        line[l] = 0;
        if (reply && used + l < cap) { memcpy(reply + used, line, l + 1); used += l; }
        if (l < 4 || line[3] != '-') return line[0] == want ? 0 : -1;
    }
}

static char *base64(const unsigned char *s, size_t n)
{
    static const char t[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    char *r = malloc(4 * (n + 2) / 3 + 1), *o = r;
    for (size_t i = 0; i < n; i += 3) {
        uint32_t v = s[i] << 16 | (i + 1 < n ? s[i + 1] << 8 : 0) | (i + 2 < n ? s[i + 2] : 0);
        *o++ = t[v >> 18];
        *o++ = t[v >> 12 & 63];
        *o++ = i + 1 < n ? t[v >> 6 & 63] : '=';
        *o++ = i + 2 < n ? t[v & 63] : '=';
    }
    *o = 0;
    return r;
}

/* 0 when the server accepted the mail; 1 settings missing or SSL asked, 2 no connection,
 * 3 refused by the server. */
EXPORT int32_t ElogSendEmail(void *h, const uint16_t *subject16, const uint16_t *body16)
{
    (void)h;
    const char *cfgpath = getenv("DTSL_CONFIG") ? getenv("DTSL_CONFIG") : "/usr/share/Dorritec/dBeamer/dBeamer.Config";
    char *cfg = read_file(cfgpath), *sec = cfg ? xml_raw(cfg, "EventLogSettings", NULL) : NULL;
    char *server = NULL, *port = NULL, *ssl = NULL, *from = NULL, *pass = NULL, *to = NULL;
    int rc = 1, fd = -1;
    if (sec) {
        server = xml_get(sec, "SMTPServer", NULL);
        port = xml_get(sec, "SMTPPort", NULL);
        ssl = xml_get(sec, "SSL", NULL);
        from = xml_get(sec, "EmailID", NULL);
        pass = xml_get(sec, "Psssword", NULL);
        to = xml_get(sec, "RecipientEmail", NULL);
    }
    struct addrinfo hints = { .ai_socktype = SOCK_STREAM }, *ai = NULL;
    if (!server || !*server || !to || !*to || (ssl && !strcasecmp(ssl, "true"))) goto out;
    rc = 2;
    if (getaddrinfo(server, port && *port ? port : "25", &hints, &ai)) goto out;
    struct timeval tv = { 10, 0 };
    for (struct addrinfo *a = ai; a && fd < 0; a = a->ai_next) {
        fd = socket(a->ai_family, a->ai_socktype | SOCK_CLOEXEC, 0);
        if (fd >= 0 && connect(fd, a->ai_addr, a->ai_addrlen)) { close(fd); fd = -1; }
        setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
    }
    if (fd < 0) goto out;
    rc = 3;
    char ehlo[4096] = "";
    if (smtp(fd, '2', NULL, 0, NULL)) goto out;
    if (smtp(fd, '2', ehlo, sizeof ehlo, "EHLO localhost\r\n") && smtp(fd, '2', NULL, 0, "HELO localhost\r\n")) goto out;
    if (pass && *pass && strstr(ehlo, "AUTH")) {
        char *pw = DtlicDecript(pass), *plain = fmt("%c%s%c%s", 0, from ? from : "", 0, pw);
        char *b = base64((unsigned char *)plain, 2 + strlen(from ? from : "") + strlen(pw));
        int bad = smtp(fd, '2', NULL, 0, "AUTH PLAIN %s\r\n", b);
        free(b); free(plain); free(pw);
        if (bad) goto out;
    }
    if (smtp(fd, '2', NULL, 0, "MAIL FROM:<%s>\r\n", from ? from : "")) goto out;
    rc = 0;
    char *rcpts = strdup(to), *save = NULL;
    for (char *r = strtok_r(rcpts, ",; ", &save); r && !rc; r = strtok_r(NULL, ",; ", &save))
        rc = smtp(fd, '2', NULL, 0, "RCPT TO:<%s>\r\n", r) ? 3 : 0;
    free(rcpts);
    if (rc || smtp(fd, '3', NULL, 0, "DATA\r\n")) { rc = 3; goto out; }
    char *subject = u16_to_utf8(subject16), *body = u16_to_utf8(body16), *msg = NULL;
    size_t len = 0;
    FILE *m = open_memstream(&msg, &len);
    fprintf(m, "From: <%s>\r\nTo: %s\r\nSubject: %s\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n",
            from ? from : "", to, subject);
    for (char *c = body, bol = 1; *c; c++) {
        if (bol && *c == '.') fputc('.', m);
        bol = *c == '\n';
        if (bol) fputs("\r\n", m);
        else if (*c != '\r') fputc(*c, m);
    }
    fputs("\r\n", m);
    fclose(m);
    rc = smtp(fd, '2', NULL, 0, "%s.\r\n", msg) ? 3 : 0;
    free(msg); free(subject); free(body);
    smtp(fd, '2', NULL, 0, "QUIT\r\n");
out:
    if (fd >= 0) close(fd);
    if (ai) freeaddrinfo(ai);
    free(cfg); free(sec); free(server); free(port); free(ssl); free(from); free(pass); free(to);
    return rc;
}
