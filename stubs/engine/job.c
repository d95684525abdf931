/*
 * job.c - jobs, options, debug output, variables, fields and declared tables.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h), which is not rebuilt here.
 */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>
#include <unistd.h>

/* ---- helpers ---- */
void buf_addn(Buf *b, const char *s, size_t n)
{
	if (b->n + n + 1 > b->cap)
	{
		b->cap = (b->n + n + 1) * 2;
		b->s = realloc(b->s, b->cap);
	}
	memcpy(b->s + b->n, s, n);
	b->n += n;
	b->s[b->n] = 0;
}

void buf_add(Buf *b, const char *s) { buf_addn(b, s ? s : "", s ? strlen(s) : 0); }
void buf_addc(Buf *b, char c) { buf_addn(b, &c, 1); }

void buf_printf(Buf *b, const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	char *s = NULL;
	if (vasprintf(&s, fmt, ap) >= 0)
	{
		buf_add(b, s);
		free(s);
	}
	va_end(ap);
}

char *buf_take(Buf *b)
{
	char *s = b->s ? b->s : strdup("");
	b->s = NULL;
	b->n = b->cap = 0;
	return s;
}

char *xstrdup(const char *s) { return strdup(s ? s : ""); }
void set_str(char **dst, const char *s) { char *c = xstrdup(s); free(*dst); *dst = c; }
int empty(const char *s) { return !s || !*s; }
int file_exists(const char *path) { return !empty(path) && access(path, F_OK) == 0; }
int starts_with(const char *s, const char *prefix) { return strncmp(s, prefix, strlen(prefix)) == 0; }

/* ---- global state ---- */
static pthread_mutex_t g_mutex;
static pthread_once_t g_once = PTHREAD_ONCE_INIT;
static Job **g_jobs;
static int g_njobs, g_nextHandle = 1, g_debug;
/* options set without a job (handle -1): the defaults of the jobs opened later */
static IntOpt *g_opts; static int g_nopts;
static StrOpt *g_sopts; static int g_nsopts;

typedef struct Sink { LlDebugSink fn; pthread_t thread; struct Sink *next; } Sink;
static Sink *g_sinks;

static void init_mutex(void)
{
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);   /* callbacks may call back in */
	pthread_mutex_init(&g_mutex, &a);
}

void eng_lock(void) { pthread_once(&g_once, init_mutex); pthread_mutex_lock(&g_mutex); }
void eng_unlock(void) { pthread_mutex_unlock(&g_mutex); }

Job *job_find(int handle)
{
	for (int i = 0; i < g_njobs; i++)
		if (g_jobs[i]->handle == handle)
			return g_jobs[i];
	return NULL;
}

const char *scratch_take(Job *j, int slot, char *text)
{
	free(j->scratch[slot]);
	return j->scratch[slot] = text;
}

const char *scratch(Job *j, int slot, const char *text) { return scratch_take(j, slot, xstrdup(text)); }

intptr_t *intopt(IntOpt **v, int *n, int key, int create)
{
	for (int i = 0; i < *n; i++)
		if ((*v)[i].key == key)
			return &(*v)[i].value;
	if (!create)
		return NULL;
	*v = realloc(*v, (*n + 1) * sizeof **v);
	(*v)[*n] = (IntOpt){ key, 0 };
	return &(*v)[(*n)++].value;
}

char **stropt(StrOpt **v, int *n, int key, int create)
{
	for (int i = 0; i < *n; i++)
		if ((*v)[i].key == key)
			return &(*v)[i].value;
	if (!create)
		return NULL;
	*v = realloc(*v, (*n + 1) * sizeof **v);
	(*v)[*n] = (StrOpt){ key, xstrdup("") };
	return &(*v)[(*n)++].value;
}

const char *job_stropt(Job *j, int option)
{
	char **s = stropt(&j->sopts, &j->nsopts, option, 0);
	return s ? *s : "";
}

const char *job_prnoptstr(Job *j, int option)
{
	char **s = stropt(&j->psopts, &j->npsopts, option, 0);
	return s ? *s : "";
}

const char *job_xparam(Job *j, const char *key)
{
	for (int i = 0; i < j->nxparams; i++)
		if (strcmp(j->xparams[i].name, key) == 0)
			return j->xparams[i].value;
	return "";
}

