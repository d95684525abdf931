namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A table inside a table cell.
    /// </summary>
    public class TableFieldTable : TableField
    {
        internal TableFieldTable(DomItem item) : base("SubTableList", item)
        {
        }

        public TableFieldTable(CollectionTableFieldBases fieldCollection) : base("SubTableList", fieldCollection)
        {
        }
    }

    /// <summary>
    /// A formatted (RTF) text in a table cell.
    /// </summary>
    public class TableFieldRtf : TableField
    {
        internal TableFieldRtf(DomItem item) : base("RTFText", item)
        {
        }

        public TableFieldRtf(CollectionTableFieldBases fieldCollection) : base("RTFText", fieldCollection)
        {
        }
    }

    /// <summary>
    /// A picture in a table cell.
    /// </summary>
    public class TableFieldDrawing : TableField
    {
        internal TableFieldDrawing(DomItem item) : base("Drawing", item)
        {
        }

        public TableFieldDrawing(CollectionTableFieldBases fieldCollection) : base("Drawing", fieldCollection)
        {
        }
    }

    /// <summary>
    /// A barcode in a table cell.
    /// </summary>
    public class TableFieldBarcode : TableField
    {
        internal TableFieldBarcode(DomItem item) : base("Barcode", item)
        {
        }

        public TableFieldBarcode(CollectionTableFieldBases fieldCollection) : base("Barcode", fieldCollection)
        {
        }
    }

    /// <summary>
    /// An HTML text in a table cell (extension type "LlHTMLObject").
    /// </summary>
    public class TableFieldHtml : TableField
    {
        internal TableFieldHtml(DomItem item) : base(string.Empty, item)
        {
        }

        public TableFieldHtml(CollectionTableFieldBases fieldCollection) : base(fieldCollection, "LlHTMLObject")
        {
        }
    }

    /// <summary>
    /// A PDF document in a table cell (extension type "LLPDF").
    /// </summary>
    public class TableFieldPdf : TableField
    {
        internal TableFieldPdf(DomItem item) : base(string.Empty, item)
        {
        }

        public TableFieldPdf(CollectionTableFieldBases fieldCollection) : base(fieldCollection, "LLPDF")
        {
        }
    }

    /// <summary>
    /// A data graphic in a table cell (extension type "LLDataGraphic").
    /// </summary>
    public class TableFieldDataGraphic : TableField
    {
        internal TableFieldDataGraphic(DomItem item) : base(string.Empty, item)
        {
        }

        public TableFieldDataGraphic(CollectionTableFieldBases fieldCollection) : base(fieldCollection, "LLDataGraphic")
        {
        }
    }

    /// <summary>
    /// A check box in a table cell (extension type "LLCheckbox").
    /// </summary>
    public class TableFieldCheckbox : TableField
    {
        internal TableFieldCheckbox(DomItem item) : base(string.Empty, item)
        {
        }
    }

    /// <summary>
    /// A field drawn by an extension of any other type; the type is its name.
    /// </summary>
    public class TableFieldExtensionObject : TableField
    {
        internal TableFieldExtensionObject(string name, DomItem item) : base(string.Empty, item)
        {
        }

        public TableFieldExtensionObject(string name, CollectionTableFieldBases fieldCollection) : base(fieldCollection, name)
        {
        }
    }

    /// <summary>
    /// An editable text field (input object type "0").
    /// </summary>
    public class TableInputFieldEdit : TableField
    {
        internal TableInputFieldEdit(DomItem item) : base("InputObject", item)
        {
        }

        public TableInputFieldEdit(CollectionTableFieldBases fieldCollection) : base("InputObject", fieldCollection)
        {
            SetProperty("InputObjectType", "0");
        }
    }

    /// <summary>
    /// An input check box (input object type "1").
    /// </summary>
    public class TableInputFieldCheckbox : TableField
    {
        internal TableInputFieldCheckbox(DomItem item) : base("InputObject", item)
        {
        }

        public TableInputFieldCheckbox(CollectionTableFieldBases fieldCollection) : base("InputObject", fieldCollection)
        {
            SetProperty("InputObjectType", "1");
        }
    }

    /// <summary>
    /// An input combo box (input object type "2").
    /// </summary>
    public class TableInputFieldComboBox : TableField
    {
        internal TableInputFieldComboBox(DomItem item) : base("InputObject", item)
        {
        }

        public TableInputFieldComboBox(CollectionTableFieldBases fieldCollection) : base("InputObject", fieldCollection)
        {
            SetProperty("InputObjectType", "2");
        }
    }

    /// <summary>
    /// An input button (input object type "3").
    /// </summary>
    public class TableInputFieldButton : TableField
    {
        internal TableInputFieldButton(DomItem item) : base("InputObject", item)
        {
        }

        public TableInputFieldButton(CollectionTableFieldBases fieldCollection) : base("InputObject", fieldCollection)
        {
            SetProperty("InputObjectType", "3");
        }
    }
}
