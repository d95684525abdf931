/*
 * engine.h - internal declarations of the report engine stand-in (libevrilixll24.so).
 *
 * This is a plain stand-in for the native report engine (designer, renderer, exporter), which is
 * not rebuilt here. It keeps the state of each job (options, variables, fields, declared tables,
 * the open project and the running print job) and writes plain text instead of rendered pages.
 * The public interface is ll24.h.
 */
#ifndef ENGINE_H
#define ENGINE_H
#define _GNU_SOURCE
#include <stdint.h>
#include <stddef.h>
#include <pthread.h>
#include "ll24.h"

/* everything below is internal to the library: only the ll24.h functions are exported */
#pragma GCC visibility push(hidden)
#include "domtypes.h"

/* ---- small helpers (job.c) ---- */
typedef struct { char *s; size_t n, cap; } Buf;
void buf_add(Buf *b, const char *s);
void buf_addn(Buf *b, const char *s, size_t n);
void buf_addc(Buf *b, char c);
void buf_printf(Buf *b, const char *fmt, ...);
char *buf_take(Buf *b);             /* the text (never NULL); the buffer is reset */
char *xstrdup(const char *s);       /* NULL becomes "" */
void set_str(char **dst, const char *s);
int empty(const char *s);
int file_exists(const char *path);
int starts_with(const char *s, const char *prefix);

/* ---- the project tree (dom.c) ---- */
typedef struct { char *name, *value; } Prop;
typedef struct Node Node;
typedef struct { char *name; Node *node; } Named;
struct Node
{
	char *type;
	const DomTypeInfo *info;    /* NULL: open type */
	Prop *props; int nprops;
	Named *named; int nnamed;
	Node **items; int nitems;
};
Node *node_new(const char *type);
void node_free(Node *n);
Node *node_child(Node *n, const char *name);            /* named child, created on demand */
Node *node_find(Node *n, const char *name);             /* existing named child or NULL */
Node *node_add(Node *n, const char *type);              /* appends a list child */
void node_set(Node *n, const char *name, const char *value);
unsigned dom_changes(void);                             /* changes made through the DOM calls so far */
const char *node_get(Node *n, const char *name);        /* value, default or "" */
int node_load(const char *file, Node **root);           /* 0 or LL_ERR_* */
int node_save(Node *root, const char *file);
int project_type_of(Node *root);                        /* LL_PROJECT_LIST/LABEL/CARD */
int project_load(const char *file, int type, Node **root); /* LL_ERR_PARAMETER when the type differs */
const char *project_type_name(int type);

/* ---- jobs (job.c) ---- */
typedef struct { int key; intptr_t value; } IntOpt;
typedef struct { int key; char *value; } StrOpt;
typedef struct { char *name, *contents; int type; } Def;
typedef struct { Def *v; int n; } DefList;
typedef struct { char *name, *display; int options; } DbTable;
typedef struct { char *child, *parent, *id, *childCols, *parentCols; } DbRelation;
typedef struct { char *table, *id, *display; } DbSortOrder;
typedef struct { int lcid, type; char *key, *value; } DictEntry;
typedef struct { int id, enabled; char *text, *hierarchy; } Action;   /* a designer action (ui.c) */
typedef struct Print Print;
typedef struct Expr Expr;

enum { S_OPTSTR, S_LOADSTRING, S_PRINTER, S_PORT, S_TABLE, S_RELATION, S_SORTORDER,
	S_FILTER, S_EXPR, S_USEDVARS, S_USEDTABLES, S_CHOSEN, S_COUNT };

typedef struct Job
{
	int handle, language;
	IntOpt *opts; int nopts;
	StrOpt *sopts; int nsopts;
	IntOpt *popts; int npopts;           /* print options */
	StrOpt *psopts; int npsopts;         /* print option strings */
	LlCallback callback;
	DefList vars, fields, chartFields;
	DbTable *tables; int ntables;
	DbRelation *rels; int nrels;
	DbSortOrder *sorts; int nsorts;
	char *master;
	Prop *xparams; int nxparams;         /* export parameters */
	DictEntry *dict; int ndict;
	Node *project; char *projectFile;    /* the project opened with LlProjectOpen */
	Print *print;                        /* the running print job, NULL when not printing */
	char *previewPath;
	char *previewProject;                /* the project of the last preview written: the viewer follows its drilldown links */
	int outputCount;                     /* printer output files written so far */
	Expr *exprs;                         /* parsed expressions not yet freed */
	char *exprError;
	int nativeArgs;                      /* >0 while the host checks or computes a native aggregate's arguments */
	Action *actions; int nactions;       /* the designer's actions, its menu */
	char *scratch[S_COUNT];
} Job;

