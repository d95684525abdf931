/*
 * domtypes.c - the object types of the engine stand-in's project tree.
 *
 * Part of the plain stand-in for the native report engine (see ll24.h). A project is a tree of
 * objects; each object has a type, string properties, named sub-objects and a list of
 * sub-objects. This table says, per type:
 *   props    - the properties the type knows, "Name=Default"; reading any other property that was
 *              never set is an unknown-property error (LL_ERR_UNKNOWNPROPERTY)
 *   children - the named sub-objects, "Name:Type"; they are created when first asked for
 *   element  - the type of a list sub-object created without a type name
 * Types that are not in this table are open: every property reads as "" and every named
 * sub-object is created on demand.
 */
#include "domtypes.h"

#define LIST(...) (const char *const[]){ __VA_ARGS__, 0 }

const DomTypeInfo ll_dom_types[] = {
	/* the root; PageLines is the number of text lines on an output page */
	{ "Project", LIST("Name=", "ProjectType=List", "PageLines=60", "LabelsPerPage=10"),
	  LIST("Objects:ObjectList", "Layout:Layout", "ReportParameters:ReportParameterList",
	  "Layers:LayerList", "Regions:RegionList", "SumVariables:SumVariableList",
	  "UserVariables:UserVariableList", "ProjectParameters:ProjectParameterList",
	  "Templates:TemplateList", "DrillDownLinks:DrillDownLinkList"), 0 },
	{ "Layout", LIST("Name="), LIST("Paper:Paper"), 0 },
	{ "Paper", LIST("Format=A4", "Orientation=1"), LIST(0), 0 },
	{ "ObjectList", LIST(0), LIST(0), "Text" },
	/* a list's report container holds the tables */
	{ "ReportContainer", LIST("Name=", "Condition=True"), LIST("SubItems:SubItemList"), 0 },
	{ "SubItemList", LIST(0), LIST(0), "Table" },
	/* a table; RelationID is set on a sub-table, which is printed for each row of the table that
	   holds it in its SubItems */
	{ "Table", LIST("Name=", "TableID=", "RelationID=", "SortOrderID=", "Filter=", "Condition=True"),
	  LIST("Lines:TableLines", "SubItems:SubItemList", "Font:Font", "Frame:Frame"), 0 },
	{ "TableLines", LIST(0), LIST("Header:LineList", "Data:LineList", "Footer:LineList",
	  "GroupHeader:LineList", "GroupFooter:LineList"), 0 },
	{ "LineList", LIST(0), LIST(0), "Line" },
	{ "Line", LIST("Name=", "Condition=True"), LIST("Fields:FieldList", "Font:Font"), 0 },
	{ "FieldList", LIST(0), LIST(0), "Text" },
	/* a text: a field of a table line (Contents is its expression) or a text object on the page,
	   whose paragraphs are printed line by line */
	{ "Text", LIST("Name=", "Contents=", "Condition=True", "Width=", "Format="),
	  LIST("Paragraphs:ParagraphList", "Font:Font", "Frame:Frame"), 0 },
	{ "ParagraphList", LIST(0), LIST(0), "Paragraph" },
	{ "Paragraph", LIST("Contents=", "Condition=True", "Adjusted=False", "Alignment=0",
	  "LineSpacing=0", "OptimizeSpaces=False", "ParagraphSpacing=0", "TabAlignment=0",
	  "TabPosition=0", "Unerasable=False"),
	  LIST("Font:Font", "Wrapping:Wrapping", "ConditionalFormatter:ConditionalFormatterList",
	  "OutputFormatter:OutputFormatter"), 0 },
	{ "ConditionalFormatterList", LIST(0), LIST(0), "ConditionalFormatterItem" },
	{ "Font", LIST("Default=True", "FaceName=Arial", "Size=10", "Bold=False", "Italic=False",
	  "Underline=False", "Color=0"), LIST(0), 0 },
	{ "Frame", LIST("Default=True", "Left=False", "Top=False", "Right=False", "Bottom=False"),
	  LIST(0), 0 },
	/* project-level lists of the object model (Dom); their elements are open types, except the
	   report parameters. A drill-down link is created with its type "0" or "1" as object type, a
	   project parameter with its name. */
	{ "LayerList", LIST(0), LIST(0), "Layer" },
	{ "RegionList", LIST(0), LIST(0), "Region" },
	{ "SumVariableList", LIST(0), LIST(0), "SumVariable" },
	{ "UserVariableList", LIST(0), LIST(0), "UserVariable" },
	{ "ProjectParameterList", LIST(0), LIST(0), 0 },
	{ "TemplateList", LIST(0), LIST(0), "Template" },
	{ "DrillDownLinkList", LIST(0), LIST(0), 0 },
	/* report parameters; datasource parameters {{Name=...}} become report parameters. ControlType,
	   ContentsType and SourceType are enum numbers, the values in DefaultValues.Data and ManualItems
	   are formulas */
	{ "ReportParameterList", LIST(0), LIST(0), "ReportParameter" },
	{ "ReportParameter", LIST("ID=", "Identifier=", "ParentID=", "Prompt=", "Tooltip=",
	  "AllowBlank=False", "AllowMultipleValues=False", "AllowNULL=False", "ControlType=0",
	  "Visible=True", "CurrentContents="),
	  LIST("DefaultValues:ReportParameterDefaultValues", "Source:ReportParameterSource"), 0 },
	{ "ReportParameterDefaultValues", LIST("Data="), LIST(0), 0 },
	{ "ReportParameterSource", LIST("ContentsType=0", "SourceType=0", "TableID=", "Field="),
	  LIST("ManualItems:ManualItemList"), 0 },
	{ "ManualItemList", LIST(0), LIST(0), "ManualItem" },
	{ "ManualItem", LIST("Contents="), LIST(0), 0 },
};

const int ll_dom_type_count = sizeof(ll_dom_types) / sizeof(ll_dom_types[0]);
