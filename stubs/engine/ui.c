/*
 * ui.c - the designer's menu and actions, the viewer's buttons, and what a person does with them.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h), which is not rebuilt here. It
 * opens no window: the designer's menu is the list of the actions the host added (LlDesignerAddAction)
 * and the viewer has a fixed row of buttons. What a person would do in them is read, at each designer
 * or preview run, from the environment variable LL24_STANDIN_ACTIONS: items separated by ';', each
 * "help:<context id>" (press help), "menu:<menu id>" (pick a menu item), "preview" (open the designer's
 * preview), "viewerbutton:<button id>" (press a viewer button) or "drilldown:<relation>=<key value>"
 * (follow a drilldown link of the relation on the parent row of that key); the designer takes the first
 * three, the viewer the others. The notifications go to the host as the engine sends them, and what came
 * of each is written to the debug output.
 */
#include "engine.h"
#include <stdlib.h>
#include <string.h>

enum { ACTION_ENABLED = 1, ACTION_DISABLED = 2 };                      /* NtfyDesignerActionState answers */
enum { BUTTON_DEFAULT, BUTTON_ENABLED, BUTTON_DISABLED, BUTTON_HIDDEN };  /* viewer button states */
enum { HELP_CONTEXT = 1 };                                              /* LlHelpType.Context */

/* the viewer's buttons (ids of the stand-in's own choice) */
static const struct { int id; const char *name; } g_buttons[] = {
	{ 1, "first page" }, { 2, "previous page" }, { 3, "next page" }, { 4, "last page" },
	{ 5, "print" }, { 6, "export" }, { 7, "send" }, { 8, "close" } };
#define NBUTTONS ((int)(sizeof g_buttons / sizeof *g_buttons))

void actions_free(Job *j)
{
	for (int i = 0; i < j->nactions; i++)
	{
		free(j->actions[i].text);
		free(j->actions[i].hierarchy);
	}
	free(j->actions);
	j->actions = NULL;
	j->nactions = 0;
}

/* id 0 removes all actions; an id added again replaces its action */
int LlDesignerAddAction(int hJob, int id, int flags, const char *menuText, const char *menuHierarchy,
	const char *tooltip, int icon, void *reserved)
{
	JOB_BEGIN(hJob);
	(void)flags; (void)tooltip; (void)icon; (void)reserved;   /* no menu is drawn */
	if (id == 0)
	{
		actions_free(j);
		JOB_RETURN(0);
	}
	Action *a = NULL;
	for (int i = 0; i < j->nactions && !a; i++)
		if (j->actions[i].id == id)
			a = &j->actions[i];
	if (!a)
	{
		j->actions = realloc(j->actions, (j->nactions + 1) * sizeof *j->actions);
		a = &j->actions[j->nactions++];
		*a = (Action){ id, ACTION_ENABLED, NULL, NULL };
	}
	set_str(&a->text, menuText);
	set_str(&a->hierarchy, menuHierarchy);
	JOB_RETURN(0);
}

/* calls step with the kind and the text after ':' ("" without one) of each item of LL24_STANDIN_ACTIONS, in order */
static void each_step(Job *j, void (*step)(Job *, const char *, const char *, void *), void *ctx)
{
	char *steps = xstrdup(getenv("LL24_STANDIN_ACTIONS")), *s = steps;   /* a handler may change it */
	while (*(s += strspn(s, " ;")))
	{
		size_t n = strcspn(s, ";");
		char *item = strndup(s, n), *colon = strchr(item, ':');
		if (colon)
			*colon = 0;
		step(j, item, colon ? colon + 1 : "", ctx);
		free(item);
		s += n;
	}
	free(steps);
}

static void designer_step(Job *j, const char *kind, const char *arg, void *ctx)
{
	(void)ctx;
	int id = atoi(arg);
	if (strcmp(kind, "preview") == 0)
	{
		designer_preview(j);
		return;
	}
	if (strcmp(kind, "help") == 0)
	{
		intptr_t shown = notify(j, LL_NTFYDESIGNERHELP, (HELP_CONTEXT << 16) | (id & 0xffff));
		eng_debug("designer: help %d %s", id, shown ? "shown by the host" : "not handled by the host");
		return;
	}
	if (strcmp(kind, "menu") != 0)
		return;
	for (int i = 0; i < j->nactions; i++)
		if (j->actions[i].id == id && !j->actions[i].enabled)
		{
			eng_debug("designer: menu %d disabled", id);
			return;
		}
	intptr_t done = notify(j, LL_NTFYDESIGNERMENU, id);
	eng_debug("designer: menu %d %s", id, done ? "done by the host" : "not handled by the host");
}

/* the designer builds its menu (the host may modify it, then sets its state), then a person uses it */
void designer_session(Job *j)
{
	notify(j, LL_NTFYDESIGNERMODIFYMENU, (intptr_t)&j->actions);   /* the menu handle: the job's menu */
	notify(j, LL_NTFYDESIGNERENABLEMENU, (intptr_t)&j->actions);
	for (int i = 0; i < j->nactions; i++)
	{
		intptr_t state = notify(j, LL_NTFYDESIGNERACTIONSTATE, (intptr_t)j->actions[i].id << 16);
		Action *a = &j->actions[i];   /* a handler may have added actions */
		a->enabled = state != ACTION_DISABLED;
		eng_debug("designer: action %d '%s' in '%s' %s", a->id, a->text, a->hierarchy, a->enabled ? "enabled" : "disabled");
	}
	each_step(j, designer_step, NULL);
}

typedef struct { int states[NBUTTONS]; const char *file; } Viewer;

static void viewer_step(Job *j, const char *kind, const char *arg, void *ctx)
{
	Viewer *v = ctx;
	if (strcmp(kind, "drilldown") == 0)
	{
		intptr_t *available = intopt(&j->opts, &j->nopts, LL_OPTION_DRILLDOWNAVAILABLE, 0);
		size_t n = strcspn(arg, "=");
		char *relation = strndup(arg, n);
		if (!available || !*available || notify(j, LL_NTFYQUERYDRILLDOWNDENIED, 0))
			eng_debug("viewer: drilldown %s denied", arg);
		else
			drilldown_job(j, v->file, relation, arg[n] ? arg + n + 1 : "");
		free(relation);
		return;
	}
	if (strcmp(kind, "viewerbutton") != 0)
		return;
	int i = 0, id = atoi(arg);
	while (i < NBUTTONS && g_buttons[i].id != id)
		i++;
	if (i == NBUTTONS || v->states[i] != BUTTON_ENABLED)
	{
		eng_debug("viewer: button %d cannot be pressed", id);
		return;
	}
	intptr_t done = notify(j, LL_NTFYVIEWERBUTTONCLICKED, id);
	eng_debug("viewer: button %d (%s) %s", id, g_buttons[i].name, done ? "done by the host" : "not handled by the host");
}

/* the viewer of the preview file asks the host for the state of each button, then a person presses buttons
   and follows drilldown links */
void viewer_session(Job *j, const char *file)
{
	Viewer v = { .file = file };
	for (int i = 0; i < NBUTTONS; i++)
	{
		int state = (int)notify(j, LL_NTFYVIEWERBUTTONSTATE, (g_buttons[i].id << 16) | BUTTON_ENABLED);
		v.states[i] = state >= BUTTON_ENABLED && state <= BUTTON_HIDDEN ? state : BUTTON_ENABLED;
	}
	each_step(j, viewer_step, &v);
}