/* ---- debug output ---- */
static void debug_out(int level, const char *text)
{
	for (Sink *s = g_sinks; s; s = s->next)
		if (pthread_equal(s->thread, pthread_self()))
			s->fn(level, text);
	if (!(g_debug & LL_DEBUG_LOGTOFILE))
		return;
	for (int i = 0; i < g_njobs; i++)
	{
		const char *path = job_stropt(g_jobs[i], LL_OPTIONSTR_LOGFILEPATH);
		int seen = empty(path);
		for (int k = 0; k < i && !seen; k++)
			seen = strcmp(path, job_stropt(g_jobs[k], LL_OPTIONSTR_LOGFILEPATH)) == 0;
		FILE *f = seen ? NULL : fopen(path, "a");
		if (f)
		{
			fprintf(f, "%s\n", text);
			fclose(f);
		}
	}
}

void eng_debug(const char *fmt, ...)
{
	if (!(g_debug & LL_DEBUG_ENABLED))
		return;
	va_list ap;
	va_start(ap, fmt);
	char *s = NULL;
	if (vasprintf(&s, fmt, ap) >= 0)
	{
		debug_out(LL_DEBUG_ENABLED, s);
		free(s);
	}
	va_end(ap);
}

void LlSetDebug(int flags) { eng_lock(); g_debug = flags; eng_unlock(); }

int LlDebugOutput(int level, const char *text)
{
	if (!text)
		return LL_ERR_PARAMETER;
	eng_lock();
	debug_out(level, text);
	eng_unlock();
	return 0;
}

void *LlAddDebugSink(LlDebugSink sink)
{
	if (!sink)
		return NULL;
	Sink *s = malloc(sizeof *s);
	eng_lock();
	*s = (Sink){ sink, pthread_self(), g_sinks };
	g_sinks = s;
	eng_unlock();
	return s;
}

void LlRemoveDebugSink(void *handle)
{
	eng_lock();
	for (Sink **p = &g_sinks; *p; p = &(*p)->next)
		if (*p == handle)
		{
			Sink *s = *p;
			*p = s->next;
			free(s);
			break;
		}
	eng_unlock();
}

/* ---- jobs ---- */
int LlJobOpen(int language)
{
	Job *j = calloc(1, sizeof *j);
	eng_lock();
	j->handle = g_nextHandle++;
	j->language = language == LL_LANG_DEFAULT ? LL_LANG_ENGLISH : language;
	for (int i = 0; i < g_nopts; i++)
		*intopt(&j->opts, &j->nopts, g_opts[i].key, 1) = g_opts[i].value;
	for (int i = 0; i < g_nsopts; i++)
		set_str(stropt(&j->sopts, &j->nsopts, g_sopts[i].key, 1), g_sopts[i].value);
	g_jobs = realloc(g_jobs, (g_njobs + 1) * sizeof *g_jobs);
	g_jobs[g_njobs++] = j;
	eng_debug("LlJobOpen(%d) = job %d", language, j->handle);
	eng_unlock();
	return j->handle;
}

int LlJobOpenLCID(int lcid)
{
	int h = LlJobOpen(LL_LANG_ENGLISH);
	LlSetOption(h, LL_OPTION_LCID, lcid);
	return h;
}

static void defs_clear(DefList *l)
{
	for (int i = 0; i < l->n; i++)
	{
		free(l->v[i].name);
		free(l->v[i].contents);
	}
	free(l->v);
	l->v = NULL;
	l->n = 0;
}

static void tables_clear(Job *j)
{
	for (int i = 0; i < j->ntables; i++)
	{
		free(j->tables[i].name);
		free(j->tables[i].display);
	}
	for (int i = 0; i < j->nrels; i++)
	{
		DbRelation *r = &j->rels[i];
		free(r->child); free(r->parent); free(r->id); free(r->childCols); free(r->parentCols);
	}
	for (int i = 0; i < j->nsorts; i++)
	{
		free(j->sorts[i].table); free(j->sorts[i].id); free(j->sorts[i].display);
	}
	free(j->tables); free(j->rels); free(j->sorts); free(j->master);
	j->tables = NULL; j->rels = NULL; j->sorts = NULL; j->master = NULL;
	j->ntables = j->nrels = j->nsorts = 0;
}

