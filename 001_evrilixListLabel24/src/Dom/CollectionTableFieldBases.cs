using System;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of table field base elements of a table.
/// This collection is defined in the data source mapping table of the data source mapping. 
/// </summary>
public class CollectionTableFieldBases : DomCollectionBase
{
    #region constructors

    internal CollectionTableFieldBases(DomItem item) : base(item)
    {
    }
    #endregion

    #region public CollectionTableFieldBases methods

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<TableField> GetEnumerator()
    {
        // The enumerator casts each entry to TableField.
        return new CollectionEnumerator<TableField>(this);
    }

    /// <summary>
    /// Adds a new table to the collection of tables.
    /// </summary>
    /// <returns>the added table object</returns>
    public TableFieldTable AddNewTable()
    {
        // Each AddNew method passes this collection to the element's constructor, which attaches
        // the element to it.
        return new TableFieldTable(this);
    }

    /// <summary>
    /// Adds a barcode to the table. 
    /// A barcode is implemented as special text field, which is rendered as a barcode. 
    /// The text field has a special formatting style (LlDomTextFormattingType) that makes 
    /// it a barcode.
    /// </summary>
    /// <returns>the created barcode</returns>
    public TableFieldBarcode AddNewBarcode()
    {
        return new TableFieldBarcode(this);
    }

    /// <summary>
    /// Adds a chart to the table.
    /// </summary>
    /// <param name="type">chart type</param>
    /// <returns>the created chart</returns>
    public TableFieldChart AddNewChart(LlChartType type)
    {
        return new TableFieldChart(type, this);
    }

    /// <summary>
    /// Adds extension object to the table.
    /// </summary>
    /// <param name="name">some arbitrary name for the extension object</param>
    /// <returns>the created extension object</returns>
    public TableFieldExtensionObject AddNewExtensionObject(string name)
    {
        // The given name is passed to the new element as it is.
        return new TableFieldExtensionObject(name, this);
    }

    /// <summary>
    /// Adds a drawing to the table.
    /// </summary>
    /// <returns>the drawing for the table</returns>
    public TableFieldDrawing AddNewDrawing()
    {
        return new TableFieldDrawing(this);
    }

    /// <summary>
    /// Adds html to the table.
    /// </summary>
    /// <returns>the html for the table.</returns>
    public TableFieldHtml AddNewHtml()
    {
        return new TableFieldHtml(this);
    }

    /// <summary>
    /// Adds rtf to the table.
    /// </summary>
    /// <returns>the rtf for the table</returns>
    public TableFieldRtf AddNewRtf()
    {
        return new TableFieldRtf(this);
    }

    /// <summary>
    /// Adds text to the table.
    /// </summary>
    /// <returns>the text for the table</returns>
    public TableFieldText AddNewText()
    {
        return new TableFieldText(this);
    }

    /// <summary>
    /// Adds a gauge to the table.
    /// </summary>
    /// <param name="type">gauge type</param>
    /// <returns>the created gauge</returns>
    public TableFieldGauge AddNewGauge(LlDomGaugeType type)
    {
        return new TableFieldGauge(type, this);
    }

    /// <summary>
    /// Adds a PDF to the table.
    /// </summary>
    /// <returns>the created pdf</returns>
    public TableFieldPdf AddNewPdf()
    {
        return new TableFieldPdf(this);
    }

    /// <summary>
    /// Adds a button to the table.
    /// </summary>
    /// <returns>the created button</returns>
    public TableInputFieldButton AddNewInputButton()
    {
        return new TableInputFieldButton(this);
    }

    /// <summary>
    /// Adds a checkbox to the table.
    /// </summary>
    /// <returns>the created checkbox</returns>
    public TableInputFieldCheckbox AddNewInputCheckbox()
    {
        return new TableInputFieldCheckbox(this);
    }

    /// <summary>
    /// Adds a comboBox to the table.
    /// </summary>
    /// <returns>the created comboBox</returns>
    public TableInputFieldComboBox AddNewInputComboBox()
    {
        return new TableInputFieldComboBox(this);
    }

    /// <summary>
    /// Adds an editable text field to the table.
    /// </summary>
    /// <returns>the created editable text field</returns>
    public TableInputFieldEdit AddNewInputEdit()
    {
        return new TableInputFieldEdit(this);
    }

    /// <summary>
    /// Adds a data graphic to the table.
    /// </summary>
    /// <returns>the created data graphic</returns>
    public TableFieldDataGraphic AddNewDataGraphic()
    {
        return new TableFieldDataGraphic(this);
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Picks a wrapper class in two levels: first by object type, then for "LLX" by the LLX type,
    /// and for "InputObject" by the InputObjectType property.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // The plain wrapper is only used to read the type properties before a typed wrapper
            // replaces it.
            var item = new TableField(string.Empty, DomItem[i]);
            string type = item.ObjectType;
            switch (type)
            {
                case "Text":
                    item = new TableFieldText(DomItem[i]);
                    break;
                case "SubTableList":
                    item = new TableFieldTable(DomItem[i]);
                    break;
                case "RTFText":
                    item = new TableFieldRtf(DomItem[i]);
                    break;
                case "Drawing":
                    item = new TableFieldDrawing(DomItem[i]);
                    break;
                case "Barcode":
                    item = new TableFieldBarcode(DomItem[i]);
                    break;
                case "Chart":
                    item = new TableFieldChart(DomItem[i]);
                    break;
                case "LLX":
                    // An "LLX" object is told apart by its own LLX type string.
                    type = item.ObjectTypeLLX;
                    switch (type)
                    {
                        case "LlHTMLObject":
                            item = new TableFieldHtml(DomItem[i]);
                            break;
                        case "LLChart":
                            item = new TableFieldChart(DomItem[i]);
                            break;
                        case "LLGauge":
                            item = new TableFieldGauge(DomItem[i]);
                            break;
                        case "LLPDF":
                            item = new TableFieldPdf(DomItem[i]);
                            break;
                        case "LLDataGraphic":
                            item = new TableFieldDataGraphic(DomItem[i]);
                            break;
                        case "LLCheckbox":
                            item = new TableFieldCheckbox(DomItem[i]);
                            break;
                        // Any LLX type not listed becomes a generic extension object named after
                        // that LLX type.
                        default:
                            item = new TableFieldExtensionObject(item.ObjectTypeLLX, DomItem[i]);
                            break;
                    }
                    break;
                case "InputObject":
                    // An input object is told apart by its InputObjectType property, a digit
                    // string from "0" to "3".
                    type = item.GetProperty("InputObjectType");
                    switch (type)
                    {
                        case "0":
                            item = new TableInputFieldEdit(DomItem[i]);
                            break;
                        case "1":
                            item = new TableInputFieldCheckbox(DomItem[i]);
                            break;
                        case "2":
                            item = new TableInputFieldComboBox(DomItem[i]);
                            break;
                        case "3":
                            item = new TableInputFieldButton(DomItem[i]);
                            break;
                    }
                    break;
                default:
                    item = new TableField(string.Empty, DomItem[i]);
                    break;
            }

            Insert(i, item);
        }
    }
    #endregion

    #region public CollectionTableFieldBases properties

    /// <summary>
    /// Gets the TableFieldBase with the specified index.
    /// </summary>
    public TableField this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index is left to the underlying list.
            if (index > List.Count - 1)
                throw new System.IndexOutOfRangeException();
            return (TableField)List[index];
        }
    }
    #endregion
}
