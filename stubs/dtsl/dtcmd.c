/* Stand-in for the vendor's task engine dtcmd.exe that sits beside dtsl.dll, written for
 * this Linux host. UtilCreateTask (libdtsl.so) starts it detached as "dtcmd.exe <task id>";
 * it reads the task XML the library left in the store, copies each source (file or folder,
 * recursively) to its target, and reports its progress and end in the store (tasks/<id>.state,
 * which the library folds into the operation record) along with its DTCMD events.
 * SIGTERM cancels it; SIGSTOP (or SIGTSTP) and SIGCONT pause and resume it. */
#define _GNU_SOURCE
#include "dtsl.h"
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

static volatile sig_atomic_t cancel;
static uint32_t task;
static long long total, done, nfiles, ndirs;
static int lastpct = -1;
static char err[PATH_MAX + 256];

static void on_term(int sig) { (void)sig; cancel = 1; }
/* The engine runs in an orphaned process group, where the kernel drops SIGTSTP: stop here. */
static void on_tstp(int sig) { (void)sig; raise(SIGSTOP); }

/* Reports the task's state to the library through tasks/<id>.state, replaced whole by
 * rename: the engine never takes the store lock, since it may be stopped at any moment. */
static void report(int status, int progress, const char *msg)
{
    char path[PATH_MAX], tmp[PATH_MAX + 8];
    snprintf(path, sizeof path, "%s/tasks/%u.state", data_dir(), task);
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    FILE *f = fopen(tmp, "w");
    if (!f) return;
    fprintf(f, "%d %d %u\t", status, progress, status == ST_IN_PROGRESS ? 0 : (uint32_t)time(NULL));
    put_str(f, msg);
    fputc('\n', f);
    if (fclose(f) == 0) rename(tmp, path);
}

static void step(long long n)
{
    done += n;
    int pct = total ? done * 100 / total : 100;
    if (pct > 99) pct = 99;
    if (pct != lastpct) report(ST_IN_PROGRESS, lastpct = pct, "");
}

static int fail(const char *what, const char *path)
{
    snprintf(err, sizeof err, "%s %s: %s", what, path, strerror(errno));
    return -1;
}

static void mkdir_parents(const char *path)
{
    char *p = strdup(path);
    for (char *c = p + 1; *c; c++)
        if (*c == '/') { *c = 0; mkdir(p, 0777); *c = '/'; }
    free(p);
}

/* 0 copied, -1 failed (err says why), 1 canceled. */
static int copy_tree(const char *src, const char *dst)
{
    static char buf[1 << 20];
    struct stat st;
    if (cancel) return 1;
    if (lstat(src, &st)) return fail("Cannot read", src);
    if (S_ISDIR(st.st_mode)) {
        if (mkdir(dst, (st.st_mode & 0777) | 0700) && errno != EEXIST) return fail("Cannot create folder", dst);
        DIR *d = opendir(src);
        if (!d) return fail("Cannot read folder", src);
        step(1);
        ndirs++;
        struct dirent *e;
        int rc = 0;
        char s[PATH_MAX], t[PATH_MAX];
        while (!rc && (e = readdir(d))) {
            if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
            snprintf(s, sizeof s, "%s/%s", src, e->d_name);
            snprintf(t, sizeof t, "%s/%s", dst, e->d_name);
            rc = copy_tree(s, t);
        }
        closedir(d);
        return rc;
    }
    if (S_ISLNK(st.st_mode)) {
        ssize_t k = readlink(src, buf, sizeof buf - 1);
        if (k < 0) return fail("Cannot read link", src);
        buf[k] = 0;
        unlink(dst);
        if (symlink(buf, dst)) return fail("Cannot create link", dst);
    } else if (S_ISREG(st.st_mode)) {
        int in = open(src, O_RDONLY), out = -1;
        if (in < 0) return fail("Cannot read", src);
        if ((out = open(dst, O_WRONLY | O_CREAT | O_TRUNC, st.st_mode & 0777)) < 0) {
            close(in);
            return fail("Cannot create", dst);
        }
        ssize_t k;
        while (!cancel && (k = read(in, buf, sizeof buf)) != 0) {
            if (k < 0 && errno == EINTR) continue;
            if (k < 0) { close(in); close(out); return fail("Cannot read", src); }
            for (ssize_t w, off = 0; off < k; off += w)
                if ((w = write(out, buf + off, k - off)) < 0) {
                    if (errno == EINTR) { w = 0; continue; }
                    close(in); close(out);
                    return fail("Cannot write", dst);
                }
            step(k);
        }
        close(in);
        if (close(out)) return fail("Cannot write", dst);
        if (cancel) return 1;
    }
    step(1);
    nfiles++;
    return 0;
}