void eng_lock(void);
void eng_unlock(void);
Job *job_find(int handle);
const char *scratch(Job *j, int slot, const char *text);   /* keeps a copy of text for the caller */
const char *scratch_take(Job *j, int slot, char *text);    /* takes ownership of text */
intptr_t *intopt(IntOpt **v, int *n, int key, int create);
char **stropt(StrOpt **v, int *n, int key, int create);
const char *job_stropt(Job *j, int option);
const char *job_prnoptstr(Job *j, int option);
const char *job_xparam(Job *j, const char *key);
Def *def_find(DefList *l, const char *name);
void eng_debug(const char *fmt, ...);
intptr_t notify(Job *j, int msg, intptr_t lParam);
const char *dict_lookup(Job *j, int type, const char *key);   /* LlLocAddDictionaryEntry's translation or NULL */
Node *print_root(Job *j);                              /* the printed project, NULL when not printing */
void print_free(Job *j);
void exprs_free(Job *j);

#define JOB_BEGIN(h) Job *j; eng_lock(); if (!(j = job_find(h))) { eng_unlock(); return LL_ERR_BADJOBHANDLE; }
#define JOB_RETURN(x) do { int r_ = (x); eng_unlock(); return r_; } while (0)

/* ---- expressions (expr.c) ---- */
typedef struct { int type; double num; char *text; } Value;   /* text is malloc'ed (TEXT/DATE) */
Expr *expr_parse(const char *text, int fields, char **error);
void expr_free(Expr *e);
Value expr_eval(Job *j, Expr *e);
void value_free(Value *v);
char *value_text(const Value *v);                             /* malloc'ed */
char *eval_text(Job *j, const char *text, int *type);         /* parse + evaluate, "" on error */
int eval_condition(Job *j, const char *text);                 /* 0 only for a "False" result */
void expr_idents(Expr *e, char ***names, int *count);         /* adds unique identifiers */
Value value_of_text(const char *text, int type);              /* a value of an LL type from its text */

/* ---- designer functions through the LLX interface, BSTRs and VARIANTs (llx.c) ---- */
enum { VT_EMPTY = 0, VT_I2 = 2, VT_I4 = 3, VT_R4 = 4, VT_R8 = 5, VT_BSTR = 8, VT_BOOL = 11, VT_I8 = 20, VT_UI4 = 19, VT_UI8 = 21 };
typedef struct
{
	uint16_t vt, reserved[3];
	union { double dbl; float flt; int32_t l; int64_t ll; int16_t boolVal; uint16_t *bstr; void *record[2]; };
} Variant;
uint16_t *bstr_from(const char *s);                 /* malloc'ed, length prefixed */
char *bstr_text(const uint16_t *b);                 /* malloc'ed UTF-8 */
void bstr_free(uint16_t *b);
Variant variant_of(const Value *v);
Value variant_value(const Variant *v, int type);    /* type 0: as the VARIANT comes */
void variant_clear(Variant *v);
void *llx_function(Job *j, const char *name);       /* IDesignerFunction (to release) or NULL */
void llx_release(void *p);                          /* Release of a COM pointer */
void llx_para_count(void *fn, int *min, int *max);
int llx_para_types(void *fn, int types[4]);         /* result type; LlParamType flags */
int llx_native_source(void *fn);                    /* 1: the arguments go as their source text */
char *llx_check_syntax(void *fn, int n, const Value *args);   /* error text (malloc'ed) or NULL */
Value llx_execute(void *fn, int n, const Value *args);

/* ---- printing and designer (print.c) ---- */
Node *default_project(Job *j, int type);
char *host_evaluate(Job *j, const char *contents, int *error);   /* External$: LL_NTFYEVALUATE, malloc'ed */
uint16_t *utf16(const char *s);                               /* malloc'ed UTF-16 copy */
void designer_preview(Job *j);                                /* the host prints a copy of the designer's project */
void drilldown_job(Job *j, const char *preview, const char *relation, const char *key);   /* the host prints the key's children */
char *utf8(const uint16_t *w);                                /* malloc'ed UTF-8 copy of a NUL-terminated text */

/* ---- page bitmaps, drawing notifications, designer objects (draw.c); NULL canvas: no drawing ---- */
typedef struct Canvas Canvas;
Canvas *canvas_new(Job *j);
void canvas_free(Canvas *c);
void draw_page(Canvas *c, int page);                          /* a new page: NtfyDrawPage */
int draw_object(Canvas *c, Node *object, int row, int rows);  /* NtfyDrawObject; 1: hidden */
int draw_containers(Canvas *c, Node *root, int row, int pageLines);
void draw_project(Canvas *c, int row, int rows);              /* NtfyDrawProject (a label) */
void draw_cell(Canvas *c, int cell, Node *field);             /* an LLX field of the line being built */
void draw_queue_line(Canvas *c, int *counter, int level, int cells);
void draw_commit(Canvas *c, int row);                         /* queued lines at row (< 0: dropped) */
void draw_save(Canvas *c, const char *output);                /* PNGs of the pages drawn on */
int designer_store_parameters(Job *j, Node *root);            /* designer: parameters of new objects */

/* ---- designer menu and actions, viewer buttons (ui.c) ---- */
void designer_session(Job *j);   /* builds the menu, then runs what LL24_STANDIN_ACTIONS says a person does */
void viewer_session(Job *j, const char *file);
void actions_free(Job *j);

#pragma GCC visibility pop
#endif
