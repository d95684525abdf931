/*
 * print.c - default project, printing, output files and the designer.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h), which is not rebuilt here.
 * There is no renderer: a page is a list of text lines. A table line is one output line whose
 * cells (the evaluated field contents) are joined with tabs and indented by two spaces per nesting
 * level; a label is one line per paragraph followed by an empty line. LlPrintEnd writes all pages,
 * separated by a line holding only "\f", as plain text whatever the target. Each page is also a
 * bitmap that the drawing notifications and designer objects draw into (draw.c).
 */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct { char **v; int n; } Lines;
typedef struct { char **lines; int n, labels; } Page;
typedef struct { Node *table, *parent; int level, index, header, lines; } Frame;  /* parent NULL: a root table */

struct Print
{
	int type, mode;
	Node *root;
	char *file;
	int saveDefault;                    /* built here: saved to file at LlPrintEnd */
	Page *pages; int npages;
	int pending;                        /* page break requested by -998 */
	int body;                           /* table lines on the current page */
	int pageLines, labelsPerPage;
	Node **roots; int nroots;
	Frame *stack; int nstack;
	char **used; int nused;             /* identifiers the project's expressions use */
	char **prefixes; int nprefixes;     /* wildcard contents "T.*": every identifier starting "T." */
	int usesAll;                        /* wildcard "*" */
	Canvas *canvas;                     /* page bitmaps (draw.c) */
	int hidden;                         /* the host hid the report container on this page */
};

static void lines_add(Lines *l, char *line)
{
	l->v = realloc(l->v, (l->n + 1) * sizeof *l->v);
	l->v[l->n++] = line;
}

static void lines_free(Lines *l)
{
	for (int i = 0; i < l->n; i++)
		free(l->v[i]);
	free(l->v);
	l->v = NULL;
	l->n = 0;
}

/* "*" or "T.*", optionally followed by "#header": *prefix is "" or "T." (malloc'ed) */
static int wildcard(const char *contents, char **prefix, int *header)
{
	size_t n = strlen(contents);
	*header = n > 7 && strcmp(contents + n - 7, "#header") == 0;
	if (*header)
		n -= 7;
	if (n == 0 || contents[n - 1] != '*' || (n > 1 && (n < 3 || contents[n - 2] != '.')))
		return 0;
	for (size_t i = 0; i + 2 < n; i++)
		if (strchr(" +-*/<>=()'\"", contents[i]))
			return 0;
	*prefix = strndup(contents, n - 1);
	return 1;
}

/* ---- default project ---- */
static void add_lines(Node *table, const char *name)
{
	char data[strlen(name) + 16], header[strlen(name) + 24];
	snprintf(data, sizeof data, "%s%s*", name, *name ? "." : "");
	snprintf(header, sizeof header, "%s#header", data);
	Node *lines = node_child(table, "Lines");
	node_set(node_add(node_child(node_add(node_child(lines, "Header"), "Line"), "Fields"), "Text"), "Contents", header);
	node_set(node_add(node_child(node_add(node_child(lines, "Data"), "Line"), "Fields"), "Text"), "Contents", data);
}

/* a table that may be printed as a list: declared, not the static table, not only for 1:1 relations */
static int printable(Job *j, const char *name)
{
	for (int t = 0; t < j->ntables; t++)
		if (strcmp(j->tables[t].name, name) == 0)
			return strcmp(name, "LLStaticTable") != 0 && !(j->tables[t].options & LL_TABLEOPT_ONLYFOR1TO1RELATIONS);
	return 0;
}

static void add_table(Job *j, Node *subItems, const char *name, const char *relationId, int *path, int depth)
{
	Node *t = node_add(subItems, "Table");
	node_set(t, "TableID", name);
	if (relationId)
		node_set(t, "RelationID", relationId);
	add_lines(t, name);
	for (int r = 0; r < j->nrels; r++)
	{
		int seen = strcmp(j->rels[r].parent, name) != 0 || !printable(j, j->rels[r].child);
		for (int k = 0; k < depth && !seen; k++)
			seen = path[k] == r;
		if (seen)
			continue;
		path[depth] = r;
		add_table(j, node_child(t, "SubItems"), j->rels[r].child, j->rels[r].id, path, depth + 1);
	}
}

Node *default_project(Job *j, int type)
{
	Node *root = node_new("Project");
	node_set(root, "ProjectType", project_type_name(type));
	Node *objects = node_child(root, "Objects");
	if (type != LL_PROJECT_LIST)
	{
		Node *text = node_add(objects, "Text");
		node_set(node_add(node_child(text, "Paragraphs"), "Paragraph"), "Contents", "*");
		return root;
	}
	Node *subItems = node_child(node_add(objects, "ReportContainer"), "SubItems");
	int *path = calloc(j->nrels + 1, sizeof *path), declared = 0;
	for (int t = 0; t < j->ntables; t++)
		declared += printable(j, j->tables[t].name);
	if (!declared)
		add_table(j, subItems, "", NULL, path, 0);       /* event-driven printing */
	else if (j->master)
	{
		for (int r = 0; r < j->nrels; r++)
			if (strcmp(j->rels[r].parent, j->master) == 0)
			{
				path[0] = r;
				add_table(j, subItems, j->rels[r].child, j->rels[r].id, path, 1);
			}
	}
	else
	{
		for (int t = 0; t < j->ntables; t++)
		{
			/* the roots: printable tables that are no child of another printable table */
			const char *name = j->tables[t].name;
			int child = !printable(j, name);
			for (int r = 0; r < j->nrels && !child; r++)
				child = strcmp(j->rels[r].child, name) == 0 && printable(j, j->rels[r].parent);
			if (!child)
				add_table(j, subItems, name, NULL, path, 0);
		}
	}
	free(path);
	return root;
}

