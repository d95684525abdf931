/*
 * dom.c - the project tree (object model), the project file and the project calls.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h), which is not rebuilt here.
 * The project file is the stand-in's own plain UTF-8 text:
 *
 *   #evrilixll24 project
 *   Project                   a node line: its type (the root is always "Project")
 *     .Name=Invoice           a property: '.' name '=' value (\\ \n \t \r escaped)
 *     @Objects ObjectList     a named child: '@' name ' ' type, its contents indented below
 *       - ReportContainer     a list child: '- ' type
 *
 * Two spaces per level. Only properties that were set are written; named children that exist are.
 */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* ---- types ---- */
static const DomTypeInfo *type_info(const char *type)
{
	for (int i = 0; i < ll_dom_type_count; i++)
		if (strcmp(ll_dom_types[i].type, type) == 0)
			return &ll_dom_types[i];
	return NULL;
}

/* the entry of list (e.g. "Name=Default") for name, pointer after the separator, or NULL */
static const char *type_entry(const char *const *list, const char *name, char sep)
{
	size_t len = strlen(name);
	for (; list && *list; list++)
		if (strncmp(*list, name, len) == 0 && (*list)[len] == sep)
			return *list + len + 1;
	return NULL;
}

/* ---- nodes ---- */
Node *node_new(const char *type)
{
	Node *n = calloc(1, sizeof *n);
	n->type = xstrdup(empty(type) ? "Item" : type);
	n->info = type_info(n->type);
	return n;
}

void node_free(Node *n)
{
	if (!n)
		return;
	for (int i = 0; i < n->nprops; i++) { free(n->props[i].name); free(n->props[i].value); }
	for (int i = 0; i < n->nnamed; i++) { free(n->named[i].name); node_free(n->named[i].node); }
	for (int i = 0; i < n->nitems; i++) node_free(n->items[i]);
	free(n->props); free(n->named); free(n->items); free(n->type);
	free(n);
}

Node *node_find(Node *n, const char *name)
{
	for (int i = 0; i < n->nnamed; i++)
		if (strcmp(n->named[i].name, name) == 0)
			return n->named[i].node;
	return NULL;
}

static Node *named_add(Node *n, const char *name, const char *type)
{
	n->named = realloc(n->named, (n->nnamed + 1) * sizeof *n->named);
	Node *c = node_new(type);
	n->named[n->nnamed++] = (Named){ xstrdup(name), c };
	return c;
}

Node *node_child(Node *n, const char *name)
{
	Node *c = node_find(n, name);
	if (c)
		return c;
	const char *type = n->info ? type_entry(n->info->children, name, ':') : NULL;
	return named_add(n, name, type ? type : name);
}

static Node *node_insert(Node *n, int index, const char *type)
{
	if (empty(type))
		type = n->info && n->info->element ? n->info->element : "Item";
	if (index < 0) index = 0;
	if (index > n->nitems) index = n->nitems;
	n->items = realloc(n->items, (n->nitems + 1) * sizeof *n->items);
	memmove(n->items + index + 1, n->items + index, (n->nitems - index) * sizeof *n->items);
	n->nitems++;
	return n->items[index] = node_new(type);
}

Node *node_add(Node *n, const char *type) { return node_insert(n, n->nitems, type); }

static Prop *prop_find(Node *n, const char *name)
{
	for (int i = 0; i < n->nprops; i++)
		if (strcmp(n->props[i].name, name) == 0)
			return &n->props[i];
	return NULL;
}

void node_set(Node *n, const char *name, const char *value)
{
	Prop *p = prop_find(n, name);
	if (!p)
	{
		n->props = realloc(n->props, (n->nprops + 1) * sizeof *n->props);
		p = &n->props[n->nprops++];
		*p = (Prop){ xstrdup(name), NULL };
	}
	set_str(&p->value, value);
}

/* the value if set, the type's default, or NULL when the property is unknown to a closed type */
static const char *prop_value(Node *n, const char *name)
{
	Prop *p = prop_find(n, name);
	if (p)
		return p->value;
	if (!n->info)
		return "";
	return type_entry(n->info->props, name, '=');
}

const char *node_get(Node *n, const char *name)
{
	const char *v = prop_value(n, name);
	return v ? v : "";
}

