/*
 * expr.c - expressions: parser, evaluator and the expression calls.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h), which is not rebuilt here.
 * Grammar:
 *   comparison := additive (('=' | '<>' | '<' | '>' | '<=' | '>=') additive)?
 *   additive   := term (('+' | '-') term)*
 *   term       := unary (('*' | '/') unary)*
 *   unary      := '-' unary | primary
 *   primary    := number | 'text' | "text" | True | False | identifier | identifier '(' args ')'
 *               | '(' comparison ')'
 *   args       := comparison (',' comparison)*
 * Identifiers (letters, digits, '_', '.', '@', ':'; first a letter or '_') name variables, and
 * fields when the expression includes fields. Functions are the designer functions the application
 * registered through the LLX interface (llx.c): a call checks its parameter count and the types of
 * the parameters known when parsing, and runs CheckSyntax; evaluating it runs Execute. A function
 * that wants its arguments' source (native aggregates) gets each argument as its text: the
 * contents of a text constant, else the argument as written. External$(text) is built in: the host
 * computes its value (LL_NTFYEVALUATE).
 */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <locale.h>
#include <stdarg.h>

enum { E_NUM, E_STR, E_BOOL, E_ID, E_NEG, E_BIN, E_CALL, E_EXTERNAL };
enum { OP_ADD = 1, OP_SUB, OP_MUL, OP_DIV, OP_EQ, OP_NE, OP_LT, OP_GT, OP_LE, OP_GE };

typedef struct ENode
{
	int kind, op; double num; char *s; struct ENode *a, *b;
	struct ENode *args[4]; char *src[4]; int nargs; void *fn; int native;   /* E_CALL */
} ENode;

struct Expr { ENode *root; int fields; struct Expr *next; Value last; int hasLast; };

typedef struct { const char *p, *start; char *error; Job *j; int fields; } Parser;

/* numbers are read and written in the "C" locale whatever the host process set */
static locale_t g_c;
static pthread_once_t g_cOnce = PTHREAD_ONCE_INIT;
static void c_init(void) { g_c = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0); }
static double c_strtod(const char *s, char **end) { pthread_once(&g_cOnce, c_init); return strtod_l(s, end, g_c); }

static ENode *enode(int kind)
{
	ENode *n = calloc(1, sizeof *n);
	n->kind = kind;
	return n;
}

static void enode_free(ENode *n)
{
	if (!n)
		return;
	enode_free(n->a);
	enode_free(n->b);
	for (int i = 0; i < n->nargs; i++)
	{
		enode_free(n->args[i]);
		free(n->src[i]);
	}
	if (n->fn)
		llx_release(n->fn);
	free(n->s);
	free(n);
}

static void fail(Parser *ps, const char *fmt, ...)
{
	if (ps->error)
		return;
	char *msg = NULL;
	va_list ap;
	va_start(ap, fmt);
	if (vasprintf(&msg, fmt, ap) >= 0)
		ps->error = msg;
	va_end(ap);
}

static void skip(Parser *ps) { while (*ps->p == ' ' || *ps->p == '\t' || *ps->p == '\r' || *ps->p == '\n') ps->p++; }