/* ---- identifiers used by the project (LlPrintIsVariableOrFieldUsed) ---- */
static void collect_used(Print *p, Node *n)
{
	for (int i = 0; i < n->nprops; i++)
	{
		if (strcmp(n->props[i].name, "Contents") != 0 && strcmp(n->props[i].name, "Condition") != 0)
			continue;
		char *prefix;
		int header;
		if (wildcard(n->props[i].value, &prefix, &header))
		{
			if (!*prefix)
				p->usesAll = 1;
			p->prefixes = realloc(p->prefixes, (p->nprefixes + 1) * sizeof *p->prefixes);
			p->prefixes[p->nprefixes++] = prefix;
			continue;
		}
		Expr *e = expr_parse(n->props[i].value, 1, NULL);
		if (e)
			expr_idents(e, &p->used, &p->nused);
		expr_free(e);
	}
	for (int i = 0; i < n->nnamed; i++)
		collect_used(p, n->named[i].node);
	for (int i = 0; i < n->nitems; i++)
		collect_used(p, n->items[i]);
}

int LlPrintIsVariableOrFieldUsed(int hJob, const char *name)
{
	JOB_BEGIN(hJob);
	Print *p = j->print;
	if (!name)
		JOB_RETURN(LL_ERR_PARAMETER);
	if (!p || p->usesAll)
		JOB_RETURN(1);
	size_t len = strlen(name);
	int wild = len && name[len - 1] == '*';
	char *q = strndup(name, wild ? len - 1 : len);
	int used = 0;
	for (int i = 0; i < p->nused && !used; i++)
		used = wild ? starts_with(p->used[i], q) : strcmp(p->used[i], q) == 0;
	for (int i = 0; i < p->nprefixes && !used; i++)
		used = starts_with(q, p->prefixes[i]) || (wild && starts_with(p->prefixes[i], q));
	free(q);
	JOB_RETURN(used);
}

/* ---- pages ---- */
static Page *page(Print *p) { return &p->pages[p->npages - 1]; }

static void emit(Print *p, char *line)
{
	Page *pg = page(p);
	pg->lines = realloc(pg->lines, (pg->n + 1) * sizeof *pg->lines);
	pg->lines[pg->n++] = line;
}

/* the header of a field: its name after the prefix, or the display name the host's dictionary gives the
   identifier (LlLocAddDictionaryEntry) after as many '.' parts as the prefix has */
static const char *header_text(Job *j, const char *name, const char *prefix)
{
	const char *text = dict_lookup(j, LL_DICT_IDENTIFIER, name);
	if (!text)
		return name + strlen(prefix);
	for (const char *p = prefix; *p; p++)
		if (*p == '.' && strchr(text, '.'))
			text = strchr(text, '.') + 1;
	return text;
}

/* cells of a wildcard: contents (or, for a header, names) of the fields or variables it covers */
static void expand(Job *j, DefList *defs, const char *prefix, int header, void (*add)(void *, const char *), void *ctx)
{
	for (int i = 0; i < defs->n; i++)
	{
		const char *name = defs->v[i].name, *rest = name + strlen(prefix);
		if (*prefix && (!starts_with(name, prefix) || strpbrk(rest, "@:")))
			continue;
		add(ctx, header ? header_text(j, name, prefix) : defs->v[i].contents);
	}
}

static void add_line(void *lines, const char *text) { lines_add(lines, xstrdup(text)); }

/* the page's or label's text objects: one line per paragraph */
static void print_texts(Job *j, Print *p)
{
	Node *objects = node_find(p->root, "Objects");
	for (int i = 0; objects && i < objects->nitems; i++)
	{
		Node *text = objects->items[i], *paras = node_find(text, "Paragraphs");
		if (strcmp(text->type, "Text") != 0 || !paras || !eval_condition(j, node_get(text, "Condition")))
			continue;
		int first = page(p)->n;
		for (int k = 0; k < paras->nitems; k++)
		{
			Node *para = paras->items[k];
			const char *contents = node_get(para, "Contents");
			char *prefix;
			int header;
			if (!eval_condition(j, node_get(para, "Condition")))
				continue;
			if (wildcard(contents, &prefix, &header))
			{
				Lines l = { 0 };
				expand(j, &j->vars, prefix, header, add_line, &l);
				for (int m = 0; m < l.n; m++)
					emit(p, l.v[m]);
				free(l.v);
				free(prefix);
			}
			else
				emit(p, eval_text(j, contents, NULL));
		}
		if (draw_object(p->canvas, text, first, page(p)->n - first))
			while (page(p)->n > first)
				free(page(p)->lines[--page(p)->n]);
	}
}

static void start_page(Job *j, Print *p)
{
	p->pages = realloc(p->pages, (p->npages + 1) * sizeof *p->pages);
	p->pages[p->npages++] = (Page){ NULL, 0, 0 };
	p->pending = 0;
	p->body = 0;
	for (int i = 0; i < p->nstack; i++)
		p->stack[i].header = 0;         /* headers of open tables again on the new page */
	draw_page(p->canvas, p->npages);
	if (p->type == LL_PROJECT_LIST)
	{
		print_texts(j, p);
		p->hidden = draw_containers(p->canvas, p->root, page(p)->n, p->pageLines);
	}
}

typedef struct { Buf b; int cells; } Row;

static void add_cell(void *ctx, const char *text)
{
	Row *r = ctx;
	if (r->cells++)
		buf_addc(&r->b, '\t');
	buf_add(&r->b, text);
}