/* follows "Child.Property": descends while the part before a '.' names an existing or known child */
static Node *resolve(Node *n, const char **name)
{
	const char *dot;
	while ((dot = strchr(*name, '.')))
	{
		char *part = strndup(*name, dot - *name);
		Node *c = node_find(n, part);
		if (!c && n->info && type_entry(n->info->children, part, ':'))
			c = node_child(n, part);
		free(part);
		if (!c)
			break;
		n = c;
		*name = dot + 1;
	}
	return n;
}

/* ---- project files ---- */
static void indent(Buf *b, int depth) { for (int i = 0; i < depth; i++) buf_add(b, "  "); }

static void write_node(Buf *b, Node *n, int depth)
{
	for (int i = 0; i < n->nprops; i++)
	{
		indent(b, depth + 1);
		buf_printf(b, ".%s=", n->props[i].name);
		for (const char *s = n->props[i].value; *s; s++)
		{
			switch (*s)
			{
			case '\\': buf_add(b, "\\\\"); break;
			case '\n': buf_add(b, "\\n"); break;
			case '\t': buf_add(b, "\\t"); break;
			case '\r': buf_add(b, "\\r"); break;
			default: buf_addc(b, *s);
			}
		}
		buf_addc(b, '\n');
	}
	for (int i = 0; i < n->nnamed; i++)
	{
		indent(b, depth + 1);
		buf_printf(b, "@%s %s\n", n->named[i].name, n->named[i].node->type);
		write_node(b, n->named[i].node, depth + 1);
	}
	for (int i = 0; i < n->nitems; i++)
	{
		indent(b, depth + 1);
		buf_printf(b, "- %s\n", n->items[i]->type);
		write_node(b, n->items[i], depth + 1);
	}
}

int node_save(Node *root, const char *file)
{
	Buf b = { 0 };
	buf_printf(&b, "#evrilixll24 project\n%s\n", root->type);
	write_node(&b, root, 0);
	FILE *f = fopen(file, "wb");
	int ok = f && fwrite(b.s, 1, b.n, f) == b.n;
	if (f && fclose(f) != 0)
		ok = 0;
	free(b.s);
	return ok ? 0 : LL_ERR_CANNOTCREATETEMPFILE;
}

static char *unescape(const char *s)
{
	Buf b = { 0 };
	buf_add(&b, "");
	for (; *s; s++)
	{
		if (*s == '\\' && s[1])
		{
			s++;
			buf_addc(&b, *s == 'n' ? '\n' : *s == 't' ? '\t' : *s == 'r' ? '\r' : *s);
		}
		else
			buf_addc(&b, *s);
	}
	return buf_take(&b);
}

int node_load(const char *file, Node **rootOut)
{
	*rootOut = NULL;
	if (!file_exists(file))
		return LL_ERR_CFGNOTFOUND;
	FILE *f = fopen(file, "rb");
	if (!f)
		return LL_ERR_CFGNOTFOUND;
	Buf text = { 0 };
	char chunk[4096];
	size_t got;
	while ((got = fread(chunk, 1, sizeof chunk, f)) > 0)
		buf_addn(&text, chunk, got);
	fclose(f);
	buf_add(&text, "");

	Node *root = NULL, **stack = NULL;
	int top = -1, bad = 0;
	for (char *line = text.s, *next; line && !bad; line = next)
	{
		next = strchr(line, '\n');
		if (next)
			*next++ = 0;
		size_t len = strlen(line);
		if (len && line[len - 1] == '\r')
			line[--len] = 0;
		int sp = 0;
		while (line[sp] == ' ')
			sp++;
		char *s = line + sp;
		int depth = sp / 2;
		if (!*s || *s == '#')
			continue;
		if (!root)
		{
			if (depth != 0 || strcmp(s, "Project") != 0) { bad = 1; break; }
			root = node_new(s);
			stack = realloc(stack, sizeof *stack);
			stack[top = 0] = root;
			continue;
		}
		if (depth < 1 || depth - 1 > top) { bad = 1; break; }
		Node *parent = stack[depth - 1], *child = NULL;
		if (*s == '.')
		{
			char *eq = strchr(s, '=');
			if (!eq) { bad = 1; break; }
			*eq = 0;
			char *value = unescape(eq + 1);
			node_set(parent, s + 1, value);
			free(value);
			continue;
		}
		if (*s == '@')
		{
			char *space = strchr(s, ' ');
			if (!space) { bad = 1; break; }
			*space = 0;
			child = node_find(parent, s + 1);
			if (!child)
				child = named_add(parent, s + 1, space + 1);
		}
		else if (s[0] == '-' && s[1] == ' ')
			child = node_add(parent, s + 2);
		else { bad = 1; break; }
		stack = realloc(stack, (depth + 1) * sizeof *stack);
		stack[top = depth] = child;
	}
	free(stack);
	free(text.s);
	if (bad || !root)
	{
		node_free(root);
		return LL_ERR_PARAMETER;
	}
	*rootOut = root;
	return 0;
}

