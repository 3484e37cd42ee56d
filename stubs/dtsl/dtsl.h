/* Stand-in for the vendor's dtsl.dll (resource strings, event/operation log, task
 * engine control, licence client, mail), written for this Linux host.
 * Shared declarations of libdtsl.so and its task engine dtcmd.exe. */
#ifndef DTSL_H
#define DTSL_H
#include <stdint.h>
#include <stddef.h>
#include <stdio.h>

enum { ST_SUCCESS, ST_FAILED, ST_CANCELED, ST_PAUSE, ST_IN_PROGRESS, ST_COMPLETE, ST_UNKNOWN };
enum { COMP_DTCMD = 8, NCOMP = 18 };
enum { SEV_INFO = 2, SEV_WARNING = 3, SEV_ERROR = 4, NSEV = 7 };
extern const char *comp_names[NCOMP];
extern const char *sev_names[NSEV];

#include "../text.h"

/* XML */
char *xml_raw(const char *xml, const char *tag, const char **next);
char *xml_get(const char *xml, const char *tag, const char **next);
char *map_path(const char *p);
char *read_file(const char *path);

/* the task XML */
struct pair { char *src, *dst; };
int task_parse(const char *xml, char **name, int *type, struct pair **pairs, char *err, size_t errlen);
void pairs_free(struct pair *p, int n);
int count_tree(const char *path, long long *objs, long long *bytes);

/* the store: a folder (DTSL_DATA) holding "lock", "operations", "events", and tasks/ with
 * <id>.xml (the task, from UtilCreateTask) and <id>.state (the engine's report:
 * "status progress end<TAB>message", replaced whole by rename) */
const char *data_dir(void);
int mkdir_data(void);
void put_str(FILE *f, const char *s);
char *store_field(char **line);
void event_add(uint32_t task, int comp, int sev, const char *msg);

#endif