/* the output lines of one part ("Header", "Data", "Footer") of a table */
static void table_lines(Job *j, Frame *frame, const char *part, Lines *out)
{
	Node *table = frame->table;
	int level = frame->level;
	Node *lines = node_find(table, "Lines"), *list = lines ? node_find(lines, part) : NULL;
	for (int i = 0; list && i < list->nitems; i++)
	{
		Node *line = list->items[i], *fields = node_find(line, "Fields");
		if (!fields || !eval_condition(j, node_get(line, "Condition")))
			continue;
		Row row = { { 0 }, 0 };
		for (int k = 0; k < level; k++)
			buf_add(&row.b, "  ");
		for (int f = 0; f < fields->nitems; f++)
		{
			Node *field = fields->items[f];
			const char *contents = node_get(field, "Contents");
			char *prefix;
			int header;
			if (!eval_condition(j, node_get(field, "Condition")))
				continue;
			if (wildcard(contents, &prefix, &header))
			{
				expand(j, &j->fields, prefix, header, add_cell, &row);
				free(prefix);
			}
			else
			{
				char *text = eval_text(j, contents, NULL);
				if (strcmp(field->type, "LLX") == 0)
					draw_cell(j->print->canvas, row.cells, field);
				add_cell(&row, text);
				free(text);
			}
		}
		if (row.cells)
		{
			lines_add(out, buf_take(&row.b));
			draw_queue_line(j->print->canvas, &frame->lines, level, row.cells);
		}
		else
			free(row.b.s);
	}
}

/* a project table is printed when the host declared its data (a table without TableID holds the fields
   of event-driven printing); the tables of other data are left out */
static int has_data(Job *j, Node *table)
{
	const char *id = node_get(table, "TableID");
	if (!*id)
		return 1;
	for (int t = 0; t < j->ntables; t++)
		if (strcmp(j->tables[t].name, id) == 0)
			return 1;
	return 0;
}

/* the index of the next sub-table (a SubItems table with a RelationID) after index, or -1 */
static int next_sub(Job *j, Node *table, int index)
{
	Node *subs = node_find(table, "SubItems");
	for (int i = index + 1; subs && i < subs->nitems; i++)
		if (strcmp(subs->items[i]->type, "Table") == 0 && *node_get(subs->items[i], "RelationID") && has_data(j, subs->items[i]))
			return i;
	return -1;
}

static void push(Print *p, Node *table, Node *parent, int level, int index)
{
	p->stack = realloc(p->stack, (p->nstack + 1) * sizeof *p->stack);
	p->stack[p->nstack++] = (Frame){ table, parent, level, index, 0 };
}

static void reset_tables(Print *p)
{
	p->nstack = 0;
	if (p->nroots)
		push(p, p->roots[0], NULL, 0, 0);
}

/* commits the lines when they fit on the page (or the page holds no table line yet) */
static int put_lines(Print *p, Lines *out)
{
	if (out->n > p->pageLines - page(p)->n && p->body > 0)
	{
		p->pending = 1;
		lines_free(out);
		draw_commit(p->canvas, -1);
		return 0;
	}
	draw_commit(p->canvas, p->hidden ? -1 : page(p)->n);
	for (int i = 0; i < out->n; i++)
		if (p->hidden)
			free(out->v[i]);
		else
			emit(p, out->v[i]);
	p->body += out->n;
	free(out->v);
	return 1;
}

static void collect_roots(Job *j, Print *p)
{
	Node *objects = node_find(p->root, "Objects");
	for (int i = 0; objects && i < objects->nitems; i++)
	{
		Node *subs = strcmp(objects->items[i]->type, "ReportContainer") == 0 ? node_find(objects->items[i], "SubItems") : NULL;
		for (int k = 0; subs && k < subs->nitems; k++)
			if (strcmp(subs->items[k]->type, "Table") == 0 && has_data(j, subs->items[k]))
			{
				p->roots = realloc(p->roots, (p->nroots + 1) * sizeof *p->roots);
				p->roots[p->nroots++] = subs->items[k];
			}
	}
}

void print_free(Job *j)
{
	Print *p = j->print;
	if (!p)
		return;
	for (int i = 0; i < p->npages; i++)
	{
		for (int k = 0; k < p->pages[i].n; k++)
			free(p->pages[i].lines[k]);
		free(p->pages[i].lines);
	}
	for (int i = 0; i < p->nused; i++) free(p->used[i]);
	for (int i = 0; i < p->nprefixes; i++) free(p->prefixes[i]);
	free(p->used); free(p->prefixes); free(p->pages); free(p->roots); free(p->stack); free(p->file);
	canvas_free(p->canvas);
	node_free(p->root);
	free(p);
	j->print = NULL;
}

/* ---- report parameters ---- */
/* The values of the project's report parameters: CurrentContents when set, else the value of the
   DefaultValues formula, whose type both take. Each one is defined as the variable named by the parameter's
   Identifier, and the stream handed to the host has one line per parameter: '&' + name, a tab, the value
   (\t, \n and \\ escaped). */
static char *collect_report_parameters(Job *j, Node *root)
{
	Node *list = node_find(root, "ReportParameters");
	Buf b = { 0 };
	for (int i = 0; list && i < list->nitems; i++)
	{
		Node *rp = list->items[i];
		const char *id = node_get(rp, "Identifier"), *current = node_get(rp, "CurrentContents");
		if (!*id)
			continue;
		int type = LL_TYPE_TEXT;
		Node *defaults = node_find(rp, "DefaultValues");
		char *value = defaults ? eval_text(j, node_get(defaults, "Data"), &type) : NULL;
		if (*current || !defaults)      /* a changed value keeps the type of the parameter's default */
		{
			free(value);
			value = xstrdup(current);
		}
		LlDefineVariableExt(j->handle, id, value, type);
		buf_printf(&b, "&%s\t", id[0] == '@' ? id + 1 : id);
		for (const char *c = value; *c; c++)
			buf_add(&b, *c == '\t' ? "\\t" : *c == '\n' ? "\\n" : *c == '\\' ? "\\\\" : (char[]){ *c, 0 });
		buf_addc(&b, '\n');
		free(value);
	}
	return buf_take(&b);
}

/* defines the parameters and hands them to the host when it asked for them; after CheckConsistency (1) they
   are read again */