int project_type_of(Node *root)
{
	const char *t = node_get(root, "ProjectType");
	return strcmp(t, "Label") == 0 ? LL_PROJECT_LABEL : strcmp(t, "Card") == 0 ? LL_PROJECT_CARD : LL_PROJECT_LIST;
}

/* loads a project file; a type other than LL_PROJECT_UNKNOWN must match the file's type */
int project_load(const char *file, int type, Node **root)
{
	int r = node_load(file, root);
	if (r >= 0 && type != LL_PROJECT_UNKNOWN && project_type_of(*root) != type)
	{
		node_free(*root);
		r = LL_ERR_PARAMETER;
	}
	return r;
}

const char *project_type_name(int type)
{
	return type == LL_PROJECT_LABEL ? "Label" : type == LL_PROJECT_CARD ? "Card" : "List";
}

/* ---- project calls ---- */
int LlProjectOpen(int hJob, int projectType, const char *file, int openMode)
{
	JOB_BEGIN(hJob);
	if (empty(file))
		JOB_RETURN(LL_ERR_PARAMETER);
	int type = projectType & LL_PROJECT_LISTPROJECTTYPEMASK;
	Node *root;
	if (openMode & 0x1)
	{
		root = node_new("Project");
		node_set(root, "ProjectType", project_type_name(type));
	}
	else
	{
		int r = project_load(file, type, &root);
		if (r < 0)
			JOB_RETURN(r);
	}
	eng_debug("LlProjectOpen(job %d, '%s', %s)", hJob, file, (openMode & 0x1) ? "create" : "load");
	node_free(j->project);
	j->project = root;
	set_str(&j->projectFile, file);
	JOB_RETURN(0);
}

int LlProjectSave(int hJob, const char *file)
{
	JOB_BEGIN(hJob);
	if (!j->project)
		JOB_RETURN(LL_ERR_NOPROJECT);
	const char *target = empty(file) ? j->projectFile : file;
	eng_debug("LlProjectSave(job %d, '%s')", hJob, target);
	JOB_RETURN(node_save(j->project, target));
}

int LlProjectClose(int hJob)
{
	JOB_BEGIN(hJob);
	node_free(j->project);
	j->project = NULL;
	free(j->projectFile);
	j->projectFile = NULL;
	JOB_RETURN(0);
}

int LlUtilsGetProjectType(int hJob, const char *file)
{
	JOB_BEGIN(hJob);
	Node *root;
	int r = node_load(file, &root);
	if (r < 0)
		JOB_RETURN(r);
	r = project_type_of(root);
	node_free(root);
	JOB_RETURN(r);
}

/* the TableIDs of all tables under n and the child tables of its drilldown links, each once, in tree order */
static void collect_tables(Node *n, const char ***ids, int *count)
{
	const char *id = node_get(n, strcmp(n->type, "Table") == 0 ? "TableID" : "ChildTableID");
	int seen = !*id;
	for (int i = 0; i < *count && !seen; i++)
		seen = strcmp((*ids)[i], id) == 0;
	if (!seen)
	{
		*ids = realloc(*ids, (*count + 1) * sizeof **ids);
		(*ids)[(*count)++] = id;
	}
	for (int i = 0; i < n->nnamed; i++)
		collect_tables(n->named[i].node, ids, count);
	for (int i = 0; i < n->nitems; i++)
		collect_tables(n->items[i], ids, count);
}

