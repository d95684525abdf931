/* domtypes.h - object types of the engine stand-in's project tree (see domtypes.c). */
#ifndef DOMTYPES_H
#define DOMTYPES_H

typedef struct
{
	const char *type;
	const char *const *props;    /* "Name=Default", null-terminated */
	const char *const *children; /* "Name:Type", null-terminated */
	const char *element;         /* type of list sub-objects created without a type, or 0 */
} DomTypeInfo;

extern const DomTypeInfo ll_dom_types[];
extern const int ll_dom_type_count;

#endif