static void report_parameters(Job *j, Node *root)
{
	intptr_t *wanted = intopt(&j->opts, &j->nopts, LL_OPTION_REPORTPARAMETERNOTIFICATIONS, 0);
	if (!node_find(root, "ReportParameters") || !node_find(root, "ReportParameters")->nitems)
		return;
	struct { char *streamRPContents; } collected = { collect_report_parameters(j, root) };
	if (!wanted || !*wanted)
	{
		free(collected.streamRPContents);
		return;
	}
	if (notify(j, LL_NTFYREPORTPARAMETERSCOLLECTED, (intptr_t)&collected) == 1)
	{
		free(collected.streamRPContents);
		collected.streamRPContents = collect_report_parameters(j, root);
	}
	notify(j, LL_NTFYREPORTPARAMETERSFINISH, (intptr_t)&collected);
	free(collected.streamRPContents);
}

/* the project the DOM reaches while a print job runs without a project opened through LlProjectOpen */
Node *print_root(Job *j) { return j->print ? j->print->root : NULL; }

/* loads the project file, or builds the default project when there is none (then returns 1);
   *type becomes the project's type (a list when it was unknown) */
static int load_or_default(Job *j, const char *file, int *type, Node **root)
{
	if (file_exists(file))
	{
		int r = project_load(file, *type, root);
		if (r >= 0)
			*type = project_type_of(*root);
		return r < 0 ? r : 0;
	}
	if (*type == LL_PROJECT_UNKNOWN)
		*type = LL_PROJECT_LIST;
	*root = default_project(j, *type);
	return 1;
}

/* ---- print calls ---- */
int LlPrintWithBoxStart(int hJob, int projectType, const char *projectFile, int printMode, int boxType, void *hWnd, const char *title)
{
	JOB_BEGIN(hJob);
	(void)boxType; (void)hWnd; (void)title;
	if (j->print)
		JOB_RETURN(LL_ERR_PRINTING);
	if (empty(projectFile))
		JOB_RETURN(LL_ERR_PARAMETER);
	eng_debug("LlPrintWithBoxStart(job %d, '%s')", hJob, projectFile);
	int type = projectType & LL_PROJECT_LISTPROJECTTYPEMASK;
	Node *root;
	int save = load_or_default(j, projectFile, &type, &root);
	if (save < 0)
		JOB_RETURN(save);
	Print *p = j->print = calloc(1, sizeof *p);
	p->type = type;
	p->mode = printMode;
	p->root = root;
	p->file = xstrdup(projectFile);
	p->saveDefault = save;
	p->canvas = canvas_new(j);
	p->pageLines = atoi(node_get(root, "PageLines"));
	p->labelsPerPage = atoi(node_get(root, "LabelsPerPage"));
	if (p->pageLines <= 0) p->pageLines = 60;
	if (p->labelsPerPage <= 0) p->labelsPerPage = 10;
	report_parameters(j, root);
	collect_roots(j, p);
	collect_used(p, root);
	reset_tables(p);
	*intopt(&j->popts, &j->npopts, LL_PRNOPT_DIALOG_DESTINATION, 1) =
		printMode == LL_PRINTMODE_EXPORT ? 1 : printMode == LL_PRINTMODE_NORMAL ? 0 : 2;
	JOB_RETURN(0);
}

int LlPrint(int hJob)
{
	JOB_BEGIN(hJob);
	Print *p = j->print;
	if (!p)
		JOB_RETURN(LL_ERR_NOTYETPRINTING);
	if (p->type == LL_PROJECT_LIST)
	{
		if (!p->npages || p->pending)
			start_page(j, p);
		JOB_RETURN(0);
	}
	if (!p->npages)
		start_page(j, p);
	else if (page(p)->labels >= p->labelsPerPage)
	{
		start_page(j, p);
		JOB_RETURN(LL_ERR_REPEATDATA);
	}
	int first = page(p)->n;
	print_texts(j, p);
	emit(p, xstrdup(""));
	draw_project(p->canvas, first, page(p)->n - first);
	page(p)->labels++;
	JOB_RETURN(0);
}

int LlPrintFields(int hJob)
{
	JOB_BEGIN(hJob);
	Print *p = j->print;
	if (!p)
		JOB_RETURN(LL_ERR_NOTYETPRINTING);
	if (!p->nstack)
		JOB_RETURN(0);
	if (!p->npages || p->pending)
		start_page(j, p);
	Lines out = { 0 };
	for (int i = 0; i < p->nstack; i++)
		if (!p->stack[i].header)
			table_lines(j, &p->stack[i], "Header", &out);
	Frame *f = &p->stack[p->nstack - 1];
	table_lines(j, f, "Data", &out);
	if (!put_lines(p, &out))
		JOB_RETURN(LL_ERR_REPEATDATA);
	for (int i = 0; i < p->nstack; i++)
		p->stack[i].header = 1;
	int sub = next_sub(j, f->table, -1);
	if (sub < 0)
		JOB_RETURN(0);
	push(p, node_find(f->table, "SubItems")->items[sub], f->table, f->level + 1, sub);
	JOB_RETURN(LL_ERR_TABLECHANGE);
}

int LlPrintFieldsEnd(int hJob)
{
	JOB_BEGIN(hJob);
	Print *p = j->print;
	if (!p)
		JOB_RETURN(LL_ERR_NOTYETPRINTING);
	if (!p->nstack)
		JOB_RETURN(0);
	if (!p->npages || p->pending)
		start_page(j, p);
	Frame f = p->stack[p->nstack - 1];
	Lines out = { 0 };
	table_lines(j, &f, "Footer", &out);
	if (!put_lines(p, &out))
		JOB_RETURN(LL_ERR_REPEATDATA);
	p->nstack--;
	if (f.parent)
	{
		int sub = next_sub(j, f.parent, f.index);
		if (sub < 0)
			JOB_RETURN(0);
		push(p, node_find(f.parent, "SubItems")->items[sub], f.parent, f.level, sub);
		JOB_RETURN(LL_ERR_TABLECHANGE);
	}
	if (f.index + 1 >= p->nroots)
		JOB_RETURN(0);
	push(p, p->roots[f.index + 1], NULL, 0, f.index + 1);
	JOB_RETURN(LL_ERR_TABLECHANGE);
}

