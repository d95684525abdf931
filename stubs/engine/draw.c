/*
 * draw.c - page bitmaps, the drawing notifications and the designer objects.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h), which is not rebuilt here.
 * There is no renderer: each printed page is a white bitmap of 827 x 1169 pixels (A4 at 100 dpi)
 * made by libgdiplus (loaded with dlopen), and the device context of that bitmap is what the
 * drawing notifications (NtfyDrawPage, NtfyDrawObject, NtfyDrawProject, NtfyDrawTableLine,
 * NtfyDrawTableField) and the designer objects' Show get, so what the host draws lands in it.
 * Geometry: the page's text lines lie in rows of 16 pixels from (50, 50) across the page less the
 * margins; a table line is indented by 20 pixels per nesting level and its cells share its width
 * equally; an object covers the rows of its lines; a report container covers the page from its
 * first table row down. The notifications give pixels; Show, which prints in engine units, gets
 * 1/1000 inch. LlPrintEnd saves each page that something was drawn on as PNG beside the output:
 * "out.txt" gives "out-1.png" for page 1.
 *
 * Designer objects: the host hands the LLX interface (option LL_OPTION_LLXINTERFACE); the engine
 * walks its IDesignerObjectEnumeration and calls IDesignerObject through the COM vtable. A table
 * field of type "LLX" whose LLXType is an object's name is such an object: the designer stores the
 * object's parameters (GetParameters into an engine stream) in the field's "Parameters" property
 * (hex), and printing draws a clone of the object with them (SetParameters, then Show).
 */
#include "engine.h"
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define PAGE_W 827
#define PAGE_H 1169
#define DPI 100
#define MARGIN 50
#define ROW_H 16
#define INDENT 20

/* ---- libgdiplus ---- */
static struct
{
	int tried, ok;
	int (*startup)(uintptr_t *token, const void *input, void *output);
	int (*fromScan0)(int w, int h, int stride, int format, unsigned char *scan0, void **bitmap);
	int (*setResolution)(void *bitmap, float x, float y);
	int (*graphicsOf)(void *image, void **graphics);
	int (*getDC)(void *graphics, void **hdc);
	int (*releaseDC)(void *graphics, void *hdc);
	int (*deleteGraphics)(void *graphics);
	int (*disposeImage)(void *image);
	int (*save)(void *image, const uint16_t *file, const void *encoder, const void *params);
} gdip;

static int gdip_load(void)
{
	if (gdip.tried)
		return gdip.ok;
	gdip.tried = 1;
	void *h = dlopen("libgdiplus.so.0", RTLD_NOW);
	if (!h)
		h = dlopen("libgdiplus.so", RTLD_NOW);
	if (!h)
		return 0;
	*(void **)&gdip.startup = dlsym(h, "GdiplusStartup");
	*(void **)&gdip.fromScan0 = dlsym(h, "GdipCreateBitmapFromScan0");
	*(void **)&gdip.setResolution = dlsym(h, "GdipBitmapSetResolution");
	*(void **)&gdip.graphicsOf = dlsym(h, "GdipGetImageGraphicsContext");
	*(void **)&gdip.getDC = dlsym(h, "GdipGetDC");
	*(void **)&gdip.releaseDC = dlsym(h, "GdipReleaseDC");
	*(void **)&gdip.deleteGraphics = dlsym(h, "GdipDeleteGraphics");
	*(void **)&gdip.disposeImage = dlsym(h, "GdipDisposeImage");
	*(void **)&gdip.save = dlsym(h, "GdipSaveImageToFile");
	struct { uint32_t version; void *debugCallback; int noBackgroundThread, noExternalCodecs; } input = { 1, 0, 0, 0 };
	uintptr_t token;
	gdip.ok = gdip.startup && gdip.fromScan0 && gdip.setResolution && gdip.graphicsOf && gdip.getDC && gdip.releaseDC
		&& gdip.deleteGraphics && gdip.disposeImage && gdip.save && gdip.startup(&token, &input, NULL) == 0;
	return gdip.ok;
}

