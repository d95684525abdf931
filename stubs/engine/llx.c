/*
 * llx.c - designer functions called through the LLX interface (COM vtables), BSTRs and VARIANTs.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h), which is not rebuilt here.
 * The application hands its LLX interface (an IUnknown) over with LlSetOption(LL_OPTION_LLXINTERFACE).
 * The stand-in asks it for IDesignerFunctionEnumeration (vtable: IUnknown, 3 GetFirst, 4 GetNext) and
 * calls each IDesignerFunction through its vtable (IUnknown, then 3 SetLLJob, 4 SetOption, 5 GetOption,
 * 6 GetName, 7 GetDescr, 8 GetGroups, 9 GetGroupDescr, 10 GetParaCount, 11 GetParaTypes,
 * 12 CheckSyntax, 13 Execute, 14 GetVisibleFlag, 15 GetParaValueHint).
 * BSTRs are laid out as the runtime's marshaller makes them: a malloc'ed block with the byte length
 * in 4 bytes before the UTF-16 text.
 */
#include "engine.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } Guid;
static const Guid IID_FunctionEnumeration = { 0x8A40C618, 0x2810, 0x4715, { 0xB6, 0x00, 0xDC, 0xA5, 0x75, 0x91, 0x81, 0xCE } };

typedef void **Vtbl;
#define VT(p) (*(Vtbl *)(p))
typedef int (*QueryInterfaceFn)(void *, const Guid *, void **);
typedef uint32_t (*ReleaseFn)(void *);
typedef int (*GetItemFn)(void *, void **);
typedef int (*SetLLJobFn)(void *, int, int);
typedef int (*GetOptionFn)(void *, int, int *);
typedef int (*GetNameFn)(void *, uint16_t **);
typedef int (*GetParaCountFn)(void *, int *, int *);
typedef int (*GetParaTypesFn)(void *, int *, int *, int *, int *, int *);
typedef int (*CheckSyntaxFn)(void *, uint16_t **, int *, int *, int *, int, Variant, Variant, Variant, Variant);
typedef int (*ExecuteFn)(void *, Variant *, int *, int *, int *, int, Variant, Variant, Variant, Variant);

enum { LLDESIGN_GLOBALGET_NATIVESOURCE = 5 };

/* ---- BSTR ---- */
uint16_t *bstr_from(const char *s)
{
	uint16_t *text = utf16(s ? s : "");
	size_t n = 0;
	while (text[n])
		n++;
	uint32_t *block = malloc(4 + (n + 1) * sizeof(uint16_t));
	block[0] = (uint32_t)(n * 2);
	memcpy(block + 1, text, (n + 1) * sizeof(uint16_t));
	free(text);
	return (uint16_t *)(block + 1);
}

char *bstr_text(const uint16_t *b)
{
	return b ? utf8(b) : xstrdup("");
}

void bstr_free(uint16_t *b)
{
	if (b)
		free((uint32_t *)b - 1);
}

/* ---- VARIANT ---- */
Variant variant_of(const Value *v)
{
	Variant r = { 0 };
	if (v->type == LL_TYPE_NUMERIC)
		r.vt = VT_R8, r.dbl = v->num;
	else if (v->type == LL_TYPE_BOOLEAN)
		r.vt = VT_BOOL, r.boolVal = v->num ? -1 : 0;
	else
		r.vt = VT_BSTR, r.bstr = bstr_from(v->text);
	return r;
}

void variant_clear(Variant *v)
{
	if (v->vt == VT_BSTR)
		bstr_free(v->bstr);
	memset(v, 0, sizeof *v);
}

/* the value of a VARIANT as the LL type wants it (0: as it comes) */
Value variant_value(const Variant *v, int type)
{
	Value r = { LL_TYPE_TEXT, 0, NULL };
	switch (v->vt)
	{
	case VT_R8: r.type = LL_TYPE_NUMERIC; r.num = v->dbl; break;
	case VT_R4: r.type = LL_TYPE_NUMERIC; r.num = v->flt; break;
	case VT_I4: case VT_UI4: r.type = LL_TYPE_NUMERIC; r.num = v->vt == VT_I4 ? v->l : (double)(uint32_t)v->l; break;
	case VT_I8: case VT_UI8: r.type = LL_TYPE_NUMERIC; r.num = (double)v->ll; break;
	case VT_I2: r.type = LL_TYPE_NUMERIC; r.num = v->boolVal; break;
	case VT_BOOL: r.type = LL_TYPE_BOOLEAN; r.num = v->boolVal != 0; break;
	case VT_BSTR: r.text = bstr_text(v->bstr); break;
	}
	if (!r.text && r.type == LL_TYPE_TEXT)
		r.text = strdup("");
	if (type && type != r.type)
	{
		/* e.g. a number handed back as text: converted through its text form */
		char *text = value_text(&r);
		value_free(&r);
		r = value_of_text(text, type);
		free(text);
	}
	return r;
}