int LlPrintResetProjectState(int hJob)
{
	JOB_BEGIN(hJob);
	if (!j->print)
		JOB_RETURN(LL_ERR_NOTYETPRINTING);
	reset_tables(j->print);
	JOB_RETURN(0);
}

/* ---- notifications of a print run ---- */

/* a malloc'ed UTF-8 copy of a NUL-terminated UTF-16 string */
char *utf8(const uint16_t *w)
{
	Buf b = { 0 };
	buf_add(&b, "");
	for (; *w; w++)
	{
		uint32_t c = *w;
		if (c >= 0xd800 && c < 0xdc00 && w[1] >= 0xdc00 && w[1] < 0xe000)
			c = 0x10000 + ((c - 0xd800) << 10) + (*++w - 0xdc00);
		int n = c < 0x80 ? 0 : c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
		buf_addc(&b, (char)((unsigned char[]){ 0, 0xc0, 0xe0, 0xf0 }[n] | (c >> (6 * n))));
		while (n--)
			buf_addc(&b, (char)(0x80 | ((c >> (6 * n)) & 0x3f)));
	}
	return buf_take(&b);
}

/* External$(contents): the host computes the value (LL_NTFYEVALUATE, LlExtFct in CallbackStructs.cs) */
char *host_evaluate(Job *j, const char *contents, int *error)
{
	struct { uint16_t *contents; int error; uint16_t newValue[1024]; } ext = { utf16(contents), 0, { 0 } };
	notify(j, LL_NTFYEVALUATE, (intptr_t)&ext);
	free(ext.contents);
	ext.newValue[1023] = 0;
	*error = ext.error;
	return utf8(ext.newValue);
}

/* the pages are written to path: meter and progress per page; each page of an export is reported as
   exported, and once the file is complete as finished by the exporter */
static void notify_output(Job *j, Print *p, const char *path, int ok)
{
	uint16_t *file = utf16(path ? path : "");
	for (int i = 0; i < p->npages; i++)
	{
		struct { int total, current; } meter = { p->npages, i + 1 };
		struct { int page; uint16_t *fileName; } page = { i + 1, file };
		notify(j, LL_NTFYMETER, (intptr_t)&meter);
		notify(j, LL_NTFYPROGRESS, (i + 1) * 100 / p->npages);
		if (p->mode == LL_PRINTMODE_EXPORT && ok)
		{
			notify(j, LL_NTFYPAGEEXPORTED, (intptr_t)&page);
			notify(j, LL_NTFYEXPORTERPAGEFINISHED, (intptr_t)&page);
		}
	}
	free(file);
}

/* ---- output ---- */
static char *dir_of(const char *path)
{
	const char *slash = strrchr(path, '/');
	return slash ? strndup(path, slash == path ? 1 : slash - path) : strdup("");
}

static const char *base_of(const char *path)
{
	const char *slash = strrchr(path, '/');
	return slash ? slash + 1 : path;
}

static char *join(const char *dir, const char *name)
{
	char *s = NULL;
	if (empty(dir) || name[0] == '/')
		return strdup(name);
	size_t n = strlen(dir);
	if (asprintf(&s, "%s%s%s", dir, dir[n - 1] == '/' ? "" : "/", name) < 0)
		return NULL;
	return s;
}

static char *change_ext(const char *path, const char *ext)
{
	const char *base = base_of(path), *dot = strrchr(base, '.');
	size_t n = dot && dot != base ? (size_t)(dot - path) : strlen(path);
	char *s = malloc(n + strlen(ext) + 1);
	memcpy(s, path, n);
	strcpy(s + n, ext);
	return s;
}

static char *printer_name(Job *j)
{
	const char *name = job_prnoptstr(j, LL_PRNOPTSTR_PRINTERNAME);
	return xstrdup(*name ? name : "printer");
}

static char *output_path(Job *j, Print *p)
{
	char *path = NULL;
	if (p->mode == LL_PRINTMODE_EXPORT)
	{
		const char *dir = job_xparam(j, "Export.Path"), *file = job_xparam(j, "Export.File");
		char *pdir = dir_of(p->file), *name = *file ? xstrdup(file) : change_ext(base_of(p->file), ".txt");
		path = join(*dir ? dir : pdir, name);
		free(pdir);
		free(name);
	}
	else if (p->mode == LL_PRINTMODE_PREVIEW || p->mode == LL_PRINTMODE_PREVIEWCONTROL)
	{
		const char *option = job_stropt(j, LL_OPTIONSTR_PREVIEWFILENAME);
		char *file = *option ? xstrdup(option) : change_ext(p->file, ".ll");
		path = empty(j->previewPath) ? xstrdup(file) : join(j->previewPath, base_of(file));
		free(file);
	}
	else
	{
		const char *tmp = getenv("TMPDIR");
		char *printer = printer_name(j);
		for (char *c = printer; *c; c++)
			if (*c == '/')
				*c = '_';
		if (asprintf(&path, "%s/%s-%d-%d.txt", empty(tmp) ? "/tmp" : tmp, printer, j->handle, ++j->outputCount) < 0)
			path = NULL;
		free(printer);
	}
	return path;
}