static void finish(int status, int sev, const char *msg)
{
    char ev[sizeof err + 64];
    snprintf(ev, sizeof ev, "Task %u %s: %s", task,
             status == ST_SUCCESS ? "succeeded" : status == ST_CANCELED ? "canceled" : "failed", msg);
    event_add(task, COMP_DTCMD, sev, ev);
    report(status, status == ST_SUCCESS ? 100 : lastpct < 0 ? 0 : lastpct, msg);
    exit(status == ST_SUCCESS ? 0 : 1);
}

int main(int argc, char **argv)
{
    for (int fd = 3; fd < 1024; fd++) close(fd);
    if (argc < 2 || !(task = strtoul(argv[1], NULL, 10))) {
        fprintf(stderr, "usage: dtcmd.exe <task id>  (started by libdtsl.so UtilCreateTask)\n");
        return 2;
    }
    struct sigaction sa = { .sa_handler = on_term };
    sigaction(SIGTERM, &sa, NULL);
    sa.sa_handler = on_tstp;
    sigaction(SIGTSTP, &sa, NULL);
    sigset_t none;
    sigemptyset(&none);
    sigprocmask(SIG_SETMASK, &none, NULL); /* UtilCreateTask held them back until now */

    char path[PATH_MAX], *name, *xml;
    struct pair *pairs;
    int type, n;
    snprintf(path, sizeof path, "%s/tasks/%u.xml", data_dir(), task);
    if (!(xml = read_file(path))) finish(ST_FAILED, SEV_ERROR, "The task description cannot be read.");
    unlink(path);
    if ((n = task_parse(xml, &name, &type, &pairs, err, sizeof err)) < 0) finish(ST_FAILED, SEV_ERROR, err);
    snprintf(err, sizeof err, "Task %u (%s) started with %d source/target pair(s).", task, name, n);
    event_add(task, COMP_DTCMD, SEV_INFO, err);

    for (int i = 0; i < n; i++) {
        long long objs = 0;
        if (count_tree(pairs[i].src, &objs, &total) < 0) {
            fail("Cannot read source", pairs[i].src);
            finish(ST_FAILED, SEV_ERROR, err);
        }
        total += objs;
    }
    for (int i = 0; i < n; i++) {
        mkdir_parents(pairs[i].dst);
        int rc = copy_tree(pairs[i].src, pairs[i].dst);
        if (rc > 0) finish(ST_CANCELED, SEV_WARNING, "Canceled by the user.");
        if (rc < 0) finish(ST_FAILED, SEV_ERROR, err);
        char ev[2 * PATH_MAX + 32];
        snprintf(ev, sizeof ev, "Copied %s to %s.", pairs[i].src, pairs[i].dst);
        event_add(task, COMP_DTCMD, SEV_INFO, ev);
    }
    if (cancel) finish(ST_CANCELED, SEV_WARNING, "Canceled by the user.");
    snprintf(err, sizeof err, "%lld file(s) and %lld folder(s) copied.", nfiles, ndirs);
    finish(ST_SUCCESS, SEV_INFO, err);
}