/* ---- the LLX interface ---- */
void llx_release(void *p)
{
	if (p)
		((ReleaseFn)VT(p)[2])(p);
}

void *llx_function(Job *j, const char *name)
{
	intptr_t *llx = intopt(&j->opts, &j->nopts, LL_OPTION_LLXINTERFACE, 0);
	void *unk = llx ? (void *)*llx : NULL, *list = NULL, *fn = NULL, *found = NULL;
	if (!unk || ((QueryInterfaceFn)VT(unk)[0])(unk, &IID_FunctionEnumeration, &list) != 0 || !list)
		return NULL;
	for (int r = ((GetItemFn)VT(list)[3])(list, &fn); r == 0 && fn; r = ((GetItemFn)VT(list)[4])(list, &fn))
	{
		uint16_t *b = NULL;
		((GetNameFn)VT(fn)[6])(fn, &b);
		char *text = bstr_text(b);
		bstr_free(b);
		int match = strcasecmp(text, name) == 0;
		free(text);
		if (match)
		{
			found = fn;
			break;
		}
		llx_release(fn);
		fn = NULL;
	}
	llx_release(list);
	if (found)
		((SetLLJobFn)VT(found)[3])(found, j->handle, 0);
	return found;
}

void llx_para_count(void *fn, int *min, int *max)
{
	*min = *max = 0;
	((GetParaCountFn)VT(fn)[10])(fn, min, max);
}

int llx_para_types(void *fn, int types[4])
{
	int res = 0;
	((GetParaTypesFn)VT(fn)[11])(fn, &res, &types[0], &types[1], &types[2], &types[3]);
	return res;
}

int llx_native_source(void *fn)
{
	int value = 0;
	((GetOptionFn)VT(fn)[5])(fn, LLDESIGN_GLOBALGET_NATIVESOURCE, &value);
	return value;
}

static void args_of(int n, const Value *args, Variant v[4])
{
	memset(v, 0, 4 * sizeof *v);
	for (int i = 0; i < n && i < 4; i++)
		if (args[i].type)           /* type 0: not known yet (VT_EMPTY) */
			v[i] = variant_of(&args[i]);
}

char *llx_check_syntax(void *fn, int n, const Value *args)
{
	Variant v[4];
	args_of(n, args, v);
	uint16_t *error = NULL;
	int type = 0, typeLL = 0, decs = 0;
	((CheckSyntaxFn)VT(fn)[12])(fn, &error, &type, &typeLL, &decs, n, v[0], v[1], v[2], v[3]);
	for (int i = 0; i < 4; i++)
		variant_clear(&v[i]);
	char *text = type == -1 ? bstr_text(error) : NULL;
	bstr_free(error);
	return text;
}

Value llx_execute(void *fn, int n, const Value *args)
{
	Variant v[4], res = { 0 };
	args_of(n, args, v);
	int type = 0, typeLL = 0, decs = 0;
	((ExecuteFn)VT(fn)[13])(fn, &res, &type, &typeLL, &decs, n, v[0], v[1], v[2], v[3]);
	for (int i = 0; i < 4; i++)
		variant_clear(&v[i]);
	Value r = variant_value(&res, typeLL == LL_TYPE_NUMERIC || typeLL == LL_TYPE_BOOLEAN ? typeLL : 0);
	if (r.type == LL_TYPE_NUMERIC && typeLL == LL_TYPE_DATE)
	{
		/* an OLE Automation date: days since 1899-12-30, the time of day as the fraction */
		double days = floor(r.num);
		time_t t = (time_t)((days - 25569) * 86400 + floor((r.num - days) * 86400 + 0.5));
		struct tm tm;
		char text[32];
		gmtime_r(&t, &tm);
		strftime(text, sizeof text, "%Y-%m-%d %H:%M:%S", &tm);
		r = (Value){ LL_TYPE_DATE, 0, strdup(text) };
	}
	if (r.type == LL_TYPE_TEXT && (typeLL == LL_TYPE_DATE || typeLL == LL_TYPE_DRAWING || typeLL == LL_TYPE_BARCODE))
		r.type = typeLL;
	variant_clear(&res);
	return r;
}