int LlPrintEnd(int hJob, int pages)
{
	JOB_BEGIN(hJob);
	(void)pages;
	Print *p = j->print;
	if (!p)
		JOB_RETURN(LL_ERR_NOTYETPRINTING);
	Buf out = { 0 };
	buf_add(&out, "");
	for (int i = 0; i < p->npages; i++)
	{
		if (i)
			buf_add(&out, "\f\n");
		for (int k = 0; k < p->pages[i].n; k++)
			buf_printf(&out, "%s\n", p->pages[i].lines[k]);
	}
	char *path = output_path(j, p);
	draw_save(p->canvas, path);
	FILE *f = path ? fopen(path, "wb") : NULL;
	int ok = f && fwrite(out.s, 1, out.n, f) == out.n;
	if (f && fclose(f) != 0)
		ok = 0;
	eng_debug("LlPrintEnd(job %d) -> '%s' (%d pages)%s", hJob, path ? path : "", p->npages, ok ? "" : " failed");
	notify_output(j, p, path, ok);
	if (p->mode == LL_PRINTMODE_PREVIEW || p->mode == LL_PRINTMODE_PREVIEWCONTROL)
		set_str(&j->previewProject, p->file);
	free(out.s);
	free(path);
	int r = ok ? 0 : LL_ERR_CANNOTCREATETEMPFILE;
	if (p->saveDefault)
	{
		int s = node_save(p->root, p->file);
		if (r == 0)
			r = s;
	}
	print_free(j);
	JOB_RETURN(r);
}

int LlPrintAbort(int hJob)
{
	JOB_BEGIN(hJob);
	if (!j->print)
		JOB_RETURN(LL_ERR_NOTYETPRINTING);
	eng_debug("LlPrintAbort(job %d)", hJob);
	print_free(j);
	JOB_RETURN(0);
}

/* ---- print options ---- */
int LlPrintSetOption(int hJob, int option, int value)
{
	JOB_BEGIN(hJob);
	*intopt(&j->popts, &j->npopts, option, 1) = value;
	JOB_RETURN(0);
}

int LlPrintGetOption(int hJob, int option)
{
	JOB_BEGIN(hJob);
	if (option == LL_PRNOPT_PAGEINDEX)
		JOB_RETURN(j->print ? j->print->npages : 0);
	intptr_t *v = intopt(&j->popts, &j->npopts, option, 0);
	if (v)
		JOB_RETURN((int)*v);
	JOB_RETURN(option == LL_PRNOPT_COPIES || option == LL_PRNOPT_COPIES_SUPPORTED ? 1
		: option == LL_PRNOPT_LASTPAGE ? 0x7fffffff : 0);
}

int LlPrintSetOptionString(int hJob, int option, const char *value)
{
	JOB_BEGIN(hJob);
	set_str(stropt(&j->psopts, &j->npsopts, option, 1), value);
	JOB_RETURN(0);
}

int LlPrintGetPrinterInfo(int hJob, const char **printerName, const char **port)
{
	JOB_BEGIN(hJob);
	if (printerName)
		*printerName = scratch_take(j, S_PRINTER, printer_name(j));
	if (port)
		*port = scratch(j, S_PORT, job_prnoptstr(j, LL_PRNOPTSTR_EXPORT));
	JOB_RETURN(0);
}

int LlPrintOptionsDialog(int hJob, void *hWnd, const char *text) { JOB_BEGIN(hJob); (void)hWnd; (void)text; JOB_RETURN(0); }
int LlPrintSetBoxText(int hJob, const char *text, int percent) { JOB_BEGIN(hJob); (void)text; (void)percent; JOB_RETURN(0); }
int LlPrintDeclareChartRow(int hJob, int flags) { JOB_BEGIN(hJob); (void)flags; JOB_RETURN(0); }

/* ---- tables of the running print job ---- */
int LlPrintDbGetRootTableCount(int hJob)
{
	JOB_BEGIN(hJob);
	JOB_RETURN(j->print ? j->print->nroots : 0);
}

static int current_table(int hJob, int slot, const char *property, const char **value)
{
	JOB_BEGIN(hJob);
	if (!value)
		JOB_RETURN(LL_ERR_PARAMETER);
	Print *p = j->print;
	Node *t = p && p->nstack ? p->stack[p->nstack - 1].table : NULL;
	*value = scratch(j, slot, t ? node_get(t, property) : "");
	JOB_RETURN(0);
}

int LlPrintDbGetCurrentTable(int hJob, const char **t) { return current_table(hJob, S_TABLE, "TableID", t); }
int LlPrintDbGetCurrentTableRelation(int hJob, const char **r) { return current_table(hJob, S_RELATION, "RelationID", r); }
int LlPrintDbGetCurrentTableSortOrder(int hJob, const char **s) { return current_table(hJob, S_SORTORDER, "SortOrderID", s); }
int LlPrintDbGetCurrentTableFilter(int hJob, const char **f) { return current_table(hJob, S_FILTER, "Filter", f); }

/* ---- export parameters and preview ---- */
int LlXSetParameter(int hJob, int extensionType, const char *extensionName, const char *key, const char *value)
{
	JOB_BEGIN(hJob);
	(void)extensionType; (void)extensionName;   /* kept per job whatever the target */
	if (empty(key))
		JOB_RETURN(LL_ERR_PARAMETER);
	for (int i = 0; i < j->nxparams; i++)
		if (strcmp(j->xparams[i].name, key) == 0)
		{
			set_str(&j->xparams[i].value, value);
			JOB_RETURN(0);
		}
	j->xparams = realloc(j->xparams, (j->nxparams + 1) * sizeof *j->xparams);
	j->xparams[j->nxparams++] = (Prop){ xstrdup(key), xstrdup(value) };
	JOB_RETURN(0);
}

int LlPreviewSetTempPath(int hJob, const char *path)
{
	JOB_BEGIN(hJob);
	set_str(&j->previewPath, path);
	JOB_RETURN(0);
}

static char *preview_file(const char *file, const char *path)
{
	return empty(path) ? xstrdup(file) : join(path, base_of(file));
}