/* ---- COM: calls through the vtable (slot 0-2 IUnknown) ---- */
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } Guid;
static const Guid IID_IUnknown = { 0, 0, 0, { 0xc0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const Guid IID_IDesignerObject = { 0x13F76079, 0xB408, 0x4D01, { 0x97, 0xCA, 0x42, 0x26, 0x86, 0x33, 0x14, 0x14 } };
static const Guid IID_IDesignerObjectEnumeration = { 0xE1A8ED90, 0x3D88, 0x471D, { 0xB3, 0x2A, 0x27, 0x86, 0x0C, 0x55, 0xDB, 0x66 } };
static const Guid IID_ILlStream = { 0xB7D69C7F, 0xF295, 0x4D73, { 0xAA, 0xBD, 0xDC, 0x37, 0xCE, 0x75, 0x7F, 0xBC } };
#define E_NOINTERFACE ((int)0x80004002)
#define SLOT(o, i, T) ((T)((*(void ***)(o))[i]))

static int com_qi(void *o, const Guid *iid, void **out) { return SLOT(o, 0, int (*)(void *, const Guid *, void **))(o, iid, out); }

/* IDesignerObject slots (IDesignerObject.cs) */
enum { DO_SETLLJOB = 3, DO_GETNAME = 4, DO_SETOPTION = 8, DO_SETPARAMETERS = 12, DO_GETPARAMETERS = 13, DO_CLONE = 14, DO_SHOW = 17 };
#define OPTION_PLACEMENT 2        /* LlxObjectOptions.Placement: 1 in a table cell */
#define DESTINATION_PRINT 2       /* the first print destination; lower ones are the designer's */

/* the engine's stream of a designer object's parameters (ILlStream: IUnknown, Read, Write, Seek) */
typedef struct Stream Stream;
typedef struct
{
	int (*qi)(Stream *, const Guid *, void **);
	unsigned (*addRef)(Stream *);
	unsigned (*release)(Stream *);
	int (*read)(Stream *, void *, int, int *);
	int (*write)(Stream *, const void *, int, int *);
	int (*seek)(Stream *, int64_t, int, int64_t *);
} StreamVtbl;
struct Stream { const StreamVtbl *vt; int refs; unsigned char *data; size_t n, pos; };

static unsigned stream_addref(Stream *s) { return __atomic_add_fetch(&s->refs, 1, __ATOMIC_SEQ_CST); }

/* the runtime may give its reference back later, from another thread: freed with the last one */
static unsigned stream_release(Stream *s)
{
	unsigned r = __atomic_sub_fetch(&s->refs, 1, __ATOMIC_SEQ_CST);
	if (!r)
	{
		free(s->data);
		free(s);
	}
	return r;
}

static int stream_qi(Stream *s, const Guid *iid, void **out)
{
	if (memcmp(iid, &IID_IUnknown, sizeof *iid) && memcmp(iid, &IID_ILlStream, sizeof *iid))
	{
		*out = NULL;
		return E_NOINTERFACE;
	}
	stream_addref(s);
	*out = s;
	return 0;
}

static int stream_read(Stream *s, void *pv, int cb, int *read)
{
	size_t n = cb < 0 ? 0 : s->pos >= s->n ? 0 : s->n - s->pos < (size_t)cb ? s->n - s->pos : (size_t)cb;
	memcpy(pv, s->data + s->pos, n);
	s->pos += n;
	if (read)
		*read = (int)n;
	return 0;
}

static int stream_write(Stream *s, const void *pv, int cb, int *written)
{
	if (cb < 0)
		return LL_ERR_PARAMETER;
	if (s->pos + cb > s->n)
	{
		s->data = realloc(s->data, s->pos + cb);
		if (s->pos > s->n)
			memset(s->data + s->n, 0, s->pos - s->n);
		s->n = s->pos + cb;
	}
	memcpy(s->data + s->pos, pv, cb);
	s->pos += cb;
	if (written)
		*written = cb;
	return 0;
}

static int stream_seek(Stream *s, int64_t move, int origin, int64_t *position)
{
	int64_t at = (origin == 0 ? 0 : origin == 1 ? (int64_t)s->pos : (int64_t)s->n) + move;
	if (origin < 0 || origin > 2 || at < 0)
		return LL_ERR_PARAMETER;
	s->pos = (size_t)at;
	if (position)
		*position = at;
	return 0;
}

static const StreamVtbl stream_vtbl = { stream_qi, stream_addref, stream_release, stream_read, stream_write, stream_seek };

/* a stream holding the bytes of a hex string */
static Stream *stream_new(const char *hex)
{
	Stream *s = calloc(1, sizeof *s);
	s->vt = &stream_vtbl;
	s->refs = 1;
	s->n = strlen(hex) / 2;
	s->data = malloc(s->n + 1);
	for (size_t i = 0; i < s->n; i++)
		sscanf(hex + 2 * i, "%2hhx", &s->data[i]);
	return s;
}

/* the designer objects the host registered (through the LLX interface) */
typedef struct { char *name; void *object; } DObj;
typedef struct { DObj *v; int n; } DObjs;

static DObjs dobjs_get(Job *j)
{
	DObjs l = { 0 };
	intptr_t *llx = intopt(&j->opts, &j->nopts, LL_OPTION_LLXINTERFACE, 0);
	void *e = NULL, *o = NULL;
	if (!llx || !*llx || com_qi((void *)*llx, &IID_IDesignerObjectEnumeration, &e) != 0 || !e)
		return l;
	for (int r = SLOT(e, 3, int (*)(void *, void **))(e, &o); r == 0 && o; r = SLOT(e, 4, int (*)(void *, void **))(e, &o))
	{
		uint16_t *name = NULL;
		l.v = realloc(l.v, (l.n + 1) * sizeof *l.v);
		SLOT(o, DO_GETNAME, int (*)(void *, uint16_t **))(o, &name);
		l.v[l.n++] = (DObj){ bstr_text(name), o };
		bstr_free(name);
		o = NULL;
	}
	llx_release(e);
	return l;
}

static void dobjs_free(DObjs *l)
{
	for (int i = 0; i < l->n; i++)
	{
		free(l->v[i].name);
		llx_release(l->v[i].object);
	}
	free(l->v);
	l->v = NULL;
	l->n = 0;
}

/* a clone of the designer object that an "LLX" node names, set up for the job; NULL if none */
static void *dobj_clone(Job *j, DObjs *l, Node *n, int inCell)
{
	const char *type = node_get(n, "LLXType");
	for (int i = 0; i < l->n; i++)
	{
		void *unk = NULL, *clone = NULL;
		if (strcmp(l->v[i].name, type) != 0)
			continue;
		if (SLOT(l->v[i].object, DO_CLONE, int (*)(void *, void **))(l->v[i].object, &unk) != 0 || !unk)
			return NULL;
		com_qi(unk, &IID_IDesignerObject, &clone);
		llx_release(unk);
		if (clone)
		{
			SLOT(clone, DO_SETLLJOB, int (*)(void *, int, int))(clone, j->handle, 0);
			SLOT(clone, DO_SETOPTION, int (*)(void *, int, int))(clone, OPTION_PLACEMENT, inCell);
		}
		return clone;
	}
	return NULL;
}

/* the designer: a newly placed object (an LLX node without parameters) gets its object's parameters */
static int store_parameters(Job *j, DObjs *l, Node *n)
{
	int stored = 0;
	for (int i = 0; i < n->nnamed; i++)
		stored += store_parameters(j, l, n->named[i].node);
	for (int i = 0; i < n->nitems; i++)
		stored += store_parameters(j, l, n->items[i]);
	void *clone;
	if (strcmp(n->type, "LLX") != 0 || *node_get(n, "Parameters") || !(clone = dobj_clone(j, l, n, 0)))
		return stored;
	Stream *s = stream_new("");
	if (SLOT(clone, DO_GETPARAMETERS, int (*)(void *, void *))(clone, s) == 0 && s->n)
	{
		Buf hex = { 0 };
		for (size_t i = 0; i < s->n; i++)
			buf_printf(&hex, "%02x", s->data[i]);
		char *text = buf_take(&hex);
		node_set(n, "Parameters", text);
		free(text);
		stored++;
	}
	stream_release(s);
	llx_release(clone);
	return stored;
}

int designer_store_parameters(Job *j, Node *root)
{
	DObjs l = dobjs_get(j);
	int stored = l.n && root ? store_parameters(j, &l, root) : 0;
	dobjs_free(&l);
	return stored;
}

/* ---- the page bitmaps of a print job ---- */
typedef struct { int page; void *bitmap; unsigned char *bits; } Sheet;
typedef struct { int *counter, level, cells, ncells; Node **llx; } Queued;   /* a table line awaiting its page row */

struct Canvas
{
	Job *job;
	Sheet cur;
	void *graphics, *hdc;
	Sheet *kept; int nkept;             /* pages that something was drawn on */
	DObjs objects;
	Queued *queue; int nqueue;
	Node **cells; int ncells;           /* LLX cells of the line being built, by cell index */
};

typedef struct { int left, top, right, bottom; } Rect;

static Rect row_rect(int row, int rows, int indent)
{
	return (Rect){ MARGIN + indent, MARGIN + row * ROW_H, PAGE_W - MARGIN, MARGIN + (row + rows) * ROW_H };
}

Canvas *canvas_new(Job *j)
{
	if (!gdip_load())
		return NULL;
	Canvas *c = calloc(1, sizeof *c);
	c->job = j;
	c->objects = dobjs_get(j);
	return c;
}

/* the page is done: kept when something was drawn on it */
static void finish_page(Canvas *c)
{
	if (!c->cur.bitmap)
		return;
	gdip.releaseDC(c->graphics, c->hdc);
	gdip.deleteGraphics(c->graphics);
	int drawn = 0;
	for (uint32_t *px = (uint32_t *)c->cur.bits, *end = px + PAGE_W * PAGE_H; px < end && !drawn; px++)
		drawn = (*px & 0xffffff) != 0xffffff;
	if (drawn)
	{
		c->kept = realloc(c->kept, (c->nkept + 1) * sizeof *c->kept);
		c->kept[c->nkept++] = c->cur;
	}
	else
	{
		gdip.disposeImage(c->cur.bitmap);
		free(c->cur.bits);
	}
	c->cur = (Sheet){ 0 };
}

void canvas_free(Canvas *c)
{
	if (!c)
		return;
	finish_page(c);
	for (int i = 0; i < c->nkept; i++)
	{
		gdip.disposeImage(c->kept[i].bitmap);
		free(c->kept[i].bits);
	}
	for (int i = 0; i < c->nqueue; i++)
		free(c->queue[i].llx);
	free(c->queue);
	free(c->cells);
	free(c->kept);
	dobjs_free(&c->objects);
	free(c);
}

void draw_page(Canvas *c, int page)
{
	if (!c)
		return;
	finish_page(c);
	c->cur.page = page;
	c->cur.bits = malloc(PAGE_W * PAGE_H * 4);
	memset(c->cur.bits, 0xff, PAGE_W * PAGE_H * 4);
	/* 32bpp RGB: libgdiplus draws straight into the bits */
	gdip.fromScan0(PAGE_W, PAGE_H, PAGE_W * 4, 0x22009, c->cur.bits, &c->cur.bitmap);
	gdip.setResolution(c->cur.bitmap, DPI, DPI);
	gdip.graphicsOf(c->cur.bitmap, &c->graphics);
	gdip.getDC(c->graphics, &c->hdc);
	struct { int page; void *hDC; Rect rect; } info = { page, c->hdc, { 0, 0, PAGE_W, PAGE_H } };
	notify(c->job, LL_NTFYDRAWPAGE, (intptr_t)&info);
}

/* NtfyDrawObject for an object covering rows; 1 when the host hides it */
int draw_object(Canvas *c, Node *object, int row, int rows)
{
	if (!c)
		return 0;
	const char *name = node_get(object, "Name");
	struct { uint16_t *name; void *hDC; Rect rect; } info = { utf16(*name ? name : object->type), c->hdc, row_rect(row, rows, 0) };
	int hide = notify(c->job, LL_NTFYDRAWOBJECT, (intptr_t)&info) == 1;
	free(info.name);
	return hide;
}

int draw_containers(Canvas *c, Node *root, int row, int pageLines)
{
	Node *objects = node_find(root, "Objects");
	int hide = 0;
	for (int i = 0; c && objects && i < objects->nitems; i++)
		if (strcmp(objects->items[i]->type, "ReportContainer") == 0)
			hide |= draw_object(c, objects->items[i], row, pageLines - row);
	return hide;
}

void draw_project(Canvas *c, int row, int rows)
{
	if (!c)
		return;
	struct { void *hDC; Rect rect; } info = { c->hdc, row_rect(row, rows, 0) };
	notify(c->job, LL_NTFYDRAWPROJECT, (intptr_t)&info);
}

/* ---- table lines: queued while they are laid out, drawn when they are put on a page ---- */
void draw_cell(Canvas *c, int cell, Node *field)
{
	if (!c)
		return;
	if (cell >= c->ncells)
	{
		c->cells = realloc(c->cells, (cell + 1) * sizeof *c->cells);
		memset(c->cells + c->ncells, 0, (cell + 1 - c->ncells) * sizeof *c->cells);
		c->ncells = cell + 1;
	}
	c->cells[cell] = field;
}

void draw_queue_line(Canvas *c, int *counter, int level, int cells)
{
	if (!c)
		return;
	c->queue = realloc(c->queue, (c->nqueue + 1) * sizeof *c->queue);
	c->queue[c->nqueue++] = (Queued){ counter, level, cells, c->ncells, c->cells };
	c->cells = NULL;
	c->ncells = 0;
}

static void show(Canvas *c, Node *field, Rect px)
{
	void *clone = dobj_clone(c->job, &c->objects, field, 1);
	if (!clone)
		return;
	const char *params = node_get(field, "Parameters");
	if (*params)
	{
		Stream *s = stream_new(params);
		SLOT(clone, DO_SETPARAMETERS, int (*)(void *, void *))(clone, s);
		stream_release(s);
	}
	const int unit = 1000 / DPI;
	Rect r = { px.left * unit, px.top * unit, px.right * unit, px.bottom * unit };
	SLOT(clone, DO_SHOW, int (*)(void *, void *, Rect *, void *, void *, int, int, int))(clone, c->hdc, &r, NULL, NULL, 0, DESTINATION_PRINT, 0);
	llx_release(clone);
}

/* the queued lines go to the page from row on (row < 0: they are dropped); the table line and field
   notifications come when the host colours tables (TableColoring not 0), designer objects are shown */
void draw_commit(Canvas *c, int row)
{
	if (!c)
		return;
	intptr_t *coloring = intopt(&c->job->opts, &c->job->nopts, LL_OPTION_TABLECOLORING, 0);
	for (int i = 0; i < c->nqueue; i++)
	{
		Queued *q = &c->queue[i];
		if (row >= 0)
		{
			int index = (*q->counter)++;
			Rect line = row_rect(row + i, 1, q->level * INDENT);
			if (coloring && *coloring)
			{
				struct { int lineIndex; void *hDC; Rect rect; } info = { index, c->hdc, line };
				notify(c->job, LL_NTFYDRAWTABLELINE, (intptr_t)&info);
			}
			for (int k = 0; k < q->cells; k++)
			{
				int width = (line.right - line.left) / q->cells;
				Rect cell = { line.left + k * width, line.top, line.left + (k + 1) * width, line.bottom };
				if (coloring && *coloring)
				{
					struct { int lineIndex, columnIndex; void *hDC; Rect rect; } info = { index, k, c->hdc, cell };
					notify(c->job, LL_NTFYDRAWTABLEFIELD, (intptr_t)&info);
				}
				if (k < q->ncells && q->llx[k])
					show(c, q->llx[k], cell);
			}
		}
		free(q->llx);
	}
	c->nqueue = 0;
}

/* the pages drawn on, as PNG beside the output file: its name without extension, "-", page number */
void draw_save(Canvas *c, const char *output)
{
	static const Guid png = { 0x557CF406, 0x1A04, 0x11D3, { 0x9A, 0x73, 0x00, 0x00, 0xF8, 0x1E, 0xF3, 0x2E } };
	if (!c || !output)
		return;
	finish_page(c);
	const char *slash = strrchr(output, '/'), *dot = strrchr(output, '.');
	int stem = dot && dot > (slash ? slash + 1 : output) ? (int)(dot - output) : (int)strlen(output);
	for (int i = 0; i < c->nkept; i++)
	{
		char *file = NULL;
		if (asprintf(&file, "%.*s-%d.png", stem, output, c->kept[i].page) < 0)
			continue;
		uint16_t *name = utf16(file);
		int r = gdip.save(c->kept[i].bitmap, name, &png, NULL);
		eng_debug("page %d drawn on -> '%s'%s", c->kept[i].page, file, r ? " failed" : "");
		free(name);
		free(file);
	}
}