static int id_start(unsigned char c) { return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_' || c >= 0x80; }
static int id_char(unsigned char c) { return id_start(c) || (c >= '0' && c <= '9') || c == '.' || c == '@' || c == ':'; }

static ENode *parse_comparison(Parser *ps);
static ENode *parse_call(Parser *ps, char *name);

static ENode *parse_primary(Parser *ps)
{
	skip(ps);
	const char *p = ps->p;
	if ((*p >= '0' && *p <= '9') || (*p == '.' && p[1] >= '0' && p[1] <= '9'))
	{
		const char *e = p;
		while (*e >= '0' && *e <= '9')
			e++;
		if (*e == '.' && e[1] >= '0' && e[1] <= '9')
			for (e++; *e >= '0' && *e <= '9'; e++)
				;
		char *digits = strndup(p, e - p);
		ENode *n = enode(E_NUM);
		n->num = c_strtod(digits, NULL);
		free(digits);
		ps->p = e;
		return n;
	}
	if (*p == '\'' || *p == '"')
	{
		const char *close = strchr(p + 1, *p);
		if (!close)
		{
			fail(ps, "unterminated text %s", p);
			return NULL;
		}
		ENode *n = enode(E_STR);
		n->s = strndup(p + 1, close - p - 1);
		ps->p = close + 1;
		return n;
	}
	if (*p == '(')
	{
		ps->p++;
		ENode *n = parse_comparison(ps);
		skip(ps);
		if (*ps->p != ')')
		{
			fail(ps, "missing ')' at '%s'", ps->p);
			enode_free(n);
			return NULL;
		}
		ps->p++;
		return n;
	}
	if (id_start((unsigned char)*p))
	{
		const char *e = p;
		while (id_char((unsigned char)*e))
			e++;
		e += *e == '$';
		char *name = strndup(p, e - p);
		ps->p = e;
		skip(ps);
		if (*ps->p == '(' && strcmp(name, "External$") == 0)
		{
			/* External$(text): the host computes the value (LL_NTFYEVALUATE) */
			free(name);
			ps->p++;
			ENode *n = enode(E_EXTERNAL);
			n->a = parse_comparison(ps);
			skip(ps);
			if (n->a && *ps->p == ')')
			{
				ps->p++;
				return n;
			}
			if (n->a)
				fail(ps, "missing ')' at '%s'", ps->p);
			enode_free(n);
			return NULL;
		}
		if (*ps->p == '(')
			return parse_call(ps, name);
		int boolean = strcmp(name, "True") == 0 || strcmp(name, "False") == 0;
		if (!boolean && ps->j && !ps->j->nativeArgs && !def_find(&ps->j->vars, name) && !(ps->fields && def_find(&ps->j->fields, name)))
		{
			fail(ps, "unknown identifier %s", name);
			free(name);
			return NULL;
		}
		ENode *n = enode(boolean ? E_BOOL : E_ID);
		if (boolean)
		{
			n->num = name[0] == 'T';
			free(name);
		}
		else
			n->s = name;
		return n;
	}
	if (!*p)
		fail(ps, "unexpected end of expression%s", "");
	else
		fail(ps, "unexpected character at '%s'", p);
	return NULL;
}

static ENode *parse_unary(Parser *ps)
{
	skip(ps);
	if (*ps->p == '-')
	{
		ps->p++;
		ENode *a = parse_unary(ps);
		if (!a)
			return NULL;
		ENode *n = enode(E_NEG);
		n->a = a;
		return n;
	}
	return parse_primary(ps);
}

static ENode *binary(int op, ENode *a, ENode *b)
{
	if (!a || !b)
	{
		enode_free(a);
		enode_free(b);
		return NULL;
	}
	ENode *n = enode(E_BIN);
	n->op = op;
	n->a = a;
	n->b = b;
	return n;
}

static ENode *parse_term(Parser *ps)
{
	ENode *n = parse_unary(ps);
	for (skip(ps); n && (*ps->p == '*' || *ps->p == '/'); skip(ps))
	{
		int op = *ps->p++ == '*' ? OP_MUL : OP_DIV;
		n = binary(op, n, parse_unary(ps));
	}
	return n;
}

static ENode *parse_additive(Parser *ps)
{
	ENode *n = parse_term(ps);
	for (skip(ps); n && (*ps->p == '+' || *ps->p == '-'); skip(ps))
	{
		int op = *ps->p++ == '+' ? OP_ADD : OP_SUB;
		n = binary(op, n, parse_term(ps));
	}
	return n;
}

static ENode *parse_comparison(Parser *ps)
{
	ENode *n = parse_additive(ps);
	skip(ps);
	const char *p = ps->p;
	int op = 0, len = 1;
	if (p[0] == '<' && p[1] == '>') op = OP_NE, len = 2;
	else if (p[0] == '<' && p[1] == '=') op = OP_LE, len = 2;
	else if (p[0] == '>' && p[1] == '=') op = OP_GE, len = 2;
	else if (p[0] == '<') op = OP_LT;
	else if (p[0] == '>') op = OP_GT;
	else if (p[0] == '=') op = OP_EQ;
	if (!op || !n)
		return n;
	ps->p += len;
	return binary(op, n, parse_additive(ps));
}

/* LlParamType flag of an LL type; 0 when it has none */
static int param_flag(int type)
{
	switch (type)
	{
	case LL_TYPE_NUMERIC: return 0x01;
	case LL_TYPE_DATE: return 0x02;
	case LL_TYPE_TEXT: return 0x04;
	case LL_TYPE_BOOLEAN: return 0x08;
	case LL_TYPE_DRAWING: return 0x10;
	case LL_TYPE_BARCODE: return 0x20;
	}
	return 0;
}

/* the LL type an expression has whatever the data, 0 when only evaluating tells */
static int static_type(Parser *ps, ENode *n)
{
	switch (n->kind)
	{
	case E_NUM: case E_NEG: return LL_TYPE_NUMERIC;
	case E_STR: case E_EXTERNAL: return LL_TYPE_TEXT;
	case E_BOOL: return LL_TYPE_BOOLEAN;
	case E_ID:
	{
		Def *d = ps->j ? def_find(&ps->j->vars, n->s) : NULL;
		if (!d && ps->j && ps->fields)
			d = def_find(&ps->j->fields, n->s);
		return d && param_flag(d->type) ? d->type : 0;
	}
	case E_CALL:
	{
		int types[4];
		int res = n->fn ? llx_para_types(n->fn, types) : 0;
		static const int ll[] = { LL_TYPE_NUMERIC, LL_TYPE_DATE, LL_TYPE_TEXT, LL_TYPE_BOOLEAN, LL_TYPE_DRAWING, LL_TYPE_BARCODE };
		for (int i = 0; i < 6; i++)
			if ((res & 0x3f) == 1 << i)
				return ll[i];
		return 0;
	}
	}
	if (n->op > OP_DIV)
		return LL_TYPE_BOOLEAN;
	if (n->op != OP_ADD)
		return LL_TYPE_NUMERIC;
	int a = static_type(ps, n->a), b = static_type(ps, n->b);
	return a == LL_TYPE_NUMERIC && b == LL_TYPE_NUMERIC ? a : a == LL_TYPE_TEXT || b == LL_TYPE_TEXT ? LL_TYPE_TEXT : 0;
}

/* the argument values a call hands over: the source text for a native function, else constants */
static void call_args(ENode *n, Value *v, Job *j, int fields, int evaluate);

static ENode *parse_call(Parser *ps, char *name)
{
	ENode *n = enode(E_CALL);
	n->s = name;
	ps->p++;
	skip(ps);
	/* a native aggregate's arguments go to the data source as text: their identifiers are not checked,
	   neither here nor when the host parses them */
	n->fn = ps->j ? llx_function(ps->j, name) : NULL;
	n->native = n->fn && llx_native_source(n->fn);
	if (n->native)
		ps->j->nativeArgs++;
	while (*ps->p != ')' && !ps->error)
	{
		skip(ps);
		const char *start = ps->p;
		ENode *a = parse_comparison(ps);
		skip(ps);
		if (!a)
			break;
		if (n->nargs == 4)
		{
			enode_free(a);
			fail(ps, "too many parameters for %s", name);
			break;
		}
		const char *end = ps->p;
		while (end > start && (end[-1] == ' ' || end[-1] == '\t'))
			end--;
		n->src[n->nargs] = strndup(start, end - start);
		n->args[n->nargs++] = a;
		if (*ps->p == ',')
			ps->p++;
		else if (*ps->p != ')')
			fail(ps, "missing ')' at '%s'", ps->p);
	}
	if (!ps->error)
		ps->p++;
	if (!ps->error && ps->j)
	{
		int min, max, types[4];
		if (!n->fn)
			fail(ps, "unknown function %s", name);
		else if (llx_para_count(n->fn, &min, &max), n->nargs < min || n->nargs > max)
			fail(ps, "wrong number of parameters for %s: %d given, %d to %d expected", name, n->nargs, min, max);
		else
		{
			llx_para_types(n->fn, types);
			for (int i = 0; i < n->nargs && !ps->error; i++)
			{
				int type = param_flag(static_type(ps, n->args[i]));
				if (type && !(types[i] & type))
					fail(ps, "wrong type of parameter %d of %s", i + 1, name);
			}
			if (!ps->error)
			{
				Value v[4];
				call_args(n, v, NULL, 0, 0);
				char *error = llx_check_syntax(n->fn, n->nargs, v);
				for (int i = 0; i < n->nargs; i++)
					value_free(&v[i]);
				if (error)
					fail(ps, *error ? "%s" : "invalid call of %s", *error ? error : name);
				free(error);
			}
		}
	}
	if (n->native)
		ps->j->nativeArgs--;
	if (ps->error)
	{
		enode_free(n);
		return NULL;
	}
	return n;
}

static Expr *parse(Job *j, const char *text, int fields, char **error)
{
	Parser ps = { text ? text : "", text ? text : "", NULL, j, fields };
	ENode *root = parse_comparison(&ps);
	skip(&ps);
	if (root && *ps.p)
		fail(&ps, "unexpected '%s'", ps.p);
	if (ps.error)
	{
		enode_free(root);
		if (error)
			*error = ps.error;
		else
			free(ps.error);
		return NULL;
	}
	Expr *e = calloc(1, sizeof *e);
	e->root = root;
	e->fields = fields;
	return e;
}

Expr *expr_parse(const char *text, int fields, char **error) { return parse(NULL, text, fields, error); }

void expr_free(Expr *e)
{
	if (e)
	{
		value_free(&e->last);
		enode_free(e->root);
		free(e);
	}
}

/* ---- evaluation ---- */
static Value vnum(double d) { return (Value){ LL_TYPE_NUMERIC, d, NULL }; }
static Value vbool(int b) { return (Value){ LL_TYPE_BOOLEAN, b ? 1 : 0, NULL }; }
static Value vtext(char *s, int type) { return (Value){ type, 0, s }; }

void value_free(Value *v) { free(v->text); v->text = NULL; }

char *value_text(const Value *v)
{
	if (v->type == LL_TYPE_BOOLEAN)
		return strdup(v->num ? "True" : "False");
	if (v->type == LL_TYPE_NUMERIC)
	{
		char s[64];
		pthread_once(&g_cOnce, c_init);
		locale_t old = uselocale(g_c);
		snprintf(s, sizeof s, "%.15g", v->num == 0 ? 0.0 : v->num);
		uselocale(old);
		return strdup(s);
	}
	return xstrdup(v->text);
}

static int is_number_text(const char *s, double *d)
{
	char *end;
	while (*s == ' ')
		s++;
	if (!*s)
		return 0;
	if (s[0] == '0' && (s[1] == 'x' || s[1] == 'X'))
		return 0;
	*d = c_strtod(s, &end);
	while (*end == ' ')
		end++;
	return !*end && isfinite(*d);
}

static double value_num(const Value *v)
{
	double d = 0;
	if (v->type == LL_TYPE_NUMERIC || v->type == LL_TYPE_BOOLEAN)
		return v->num;
	return is_number_text(v->text ? v->text : "", &d) ? d : 0;
}

static Value lookup(Job *j, const char *name, int fields)
{
	Def *d = def_find(&j->vars, name);
	if (!d && fields)
		d = def_find(&j->fields, name);
	if (!d)
		return vtext(strdup(""), LL_TYPE_TEXT);
	return value_of_text(d->contents, d->type);
}

Value value_of_text(const char *text, int type)
{
	double num;
	text = text ? text : "";
	if (type == LL_TYPE_NUMERIC && is_number_text(text, &num))
		return vnum(num);
	if (type == LL_TYPE_BOOLEAN)
		return vbool(strcasecmp(text, "true") == 0 || (is_number_text(text, &num) && num != 0));
	return vtext(xstrdup(text), type == LL_TYPE_DATE ? LL_TYPE_DATE : LL_TYPE_TEXT);
}

static int numeric(const Value *v) { return v->type == LL_TYPE_NUMERIC || v->type == LL_TYPE_BOOLEAN; }

static Value eval(Job *j, ENode *n, int fields);

/* an expression of constants only */
static int constant(ENode *n)
{
	return !n || (n->kind != E_ID && n->kind != E_CALL && n->kind != E_EXTERNAL && constant(n->a) && constant(n->b));
}

static void call_args(ENode *n, Value *v, Job *j, int fields, int evaluate)
{
	for (int i = 0; i < n->nargs; i++)
	{
		ENode *a = n->args[i];
		if (n->native)
			v[i] = vtext(strdup(a->kind == E_STR ? a->s : n->src[i]), LL_TYPE_TEXT);
		else if (evaluate)
			v[i] = eval(j, a, fields);
		else if (constant(a))
			v[i] = eval(j, a, fields);
		else
			v[i] = (Value){ 0, 0, NULL };
	}
}

static Value eval(Job *j, ENode *n, int fields)
{
	switch (n->kind)
	{
	case E_CALL:
	{
		if (!n->fn)
			return vtext(strdup(""), LL_TYPE_TEXT);
		Value v[4];
		call_args(n, v, j, fields, 1);
		j->nativeArgs += n->native;
		Value r = llx_execute(n->fn, n->nargs, v);
		j->nativeArgs -= n->native;
		for (int i = 0; i < n->nargs; i++)
			value_free(&v[i]);
		return r;
	}
	case E_NUM: return vnum(n->num);
	case E_STR: return vtext(strdup(n->s), LL_TYPE_TEXT);
	case E_BOOL: return vbool(n->num != 0);
	case E_ID: return lookup(j, n->s, fields);
	case E_EXTERNAL:
	{
		Value a = eval(j, n->a, fields);
		char *text = value_text(&a);
		int error;
		char *result = host_evaluate(j, text, &error);
		value_free(&a);
		free(text);
		if (error)
			*result = 0;   /* the host could not evaluate it */
		return vtext(result, LL_TYPE_TEXT);
	}
	case E_NEG:
	{
		Value a = eval(j, n->a, fields);
		double d = value_num(&a);
		value_free(&a);
		return vnum(-d);
	}
	}
	Value a = eval(j, n->a, fields), b = eval(j, n->b, fields), r;
	if (n->op == OP_ADD && !(a.type == LL_TYPE_NUMERIC && b.type == LL_TYPE_NUMERIC))
	{
		char *x = value_text(&a), *y = value_text(&b);
		Buf s = { 0 };
		buf_add(&s, x);
		buf_add(&s, y);
		free(x);
		free(y);
		r = vtext(buf_take(&s), LL_TYPE_TEXT);
	}
	else if (n->op <= OP_DIV)
	{
		double x = value_num(&a), y = value_num(&b);
		r = vnum(n->op == OP_ADD ? x + y : n->op == OP_SUB ? x - y : n->op == OP_MUL ? x * y : y != 0 ? x / y : 0);
	}
	else
	{
		int c;
		if (numeric(&a) && numeric(&b))
		{
			double x = value_num(&a), y = value_num(&b);
			c = x < y ? -1 : x > y;
		}
		else
		{
			char *x = value_text(&a), *y = value_text(&b);
			c = strcmp(x, y);
			free(x);
			free(y);
		}
		r = vbool(n->op == OP_EQ ? c == 0 : n->op == OP_NE ? c != 0 : n->op == OP_LT ? c < 0
			: n->op == OP_GT ? c > 0 : n->op == OP_LE ? c <= 0 : c >= 0);
	}
	value_free(&a);
	value_free(&b);
	return r;
}

Value expr_eval(Job *j, Expr *e) { return eval(j, e->root, e->fields); }

char *eval_text(Job *j, const char *text, int *type)
{
	char *error = NULL;
	Expr *e = parse(j, text, 1, &error);
	if (!e)
	{
		eng_debug("expression error in '%s': %s", text, error);
		free(error);
		if (type)
			*type = LL_TYPE_TEXT;
		return strdup("");
	}
	Value v = expr_eval(j, e);
	char *s = value_text(&v);
	if (type)
		*type = v.type;
	value_free(&v);
	expr_free(e);
	return s;
}

int eval_condition(Job *j, const char *text)
{
	if (empty(text))
		return 1;
	char *s = eval_text(j, text, NULL);
	int r = strcmp(s, "False") != 0;
	free(s);
	return r;
}

static void idents(ENode *n, char ***names, int *count)
{
	if (!n)
		return;
	if (n->kind == E_ID)
	{
		for (int i = 0; i < *count; i++)
			if (strcmp((*names)[i], n->s) == 0)
				return;
		*names = realloc(*names, (*count + 1) * sizeof **names);
		(*names)[(*count)++] = strdup(n->s);
	}
	idents(n->a, names, count);
	idents(n->b, names, count);
	for (int i = 0; i < n->nargs; i++)
		idents(n->args[i], names, count);
}

void expr_idents(Expr *e, char ***names, int *count) { idents(e->root, names, count); }

/* ---- expression calls ---- */
void exprs_free(Job *j)
{
	while (j->exprs)
	{
		Expr *e = j->exprs;
		j->exprs = e->next;
		expr_free(e);
	}
}

HLLEXPR LlExprParse(int hJob, const char *expression, int includeFields)
{
	eng_lock();
	Job *j = job_find(hJob);
	Expr *e = NULL;
	if (j)
	{
		char *error = NULL;
		e = parse(j, expression, includeFields, &error);
		free(j->exprError);
		j->exprError = error;
		if (e)
		{
			e->next = j->exprs;
			j->exprs = e;
		}
	}
	eng_unlock();
	return e;
}

static Expr *job_expr(Job *j, HLLEXPR handle)
{
	for (Expr *e = j->exprs; e; e = e->next)
		if (e == handle)
			return e;
	return NULL;
}

int LlExprType(int hJob, HLLEXPR expression)
{
	JOB_BEGIN(hJob);
	Expr *e = job_expr(j, expression);
	if (!e)
		JOB_RETURN(LL_ERR_PARAMETER);
	/* the value is kept for the LlExprEvaluate that follows, so functions run once */
	value_free(&e->last);
	e->last = expr_eval(j, e);
	e->hasLast = 1;
	JOB_RETURN(e->last.type);
}

int LlExprEvaluate(int hJob, HLLEXPR expression, const char **result)
{
	JOB_BEGIN(hJob);
	Expr *e = job_expr(j, expression);
	if (!e || !result)
		JOB_RETURN(LL_ERR_PARAMETER);
	Value v = e->hasLast ? e->last : expr_eval(j, e);
	e->last = (Value){ 0, 0, NULL };
	e->hasLast = 0;
	*result = scratch_take(j, S_EXPR, value_text(&v));
	value_free(&v);
	JOB_RETURN(0);
}

void LlExprFree(int hJob, HLLEXPR expression)
{
	eng_lock();
	Job *j = job_find(hJob);
	for (Expr **p = j ? &j->exprs : NULL; p && *p; p = &(*p)->next)
		if (*p == expression)
		{
			Expr *e = *p;
			*p = e->next;
			expr_free(e);
			break;
		}
	eng_unlock();
}

int LlExprError(int hJob, const char **text)
{
	JOB_BEGIN(hJob);
	if (!text)
		JOB_RETURN(LL_ERR_PARAMETER);
	*text = j->exprError ? j->exprError : "";
	JOB_RETURN(0);
}

int LlExprGetUsedVars(int hJob, const char *expression, int includeFields, const char **names)
{
	JOB_BEGIN(hJob);
	if (!names)
		JOB_RETURN(LL_ERR_PARAMETER);
	char *error = NULL;
	Expr *e = expr_parse(expression, includeFields, &error);
	if (!e)
	{
		free(j->exprError);
		j->exprError = error;
		JOB_RETURN(LL_ERR_BADEXPRESSION);
	}
	char **ids = NULL;
	int count = 0;
	expr_idents(e, &ids, &count);
	expr_free(e);
	Buf b = { 0 };
	for (int i = 0; i < count; i++)
	{
		buf_printf(&b, i ? "\t%s" : "%s", ids[i]);
		free(ids[i]);
	}
	free(ids);
	*names = scratch_take(j, S_USEDVARS, buf_take(&b));
	JOB_RETURN(count);
}

/* ---- translation for the data source: each part goes to the application (NtfyExpressionToHostExpression) ---- */
typedef struct { int part, argumentCount; uint16_t *tableName; Variant *name, *args[4], *result; } HostExpression;
typedef struct { Job *j; uint16_t *table; Variant *values; int nvalues; } Translation;

enum { XP_BOOLEAN = 1, XP_TEXT, XP_NUMBER, XP_SIGN = 5, XP_FUNCTION = 21, XP_FIELD };
/* the LlExpressionPart of each OP_* */
static const int g_opPart[] = { 0, 7, 8, 9, 10, 15, 16, 19, 17, 20, 18 };

static char *translate(Translation *t, ENode *n)
{
	Variant name = { 0 }, args[4] = { { 0 } }, result = { 0 };
	ENode *sub[4] = { 0 };
	int part, count = 0, isValue = 0, ok = 1;
	switch (n->kind)
	{
	case E_NUM: case E_STR: case E_BOOL:
	{
		part = n->kind == E_NUM ? XP_NUMBER : n->kind == E_STR ? XP_TEXT : XP_BOOLEAN;
		Value v = eval(t->j, n, 1);
		args[0] = variant_of(&v);
		value_free(&v);
		name.vt = VT_I4;
		name.l = t->nvalues;          /* the index of the value among the filter's parameters */
		count = isValue = 1;
		break;
	}
	case E_ID: part = XP_FIELD; args[0].vt = VT_BSTR; args[0].bstr = bstr_from(n->s); count = 1; break;
	case E_NEG: part = XP_SIGN; sub[0] = n->a; count = 1; break;
	case E_BIN: part = g_opPart[n->op]; sub[0] = n->a; sub[1] = n->b; count = 2; break;
	default:
		part = XP_FUNCTION;
		name.vt = VT_BSTR;
		name.bstr = bstr_from(n->s);
		memcpy(sub, n->args, sizeof sub);
		count = n->nargs;
	}
	for (int i = 0; i < count && ok; i++)
		if (sub[i])
		{
			char *text = translate(t, sub[i]);
			ok = text != NULL;
			args[i].vt = VT_BSTR;
			args[i].bstr = bstr_from(text);
			free(text);
		}
	uint16_t *ownName = name.vt == VT_BSTR ? name.bstr : NULL;
	HostExpression h = { part, count, t->table, &name, { &args[0], &args[1], &args[2], &args[3] }, &result };
	char *text = NULL;
	if (ok && notify(t->j, LL_NTFYEXPRESSIONTOHOSTEXPRESSION, (intptr_t)&h) == 1 && result.vt == VT_BSTR)
		text = bstr_text(result.bstr);
	if (text && isValue)
	{
		t->values = realloc(t->values, (t->nvalues + 1) * sizeof *t->values);
		t->values[t->nvalues++] = args[0];
		args[0].vt = VT_EMPTY;
	}
	if (ownName && !(name.vt == VT_BSTR && name.bstr == ownName))
		bstr_free(ownName);           /* the application wrote a name of its own over it */
	variant_clear(&name);
	variant_clear(&result);
	for (int i = 0; i < 4; i++)
		variant_clear(&args[i]);
	return text;
}

int LlExprTranslate(int hJob, HLLEXPR expression, const char *table, const char **result, const void **values)
{
	static _Thread_local Variant *kept;   /* the values handed out last time */
	static _Thread_local int nkept;
	JOB_BEGIN(hJob);
	Expr *e = job_expr(j, expression);
	if (!e || !result || !values)
		JOB_RETURN(LL_ERR_PARAMETER);
	for (int i = 0; i < nkept; i++)
		variant_clear(&kept[i]);
	free(kept);
	Translation t = { j, bstr_from(table), NULL, 0 };
	char *text = translate(&t, e->root);
	bstr_free(t.table);
	kept = t.values;
	nkept = t.nvalues;
	*result = text ? scratch_take(j, S_EXPR, text) : NULL;
	*values = kept;
	JOB_RETURN(nkept);
}