int LlPreviewDisplay(int hJob, const char *file, const char *path, void *hWnd)
{
	JOB_BEGIN(hJob);
	(void)hWnd;   /* the viewer is a window: not here (ui.c has its buttons) */
	if (empty(file))
		JOB_RETURN(LL_ERR_PARAMETER);
	char *f = preview_file(file, path);
	int exists = file_exists(f);
	if (exists)
		viewer_session(j, f);
	free(f);
	JOB_RETURN(exists ? 0 : LL_ERR_CFGNOTFOUND);
}

int LlPreviewDeleteFiles(int hJob, const char *file, const char *path)
{
	JOB_BEGIN(hJob);
	if (empty(file))
		JOB_RETURN(LL_ERR_PARAMETER);
	char *f = preview_file(file, path);
	unlink(f);
	free(f);
	JOB_RETURN(0);
}

/* the data of LL_NTFYDRILLDOWNJOB (LlDrilldownJobInfo in CallbackStructs.cs); strings are UTF-16 */
typedef struct
{
	int function, jobId, userParameter;
	uint16_t *tableName, *relationName, *parentTableName, *parentKey, *childKey, *keyValue, *previewFileName, *tooltipText;
	void *hWnd, *attachInfo;
	uint16_t *projectFileName, *exportFormat;
} DrilldownJobInfo;

static int g_lastJobId;   /* the jobs handed to the host: drilldown reports and triggered exports */

/* A triggered export is a job the engine hands to the host like a drilldown report: the host prints
   the report (reportId) and exports it; then the job is finalized. */
int LlTriggerExport(int hJob, int sessionHandle, const char *reportId, const char *exportFormat, int flags)
{
	JOB_BEGIN(hJob);
	(void)flags;
	if (empty(reportId) || empty(exportFormat))
		JOB_RETURN(LL_ERR_PARAMETER);
	uint16_t *none = utf16("");
	DrilldownJobInfo info = { 1, ++g_lastJobId, sessionHandle, none, none, none, none, none, none, none, none,
		0, 0, utf16(reportId), utf16(exportFormat) };
	intptr_t started = notify(j, LL_NTFYDRILLDOWNJOB, (intptr_t)&info);
	info.function = 2;
	notify(j, LL_NTFYDRILLDOWNJOB, (intptr_t)&info);
	free(none);
	free(info.projectFileName);
	free(info.exportFormat);
	JOB_RETURN(started ? 0 : LL_ERR_INVALIDOPERATION);
}

/* the key columns of one side of a relation as declared ("Table.Column", tab-separated) without the table */
static uint16_t *key_columns(const char *columns, const char *table)
{
	Buf b = { 0 };
	size_t n = strlen(table);
	buf_add(&b, "");
	for (const char *c = columns; *c; )
	{
		if (strncmp(c, table, n) == 0 && c[n] == '.')
			c += n + 1;
		size_t k = strcspn(c, "\t");
		k += c[k] == '\t';
		buf_addn(&b, c, k);
		c += k;
	}
	char *s = buf_take(&b);
	uint16_t *w = utf16(s);
	free(s);
	return w;
}

/* the report file that the shown project's drilldown link over the relation names, beside the project; NULL if none */
static char *linked_report(Job *j, const char *relation)
{
	Node *root, *links;
	char *report = NULL;
	if (empty(j->previewProject) || node_load(j->previewProject, &root) < 0)
		return NULL;
	for (int i = 0; (links = node_find(root, "DrillDownLinks")) && i < links->nitems && !report; i++)
	{
		const char *file = node_get(links->items[i], "ProjectFileName");
		if (*file && strcmp(node_get(links->items[i], "RelationID"), relation) == 0)
		{
			char *dir = dir_of(j->previewProject);
			report = join(dir, file);
			free(dir);
		}
	}
	node_free(root);
	return report;
}

/* A drilldown link followed in the preview: the host prints the children of the parent row whose key is key
   (the relation's child table, with its tables and keys as the host declared them) into a preview file of
   its own, "<preview>-<relation>.ll". The report is the one that the shown project's link over the relation
   names; without one, a list over the child table, written for the job as "<preview>-<relation>.lst" and
   removed after it. */
void drilldown_job(Job *j, const char *preview, const char *relation, const char *key)
{
	DbRelation *r = NULL;
	for (int i = 0; i < j->nrels && !r; i++)
		if (strcmp(j->rels[i].id, relation) == 0)
			r = &j->rels[i];
	if (!r)
	{
		eng_debug("viewer: drilldown over the unknown relation '%s'", relation);
		return;
	}
	char *base = change_ext(preview, ""), *shown = j->previewProject, *project = linked_report(j, relation);
	Buf b = { 0 };
	buf_printf(&b, "%s-%s.ll", base, relation);
	char *file = buf_take(&b);
	Node *root = NULL;
	int *path = NULL, saved = 0;
	if (!project)
	{
		buf_printf(&b, "%s-%s.lst", base, relation);
		project = buf_take(&b);
		root = node_new("Project");
		node_set(root, "ProjectType", project_type_name(LL_PROJECT_LIST));
		path = calloc(j->nrels + 1, sizeof *path);
		add_table(j, node_child(node_add(node_child(root, "Objects"), "ReportContainer"), "SubItems"), r->child, NULL, path, 0);
		saved = node_save(root, project);
	}
	uint16_t *none = utf16("");
	DrilldownJobInfo info = { 1, ++g_lastJobId, 0, utf16(r->child), utf16(r->id), utf16(r->parent),
		key_columns(r->parentCols, r->parent), key_columns(r->childCols, r->child), utf16(key), utf16(file), none,
		0, 0, utf16(project), none };
	j->previewProject = NULL;   /* the drilldown's own preview is not the one shown */
	intptr_t started = saved < 0 ? 0 : notify(j, LL_NTFYDRILLDOWNJOB, (intptr_t)&info);   /* redeclares the tables */
	info.function = 2;
	notify(j, LL_NTFYDRILLDOWNJOB, (intptr_t)&info);
	free(j->previewProject);
	j->previewProject = shown;
	eng_debug("viewer: drilldown %s=%s %s '%s'", relation, key, started ? "printed by the host into" : "not started by the host for", file);
	if (root)
		unlink(project);
	free(info.tableName); free(info.relationName); free(info.parentTableName); free(info.parentKey);
	free(info.childKey); free(info.keyValue); free(info.previewFileName); free(info.projectFileName);
	free(none); free(path); node_free(root); free(base); free(project); free(file);
}