int LlGetUsedTables(int hJob, const char *projectFile, const char **tables)
{
	JOB_BEGIN(hJob);
	if (!tables)
		JOB_RETURN(LL_ERR_PARAMETER);
	Node *root;
	int r = node_load(projectFile, &root);
	if (r < 0)
		JOB_RETURN(r);
	const char **ids = NULL;
	int count = 0;
	collect_tables(root, &ids, &count);
	Buf b = { 0 };
	for (int i = 0; i < count; i++)
		buf_printf(&b, i ? "\t%s" : "%s", ids[i]);
	free(ids);
	node_free(root);
	*tables = scratch_take(j, S_USEDTABLES, buf_take(&b));
	JOB_RETURN(count);
}

/* ---- object model calls (handles are node pointers) ---- */
int LlDomGetProject(int hJob, HLLDOMOBJ *domObject)
{
	JOB_BEGIN(hJob);
	if (!domObject)
		JOB_RETURN(LL_ERR_PARAMETER);
	*domObject = j->project ? j->project : print_root(j);
	JOB_RETURN(*domObject ? 0 : LL_ERR_NOPROJECT);
}

int LlDomGetObjectType(HLLDOMOBJ domObject, const char **type)
{
	if (!domObject || !type)
		return LL_ERR_PARAMETER;
	*type = ((Node *)domObject)->type;
	return 0;
}

int LlDomGetObject(HLLDOMOBJ domObject, const char *name, HLLDOMOBJ *subObject)
{
	Node *n = domObject;
	if (!n || empty(name) || !subObject)
		return LL_ERR_PARAMETER;
	eng_lock();
	Node *c = node_find(n, name);
	if (!c && (!n->info || type_entry(n->info->children, name, ':')))
		c = node_child(n, name);
	eng_unlock();
	*subObject = c;
	return c ? 0 : LL_ERR_UNKNOWNPROPERTY;
}

int LlDomGetSubobjectCount(HLLDOMOBJ domObject, int *count)
{
	if (!domObject || !count)
		return LL_ERR_PARAMETER;
	*count = ((Node *)domObject)->nitems;
	return 0;
}

int LlDomGetSubobject(HLLDOMOBJ domObject, int index, HLLDOMOBJ *subObject)
{
	Node *n = domObject;
	if (!n || !subObject || index < 0 || index >= n->nitems)
		return LL_ERR_PARAMETER;
	*subObject = n->items[index];
	return 0;
}

/* counts the changes made through the DOM calls, so that the designer can tell whether to save */
static unsigned g_changes;
unsigned dom_changes(void) { return g_changes; }

int LlDomCreateSubobject(HLLDOMOBJ domObject, int index, const char *type, HLLDOMOBJ *subObject)
{
	if (!domObject || !subObject)
		return LL_ERR_PARAMETER;
	eng_lock();
	*subObject = node_insert(domObject, index, type);
	g_changes++;
	eng_unlock();
	return 0;
}

int LlDomDeleteSubobject(HLLDOMOBJ domObject, int index)
{
	Node *n = domObject;
	if (!n || index < 0 || index >= n->nitems)
		return LL_ERR_PARAMETER;
	eng_lock();
	node_free(n->items[index]);
	memmove(n->items + index, n->items + index + 1, (n->nitems - index - 1) * sizeof *n->items);
	n->nitems--;
	g_changes++;
	eng_unlock();
	return 0;
}

int LlDomGetProperty(HLLDOMOBJ domObject, const char *name, const char **value)
{
	if (!domObject || empty(name) || !value)
		return LL_ERR_PARAMETER;
	eng_lock();
	Node *n = resolve(domObject, &name);
	const char *v = prop_value(n, name);
	eng_unlock();
	*value = v;
	return v ? 0 : LL_ERR_UNKNOWNPROPERTY;
}

int LlDomSetProperty(HLLDOMOBJ domObject, const char *name, const char *value)
{
	if (!domObject || empty(name))
		return LL_ERR_PARAMETER;
	eng_lock();
	Node *n = resolve(domObject, &name);
	node_set(n, name, value);
	g_changes++;
	eng_unlock();
	return 0;
}
