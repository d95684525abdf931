/*
 * ll24.h - interface of the report engine stand-in (libevrilixll24.so).
 *
 * This is a plain stand-in for the native report engine (designer, renderer, exporter), which is
 * not rebuilt here. The managed wrapper LlCore calls these functions through P/Invoke
 * (NativeMethods.cs) exactly as it would call the real engine. Numbers below are the same as in
 * 001_evrilixListLabel24/src/LlConstants.cs.
 *
 * Conventions: strings are UTF-8. A string handed out by the engine (const char **out) points into
 * memory owned by the job or the DOM object and stays valid until the next call that changes it.
 * Functions return 0 or a positive value on success and an LL_ERR_* code (< 0) on failure.
 */
#ifndef LL24_H
#define LL24_H
#include <stdint.h>

#ifdef __cplusplus
extern "C" {
#endif

#define LL_PROJECT_UNKNOWN 0
#define LL_PROJECT_LABEL 1
#define LL_PROJECT_LIST 2
#define LL_PROJECT_CARD 3
#define LL_PROJECT_LISTPROJECTTYPEMASK 0x0f
#define LL_PROJECT_NONAMEINTITLE 0x2000
#define LL_PROJECT_NOSELECT 0x4000
#define LL_PROJECT_FILEALSONEW 0x8000

#define LL_PRINTMODE_NORMAL 0
#define LL_PRINTMODE_PREVIEW 1
#define LL_PRINTMODE_EXPORT 2
#define LL_PRINTMODE_PREVIEWCONTROL 3

#define LL_BOX_NONE 0
#define LL_BOX_NORMALWAIT 1
#define LL_BOX_NORMALMETER 2
#define LL_BOX_BRIDGEMETER 3
#define LL_BOX_STANDARDABORT 4
#define LL_BOX_MARQUEE 5

#define LL_TYPE_UNKNOWN 0
#define LL_TYPE_TEXT 0x01
#define LL_TYPE_NUMERIC 0x02
#define LL_TYPE_DATE 0x04
#define LL_TYPE_BOOLEAN 0x08
#define LL_TYPE_DRAWING 0x10
#define LL_TYPE_BARCODE 0x20
#define LL_TYPE_OTHER 0x100
#define LL_TYPE_EXPRESSION 0x200
#define LL_TYPE_EXPRESSIONVARIANT 0x400

#define LL_TABLEOPT_NONE 0
#define LL_TABLEOPT_ACCESSSQLSORTENABLED 0x01
#define LL_TABLEOPT_ACCESSSQLFILTERENABLED 0x02
#define LL_TABLEOPT_ONLYFOR1TO1RELATIONS 0x04

#define LL_EXT_EXPORT 1

#define LL_DICT_STATIC 1
#define LL_DICT_IDENTIFIER 2
#define LL_DICT_TABLE 3
#define LL_DICT_RELATION 4
#define LL_DICT_SORTORDER 5

#define LL_LANG_DEFAULT -1
#define LL_LANG_GERMAN 0
#define LL_LANG_ENGLISH 1
#define LL_LANG_DUTCH 2
#define LL_LANG_FRENCH 3
#define LL_LANG_ITALIAN 4
#define LL_LANG_JAPANESE 5
#define LL_LANG_POLISH 6
#define LL_LANG_PORTUGUESE 7
#define LL_LANG_RUSSIAN 8
#define LL_LANG_SPANISH 9
#define LL_LANG_SWISS_GERMAN 10

#define LL_DEBUG_DISABLED 0
#define LL_DEBUG_ENABLED 1
#define LL_DEBUG_LOGTOFILE 2
#define LL_DEBUG_PRINTERINFO 4

#define LL_OPTION_ADDVARSTOFIELDS 1
#define LL_OPTION_AUTOMULTIPAGE 2
#define LL_OPTION_CALLBACKMASK 3
#define LL_OPTION_COMPRESSSTORAGE 41
#define LL_OPTION_CONVERTCRLF 5
#define LL_OPTION_DATAPROVIDERTHREADEDNESS 6
#define LL_OPTION_DELAYTABLEHEADER 7
#define LL_OPTION_DESIGNEREXPORTPARAMETER 8
#define LL_OPTION_DESIGNERPREVIEWPARAMETER 9
#define LL_OPTION_DESIGNERPRINTSINGLETHREADED 10
#define LL_OPTION_EMFRESOLUTION 11
#define LL_OPTION_EXPRESSIONSEPARATORREPRESENTATIONCODE 12
#define LL_OPTION_HELPAVAILABLE 13
#define LL_OPTION_INCLUDEFONTDESCENT 14
#define LL_OPTION_INTERCHARSPACING 15
#define LL_OPTION_LCID 51
#define LL_OPTION_REPORTPARAMETERNOTIFICATIONS 53
#define LL_OPTION_LLXINTERFACE 17
#define LL_OPTION_LOCKNEXTCHARREPRESENTATIONCODE 18
#define LL_OPTION_MAXRTFVERSION 19
#define LL_OPTION_NEWEXPRESSIONS 20
#define LL_OPTION_NOAUTOPROPERTYCORRECTION 21
#define LL_OPTION_NONOTABLECHECK 22
#define LL_OPTION_NOPARAMETERCHECK 23
#define LL_OPTION_PHANTOMSPACEREPRESENTATIONCODE 24
#define LL_OPTION_PREVIEWHIDESUCCESSMESSAGE 25
#define LL_OPTION_PREVIEW_RECTHEIGHT 26
#define LL_OPTION_PREVIEW_RECTLEFT 27
#define LL_OPTION_PREVIEW_RECTTOP 28
#define LL_OPTION_PREVIEW_RECTWIDTH 29
#define LL_OPTION_PREVIEW_ZOOM_PERCENT 30
#define LL_OPTION_SETCREATIONINFO 31
#define LL_OPTION_SORTVARIABLES 32
#define LL_OPTION_SPACEOPTIMIZATION 33
#define LL_OPTION_STORAGESYSTEM 34
#define LL_OPTION_SUPPORTPAGEBREAK 35
#define LL_OPTION_TABREPRESENTATIONCODE 36
#define LL_OPTION_TABSTOPS 37
#define LL_OPTION_TABLECOLORING 38
#define LL_OPTION_TEXTQUOTEREPRESENTATIONCODE 39
#define LL_OPTION_UISTYLE 40
#define LL_OPTION_UNITS 4
#define LL_OPTION_USEBARCODESIZES 42
#define LL_OPTION_VARSCASESENSITIVE 43
#define LL_OPTION_XLATVARNAMES 44
#define LL_OPTION_NOPRINTJOBSUPERVISION 45
#define LL_OPTION_USEHOSTPRINTER 46
#define LL_OPTION_USECHARTFIELDS 47
#define LL_OPTION_INCREMENTALPREVIEW 48
#define LL_OPTION_DRILLDOWNAVAILABLE 49

#define LL_OPTIONSTR_LICENSINGINFO 1
#define LL_OPTIONSTR_LOGFILEPATH 2
#define LL_OPTIONSTR_PREVIEWFILENAME 3
#define LL_OPTIONSTR_PROJECTPASSWORD 4

#define LL_PRNOPT_COPIES 1
#define LL_PRNOPT_COPIES_SUPPORTED 2
#define LL_PRNOPT_DIALOG_DESTINATION 3
#define LL_PRNOPT_DIALOG_ONLYPRINTERCOPIES 4
#define LL_PRNOPT_PAGEINDEX 5
#define LL_PRNOPT_LASTPAGE 7

#define LL_PRNOPTSTR_EXPORT 1
#define LL_PRNOPTSTR_PRINTERNAME 2

#define LL_CHARTROW_FOROBJECTS 1

#define LL_NTFYDRAWOBJECT 1
#define LL_NTFYDRAWPAGE 2
#define LL_NTFYDRAWPROJECT 3
#define LL_NTFYDRAWTABLELINE 4
#define LL_NTFYDRAWTABLEFIELD 5
#define LL_NTFYEVALUATE 6
#define LL_NTFYMETER 7
#define LL_NTFYPROGRESS 8
#define LL_NTFYEXPRESSIONERROR 9
#define LL_NTFYFAILSFILTER 10
#define LL_NTFYVARIABLEHELPTEXT 11
#define LL_NTFYSAVEFILENAME 12
#define LL_NTFYDESIGNERHELP 13
#define LL_NTFYDESIGNERENABLEMENU 14
#define LL_NTFYDESIGNERMODIFYMENU 15
#define LL_NTFYDESIGNERMENU 16
#define LL_NTFYDESIGNERACTIONSTATE 17
#define LL_NTFYDESIGNERPRINTJOB 18
#define LL_NTFYDESIGNERPROJECTLOAD 19
#define LL_NTFYINPLACEDESIGNERCLOSED 20
#define LL_NTFYVIEWERBUTTONSTATE 21
#define LL_NTFYVIEWERBUTTONCLICKED 22
#define LL_NTFYVIEWERPRINTSTART 23
#define LL_NTFYVIEWERPRINTPAGE 24
#define LL_NTFYVIEWERPRINTEND 25
#define LL_NTFYVIEWERACTIONRESULT 26
#define LL_NTFYHOSTPRINTER 27
#define LL_NTFYCHANGEDCPROPERTIESCREATE 28
#define LL_NTFYCHANGEDCPROPERTIESDOC 29
#define LL_NTFYCHANGEDCPROPERTIESPAGE 30
#define LL_NTFYPRINTJOBINFO 31
#define LL_NTFYMODIFYMETAFILE 32
#define LL_NTFYMETAFILEPAGE 33
#define LL_NTFYDELAYEDVALUE 34
#define LL_NTFYREPLACE 35
#define LL_NTFYREPORTSTATE 36
#define LL_NTFYREPORTSTATERESTORE 37
#define LL_NTFYEXPORTERPAGEFINISHED 38
#define LL_NTFYPAGEEXPORTED 39
#define LL_NTFYREPORTPARAMETERSCOLLECTED 40
#define LL_NTFYREPORTPARAMETERSFINISH 41
#define LL_NTFYNOTIFYFRAMEHANDLE 42
#define LL_NTFYDRILLDOWNJOB 43
#define LL_NTFYQUERYDRILLDOWNDENIED 44
#define LL_NTFYEXPRESSIONTOHOSTEXPRESSION 45
#define LL_NTFYHYPERLINKCLICKED 46
#define LL_NTFYTRIGGEREDJOB 47
#define LL_NTFYQUERYFILENAMEFOREXPORTJOB 48
#define LL_NTFYQUERYOBJECTLOADALLOWED 49
#define LL_NTFYQUERYFILENAMEREPLACEMENT 50
#define LL_NTFYBEFOREPROJECTIMPORT 51

#define LL_ERR_BADJOBHANDLE (-1)
#define LL_ERR_NOTYETPRINTING (-7)
#define LL_ERR_NOPROJECT (-10)
#define LL_ERR_PRINTING (-12)
#define LL_ERR_PARAMETER (-18)
#define LL_ERR_BADEXPRESSION (-19)
#define LL_ERR_CFGNOTFOUND (-22)
#define LL_ERR_CANNOTCREATETEMPFILE (-28)
#define LL_ERR_NODESTINATION (-30)
#define LL_ERR_INVALIDOPERATION (-31)
#define LL_ERR_UNKNOWNPROPERTY (-50)
#define LL_ERR_BADDATABASESTRUCTURE (-55)
#define LL_ERR_USERABORTED (-99)
#define LL_ERR_TABLECHANGE (-996)
#define LL_ERR_REPEATDATA (-998)
/* raw option numbers the managed code uses */
#define LL_OPTION_PREVIEW_MAGNIFICATION 16
#define LL_OPTION_DESIGNER_IGNORES_BASETABLE 172
#define LL_OPTION_DATAPROVIDER 253
#define LL_OPTION_AUTOSTART 259
#define LL_OPTION_MAXIMUM_IDLE_ITERATIONS 338
#define LL_OPTIONSTR_DESIGNER_BASETABLE 52

typedef intptr_t (*LlCallback)(short nMsg, intptr_t lParam, int lUserParam);
typedef void (*LlDebugSink)(int level, const char *text);
typedef void *HLLEXPR;
typedef void *HLLDOMOBJ;

/* job and options */
int LlJobOpen(int language);
int LlJobOpenLCID(int lcid);
void LlJobClose(int hJob);
int LlGetLanguage(int hJob);
void LlSetDebug(int flags);
int LlSetDlgboxMode(int mode);
int LlSetOption(int hJob, int option, intptr_t value);
intptr_t LlGetOption(int hJob, int option);
int LlSetOptionString(int hJob, int option, const char *value);
int LlGetOptionString(int hJob, int option, const char **value);
int LlSetNotificationCallback(int hJob, LlCallback callback);
int LlLoadString(int hJob, int id, const char **text);
int LlDebugOutput(int level, const char *text);
void *LlAddDebugSink(LlDebugSink sink);
void LlRemoveDebugSink(void *handle);
int LlUtilsGetProjectType(int hJob, const char *file);
int LlUtilsIDFromOrgID(const char *orgId, const char **id);
int LlLocAddDictionaryEntry(int hJob, int lcid, const char *key, const char *value, int type);

/* variables, fields and tables */
int LlDefineVariableStart(int hJob);
int LlDefineVariableExt(int hJob, const char *name, const char *contents, int type);
int LlDefineFieldStart(int hJob);
int LlDefineFieldExt(int hJob, const char *name, const char *contents, int type);
int LlDefineChartFieldStart(int hJob);
int LlDefineChartFieldExt(int hJob, const char *name, const char *contents, int type);
int LlGetFieldContents(int hJob, const char *name, const char **contents);
int LlGetVariableContents(int hJob, const char *name, const char **contents);
void *LlEnumGetFirstField(int hJob, int flags);
void *LlEnumGetNextEntry(int hJob, void *position, int flags);
int LlEnumGetEntry(int hJob, void *position, const char **name, const char **contents, void **handle, int *type);
int LlPrintIsVariableOrFieldUsed(int hJob, const char *name);
int LlGetUsedTables(int hJob, const char *projectFile, const char **tables);
int LlDbAddTable(int hJob, const char *table, const char *displayName, int options);
int LlDbAddTableRelation(int hJob, const char *childTable, const char *parentTable, const char *relationId, const char *childColumns, const char *parentColumns);
int LlDbAddTableSortOrder(int hJob, const char *table, const char *sortOrderId, const char *displayName);
int LlDbSetMasterTable(int hJob, const char *table);

/* printing */
int LlPrintWithBoxStart(int hJob, int projectType, const char *projectFile, int printMode, int boxType, void *hWnd, const char *title);
int LlPrint(int hJob);
int LlPrintFields(int hJob);
int LlPrintFieldsEnd(int hJob);
int LlPrintEnd(int hJob, int pages);
int LlPrintAbort(int hJob);
int LlPrintResetProjectState(int hJob);
int LlPrintSetOption(int hJob, int option, int value);
int LlPrintGetOption(int hJob, int option);
int LlPrintSetOptionString(int hJob, int option, const char *value);
int LlPrintSetBoxText(int hJob, const char *text, int percent);
int LlPrintGetPrinterInfo(int hJob, const char **printerName, const char **port);
int LlPrintOptionsDialog(int hJob, void *hWnd, const char *text);
int LlPrintDbGetRootTableCount(int hJob);
int LlPrintDbGetCurrentTable(int hJob, const char **table);
int LlPrintDbGetCurrentTableRelation(int hJob, const char **relation);
int LlPrintDbGetCurrentTableSortOrder(int hJob, const char **sortOrder);
int LlPrintDbGetCurrentTableFilter(int hJob, const char **filter);
int LlPrintDeclareChartRow(int hJob, int flags);
int LlXSetParameter(int hJob, int extensionType, const char *extensionName, const char *key, const char *value);
int LlPreviewSetTempPath(int hJob, const char *path);
int LlPreviewDisplay(int hJob, const char *file, const char *path, void *hWnd);
int LlPreviewDeleteFiles(int hJob, const char *file, const char *path);
int LlTriggerExport(int hJob, int sessionHandle, const char *reportId, const char *exportFormat, int flags);

/* designer */
int LlSelectFileDlgTitleEx(int hJob, void *hWnd, const char *title, int projectType, const char *file, const char **chosenFile);
int LlDefineLayout(int hJob, void *hWnd, const char *title, int projectType, const char *file);
int LlDesignerAddAction(int hJob, int id, int flags, const char *menuText, const char *menuHierarchy, const char *tooltip, int icon, void *reserved);

/* expressions */
HLLEXPR LlExprParse(int hJob, const char *expression, int includeFields);
int LlExprType(int hJob, HLLEXPR expression);
int LlExprEvaluate(int hJob, HLLEXPR expression, const char **result);
void LlExprFree(int hJob, HLLEXPR expression);
int LlExprError(int hJob, const char **text);
int LlExprGetUsedVars(int hJob, const char *expression, int includeFields, const char **names);
/* translates a parsed expression for a table of the data source, part by part through
   LL_NTFYEXPRESSIONTOHOSTEXPRESSION: *result is the translation (NULL when a part has none), *values
   the VARIANTs of its constants (valid until the next call on the thread); returns their count */
int LlExprTranslate(int hJob, HLLEXPR expression, const char *table, const char **result, const void **values);

/* project and object model */
int LlProjectOpen(int hJob, int projectType, const char *file, int openMode);
int LlProjectSave(int hJob, const char *file);
int LlProjectClose(int hJob);
int LlDomGetProject(int hJob, HLLDOMOBJ *domObject);
int LlDomGetObjectType(HLLDOMOBJ domObject, const char **type);
int LlDomGetObject(HLLDOMOBJ domObject, const char *name, HLLDOMOBJ *subObject);
int LlDomGetSubobjectCount(HLLDOMOBJ domObject, int *count);
int LlDomGetSubobject(HLLDOMOBJ domObject, int index, HLLDOMOBJ *subObject);
int LlDomCreateSubobject(HLLDOMOBJ domObject, int index, const char *type, HLLDOMOBJ *subObject);
int LlDomDeleteSubobject(HLLDOMOBJ domObject, int index);
int LlDomGetProperty(HLLDOMOBJ domObject, const char *name, const char **value);
int LlDomSetProperty(HLLDOMOBJ domObject, const char *name, const char *value);

#ifdef __cplusplus
}
#endif
#endif