/* ---- designer ---- */
int LlSelectFileDlgTitleEx(int hJob, void *hWnd, const char *title, int projectType, const char *file, const char **chosenFile)
{
	JOB_BEGIN(hJob);
	(void)hWnd; (void)title; (void)projectType;   /* no dialog: the given file is the choice */
	if (!chosenFile)
		JOB_RETURN(LL_ERR_PARAMETER);
	if (empty(file))
		JOB_RETURN(LL_ERR_USERABORTED);
	*chosenFile = scratch(j, S_CHOSEN, file);
	JOB_RETURN(0);
}

/* a NUL-terminated UTF-16LE copy of a UTF-8 string */
uint16_t *utf16(const char *s)
{
	const unsigned char *u = (const unsigned char *)s;
	uint16_t *w = malloc((strlen(s) * 2 + 1) * sizeof *w), *o = w;
	while (*u)
	{
		uint32_t c = *u++;
		int more = c >= 0xf0 ? 3 : c >= 0xe0 ? 2 : c >= 0xc0 ? 1 : 0;
		c &= more == 3 ? 0x07 : more == 2 ? 0x0f : more == 1 ? 0x1f : 0x7f;
		for (; more && (*u & 0xc0) == 0x80; more--)
			c = (c << 6) | (*u++ & 0x3f);
		if (c >= 0x10000)
		{
			c -= 0x10000;
			*o++ = (uint16_t)(0xd800 | (c >> 10));
			*o++ = (uint16_t)(0xdc00 | (c & 0x3ff));
		}
		else
			*o++ = (uint16_t)c;
	}
	*o = 0;
	return w;
}

/* The designer's preview, when the host prints it (LL_OPTION_DESIGNERPREVIEWPARAMETER): the designer hands the
   host a copy of its project, "<project>-preview.<ext>", starts the job, asks whether it still runs and ends
   it (LL_NTFYDESIGNERPRINTJOB, LlDesignerPrintJobInfo in CallbackStructs.cs). The host prints the copy into
   the preview file the designer shows; the copy is removed. */
void designer_preview(Job *j)
{
	intptr_t *offered = intopt(&j->opts, &j->nopts, LL_OPTION_DESIGNERPREVIEWPARAMETER, 0);
	if (!offered || !*offered)
	{
		eng_debug("designer: preview not printed by the host");
		return;
	}
	const char *ext = strrchr(base_of(j->projectFile), '.');
	char *base = change_ext(j->projectFile, "");
	Buf b = { 0 };
	buf_printf(&b, "%s-preview%s", base, ext ? ext : "");
	char *copy = buf_take(&b);
	struct { int userParameter, function, pages, withoutDialog; uint16_t *projectFileName, *originalProjectFileName, *exportFormat; void *hWndPreviewControl, *hEvent; }
		info = { 0, 1, 0, 1, utf16(copy), utf16(j->projectFile), utf16(""), NULL, NULL };
	intptr_t started = node_save(j->project, copy) < 0 ? 0 : notify(j, LL_NTFYDESIGNERPRINTJOB, (intptr_t)&info);
	info.function = 3;
	intptr_t running = started ? notify(j, LL_NTFYDESIGNERPRINTJOB, (intptr_t)&info) : 0;
	info.function = 4;
	if (started)
		notify(j, LL_NTFYDESIGNERPRINTJOB, (intptr_t)&info);
	eng_debug("designer: preview of '%s' %s", copy, !started ? "not started by the host" : running ? "still running when ended" : "printed by the host");
	unlink(copy);
	free(info.projectFileName); free(info.originalProjectFileName); free(info.exportFormat);
	free(base); free(copy);
}

int LlDefineLayout(int hJob, void *hWnd, const char *title, int projectType, const char *file)
{
	JOB_BEGIN(hJob);
	(void)hWnd; (void)title;   /* the designer is a whole program: not here */
	if (empty(file))
		JOB_RETURN(LL_ERR_PARAMETER);
	eng_debug("LlDefineLayout(job %d, '%s')", hJob, file);
	int type = projectType & LL_PROJECT_LISTPROJECTTYPEMASK;
	Node *root;
	int created = load_or_default(j, file, &type, &root);
	if (created < 0)
		JOB_RETURN(created);
	if (created)
	{
		int r = node_save(root, file);
		if (r < 0)
		{
			node_free(root);
			JOB_RETURN(r);
		}
	}
	/* the designer's project is the job's open project while the designer runs */
	Node *oldProject = j->project;
	char *oldFile = j->projectFile;
	j->project = root;
	j->projectFile = xstrdup(file);
	if (created)
	{
		uint16_t *name = utf16(file);
		notify(j, LL_NTFYSAVEFILENAME, (intptr_t)name);
		free(name);
	}
	/* what the host changes through the DOM while the project is loaded is kept, as a user who saves */
	unsigned changes = dom_changes();
	notify(j, LL_NTFYDESIGNERPROJECTLOAD, 0);
	designer_session(j);
	int placed = designer_store_parameters(j, j->project);   /* designer objects placed in the project */
	int saved = dom_changes() != changes || placed ? node_save(j->project, file) : 0;
	node_free(j->project);
	free(j->projectFile);
	j->project = oldProject;
	j->projectFile = oldFile;
	JOB_RETURN(saved < 0 ? saved : 0);
}