void LlJobClose(int hJob)
{
	eng_lock();
	for (int i = 0; i < g_njobs; i++)
	{
		Job *j = g_jobs[i];
		if (j->handle != hJob)
			continue;
		eng_debug("LlJobClose(job %d)", hJob);
		print_free(j);
		exprs_free(j);
		actions_free(j);
		node_free(j->project);
		free(j->projectFile);
		defs_clear(&j->vars); defs_clear(&j->fields); defs_clear(&j->chartFields);
		tables_clear(j);
		for (int k = 0; k < j->nsopts; k++) free(j->sopts[k].value);
		for (int k = 0; k < j->npsopts; k++) free(j->psopts[k].value);
		for (int k = 0; k < j->nxparams; k++) { free(j->xparams[k].name); free(j->xparams[k].value); }
		for (int k = 0; k < j->ndict; k++) { free(j->dict[k].key); free(j->dict[k].value); }
		for (int k = 0; k < S_COUNT; k++) free(j->scratch[k]);
		free(j->opts); free(j->sopts); free(j->popts); free(j->psopts); free(j->xparams); free(j->dict);
		free(j->previewPath); free(j->previewProject); free(j->exprError);
		free(j);
		g_jobs[i] = g_jobs[--g_njobs];
		break;
	}
	eng_unlock();
}

int LlGetLanguage(int hJob) { JOB_BEGIN(hJob); JOB_RETURN(j->language); }

int LlSetDlgboxMode(int mode) { (void)mode; return 0; }   /* the stand-in shows no dialog boxes */

int LlSetOption(int hJob, int option, intptr_t value)
{
	if (hJob == -1)
	{
		eng_lock();
		*intopt(&g_opts, &g_nopts, option, 1) = value;
		eng_unlock();
		return 0;
	}
	JOB_BEGIN(hJob);
	*intopt(&j->opts, &j->nopts, option, 1) = value;
	JOB_RETURN(0);
}

intptr_t LlGetOption(int hJob, int option)
{
	eng_lock();
	Job *j = job_find(hJob);
	intptr_t *v = j ? intopt(&j->opts, &j->nopts, option, 0) : NULL;
	intptr_t r = j ? (v ? *v : 0) : LL_ERR_BADJOBHANDLE;
	eng_unlock();
	return r;
}

int LlSetOptionString(int hJob, int option, const char *value)
{
	if (hJob == -1)
	{
		eng_lock();
		set_str(stropt(&g_sopts, &g_nsopts, option, 1), value);
		eng_unlock();
		return 0;
	}
	JOB_BEGIN(hJob);
	set_str(stropt(&j->sopts, &j->nsopts, option, 1), value);
	JOB_RETURN(0);
}

int LlGetOptionString(int hJob, int option, const char **value)
{
	JOB_BEGIN(hJob);
	if (!value)
		JOB_RETURN(LL_ERR_PARAMETER);
	*value = scratch(j, S_OPTSTR, job_stropt(j, option));
	JOB_RETURN(0);
}

int LlSetNotificationCallback(int hJob, LlCallback callback)
{
	JOB_BEGIN(hJob);
	j->callback = callback;
	JOB_RETURN(0);
}

intptr_t notify(Job *j, int msg, intptr_t lParam)
{
	return j->callback ? j->callback((short)msg, lParam, j->handle) : 0;
}

int LlLoadString(int hJob, int id, const char **text)
{
	JOB_BEGIN(hJob);
	if (!text)
		JOB_RETURN(LL_ERR_PARAMETER);
	char num[32];
	snprintf(num, sizeof num, "#%d", id);   /* no string table in the stand-in */
	*text = scratch(j, S_LOADSTRING, num);
	JOB_RETURN(0);
}

int LlUtilsIDFromOrgID(const char *orgId, const char **id)
{
	static _Thread_local char *result;
	if (!orgId || !id)
		return LL_ERR_PARAMETER;
	Buf b = { 0 };
	if (*orgId >= '0' && *orgId <= '9')
		buf_addc(&b, '_');
	for (const char *p = orgId; *p; p++)
	{
		char c = *p;
		if ((c & 0xc0) == 0x80)
			continue;   /* UTF-8 continuation byte: one character, one '_' */
		int ok = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_';
		buf_addc(&b, ok ? c : '_');
	}
	free(result);
	*id = result = buf_take(&b);
	return 0;
}

int LlLocAddDictionaryEntry(int hJob, int lcid, const char *key, const char *value, int type)
{
	JOB_BEGIN(hJob);
	if (!key && !value)
	{
		int n = 0;
		for (int i = 0; i < j->ndict; i++)
		{
			if (j->dict[i].lcid == lcid && j->dict[i].type == type)
			{
				free(j->dict[i].key);
				free(j->dict[i].value);
			}
			else
				j->dict[n++] = j->dict[i];
		}
		j->ndict = n;
		JOB_RETURN(0);
	}
	if (!key)
		JOB_RETURN(LL_ERR_PARAMETER);
	for (int i = 0; i < j->ndict; i++)
		if (j->dict[i].lcid == lcid && j->dict[i].type == type && strcmp(j->dict[i].key, key) == 0)
		{
			set_str(&j->dict[i].value, value);
			JOB_RETURN(0);
		}
	j->dict = realloc(j->dict, (j->ndict + 1) * sizeof *j->dict);
	j->dict[j->ndict++] = (DictEntry){ lcid, type, xstrdup(key), xstrdup(value) };
	JOB_RETURN(0);
}

/* the translation of key in the host's dictionary: for the job's LCID, else the neutral one (LCID 0); NULL without one */
const char *dict_lookup(Job *j, int type, const char *key)
{
	intptr_t *lcid = intopt(&j->opts, &j->nopts, LL_OPTION_LCID, 0);
	const char *neutral = NULL;
	for (int i = 0; i < j->ndict; i++)
		if (j->dict[i].type == type && strcmp(j->dict[i].key, key) == 0)
		{
			if (lcid && j->dict[i].lcid == *lcid)
				return j->dict[i].value;
			if (j->dict[i].lcid == 0)
				neutral = j->dict[i].value;
		}
	return neutral;
}

/* ---- variables and fields ---- */
Def *def_find(DefList *l, const char *name)
{
	for (int i = 0; i < l->n; i++)
		if (strcmp(l->v[i].name, name) == 0)
			return &l->v[i];
	return NULL;
}

static int def_add(int hJob, int which, const char *name, const char *contents, int type)
{
	JOB_BEGIN(hJob);
	if (empty(name))
		JOB_RETURN(LL_ERR_PARAMETER);
	DefList *l = which == 0 ? &j->vars : which == 1 ? &j->fields : &j->chartFields;
	Def *d = def_find(l, name);
	if (!d)
	{
		l->v = realloc(l->v, (l->n + 1) * sizeof *l->v);
		d = &l->v[l->n++];
		d->name = xstrdup(name);
		d->contents = NULL;
	}
	set_str(&d->contents, contents);
	d->type = type;
	JOB_RETURN(0);
}

static int def_start(int hJob, int which)
{
	JOB_BEGIN(hJob);
	defs_clear(which == 0 ? &j->vars : which == 1 ? &j->fields : &j->chartFields);
	JOB_RETURN(0);
}

int LlDefineVariableStart(int hJob) { return def_start(hJob, 0); }
int LlDefineFieldStart(int hJob) { return def_start(hJob, 1); }
int LlDefineChartFieldStart(int hJob) { return def_start(hJob, 2); }
int LlDefineVariableExt(int hJob, const char *n, const char *c, int t) { return def_add(hJob, 0, n, c, t); }
int LlDefineFieldExt(int hJob, const char *n, const char *c, int t) { return def_add(hJob, 1, n, c, t); }
int LlDefineChartFieldExt(int hJob, const char *n, const char *c, int t) { return def_add(hJob, 2, n, c, t); }

static int get_contents(int hJob, int which, const char *name, const char **contents)
{
	JOB_BEGIN(hJob);
	if (!name || !contents)
		JOB_RETURN(LL_ERR_PARAMETER);
	Def *d = def_find(which == 0 ? &j->vars : &j->fields, name);
	if (!d)
		JOB_RETURN(LL_ERR_PARAMETER);
	*contents = d->contents;
	JOB_RETURN(0);
}

int LlGetFieldContents(int hJob, const char *name, const char **c) { return get_contents(hJob, 1, name, c); }
int LlGetVariableContents(int hJob, const char *name, const char **c) { return get_contents(hJob, 0, name, c); }

static int field_matches(const Def *d, int flags)
{
	return (d->type & flags) != 0 || ((flags & LL_TYPE_OTHER) && d->type != LL_TYPE_NUMERIC)
		|| (flags & LL_TYPE_EXPRESSIONVARIANT);
}

static void *enum_from(int hJob, int start, int flags)
{
	void *pos = NULL;
	eng_lock();
	Job *j = job_find(hJob);
	for (int i = start; j && i < j->fields.n && !pos; i++)
		if (field_matches(&j->fields.v[i], flags))
			pos = (void *)(intptr_t)(i + 1);
	eng_unlock();
	return pos;
}

void *LlEnumGetFirstField(int hJob, int flags) { return enum_from(hJob, 0, flags); }
void *LlEnumGetNextEntry(int hJob, void *position, int flags) { return enum_from(hJob, (int)(intptr_t)position, flags); }

int LlEnumGetEntry(int hJob, void *position, const char **name, const char **contents, void **handle, int *type)
{
	JOB_BEGIN(hJob);
	int i = (int)(intptr_t)position - 1;
	if (i < 0 || i >= j->fields.n)
		JOB_RETURN(LL_ERR_PARAMETER);
	Def *d = &j->fields.v[i];
	if (name) *name = d->name;
	if (contents) *contents = d->contents;
	if (handle) *handle = NULL;
	if (type) *type = d->type;
	JOB_RETURN(0);
}

/* ---- declared tables ---- */
static DbTable *table_find(Job *j, const char *name)
{
	for (int i = 0; i < j->ntables; i++)
		if (strcmp(j->tables[i].name, name) == 0)
			return &j->tables[i];
	return NULL;
}

int LlDbAddTable(int hJob, const char *table, const char *displayName, int options)
{
	JOB_BEGIN(hJob);
	if (empty(table))
	{
		tables_clear(j);
		JOB_RETURN(0);
	}
	DbTable *t = table_find(j, table);
	if (!t)
	{
		j->tables = realloc(j->tables, (j->ntables + 1) * sizeof *j->tables);
		t = &j->tables[j->ntables++];
		*t = (DbTable){ xstrdup(table), NULL, 0 };
	}
	set_str(&t->display, empty(displayName) ? table : displayName);
	t->options = options;
	JOB_RETURN(0);
}

int LlDbAddTableRelation(int hJob, const char *child, const char *parent, const char *relationId,
	const char *childColumns, const char *parentColumns)
{
	JOB_BEGIN(hJob);
	if (empty(child) || empty(parent) || !table_find(j, child))
		JOB_RETURN(LL_ERR_PARAMETER);
	j->rels = realloc(j->rels, (j->nrels + 1) * sizeof *j->rels);
	j->rels[j->nrels++] = (DbRelation){ xstrdup(child), xstrdup(parent), xstrdup(relationId),
		xstrdup(childColumns), xstrdup(parentColumns) };
	JOB_RETURN(0);
}

int LlDbAddTableSortOrder(int hJob, const char *table, const char *sortOrderId, const char *displayName)
{
	JOB_BEGIN(hJob);
	if (empty(table) || !table_find(j, table))
		JOB_RETURN(LL_ERR_PARAMETER);
	j->sorts = realloc(j->sorts, (j->nsorts + 1) * sizeof *j->sorts);
	j->sorts[j->nsorts++] = (DbSortOrder){ xstrdup(table), xstrdup(sortOrderId), xstrdup(displayName) };
	JOB_RETURN(0);
}

int LlDbSetMasterTable(int hJob, const char *table)
{
	JOB_BEGIN(hJob);
	free(j->master);
	j->master = empty(table) ? NULL : xstrdup(table);
	JOB_RETURN(0);
}
