using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using evrilix.ListLabel24.Web.DataProviders;
using evrilix.ListLabel24.DataProviders;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
  /// <summary>
  /// Serializable version of <see cref="ServerTable"/> for WebDesigner.
  /// </summary>
  [JsonObject]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class SerializableServerTable : SerializableBaseTable, ICanHandleUsedIdentifiers, ISupportTableOptions
  {
    /// <summary>
    /// GetNextRows compares each printGuid against this value. A change restarts the row
    /// enumeration.
    /// </summary>
    private string _currentPrintGuid = string.Empty;
    private List<SerializableServerTableRow> _cachedRows = new();

    /// <summary>
    /// Every wrapper gets its own TableGuid. SupportsTableOptions reflects the wrapped table, not
    /// this wrapper.
    /// </summary>
    public SerializableServerTable(ITable table)
      : base(table)
    {
      this.TableGuid = System.Guid.NewGuid().ToString();
      this.SupportsTableOptions = table is ISupportTableOptions;
    }

    /// <summary>
    /// Gets the row with the specified ID (GUID)
    /// </summary>
    /// <param name="id">The ID (GUID) of the row.</param>
    /// <returns>The row that matches the ID (GUID).</returns>
    public ITableRow GetRowById(string id)
    {
      // Only rows of the latest batch are found, because each GetNextRows call clears _cachedRows
      // first.
      return this._cachedRows.Where(row => row.rowGuid == id).FirstOrDefault();
    }

    /// <summary>
    /// Gets next rows.
    /// </summary>
    /// <param name="printGuid">The print unique id</param>
    /// <param name="rowsToReturn">The rows to return. </param>
    /// <returns>The cached rows.</returns>
    public GetRowsResponse GetNextRows(string printGuid, int rowsToReturn = 1)
    {
      // The response below shares this list object, so it has to be serialized before the next
      // call clears it.
      this._cachedRows.Clear();

      if (printGuid != this._currentPrintGuid)
      {
        this._currentPrintGuid = printGuid;

        if (this._enumerator != null)
        {
          if (this._enumerator is System.IDisposable)
          {
            this._enumerator.Dispose();
          }
          this._enumerator = null;
        }

        try
        {
          this._enumerator = this._table.Rows.GetEnumerator();
        }
        catch (System.Exception)
        {
          throw;
        }

        this._enumeratorFinished = false;
      }

      bool hasMoreRows = false;

      if (!this._enumeratorFinished && this._enumerator != null)
      {
        // Reads at most rowsToReturn rows. For example, 10000 on a 25000-row table gives three
        // batches of 10000, 10000 and 5000.
        for (int i = 0; i < rowsToReturn; i++)
        {
          hasMoreRows = this._enumerator.MoveNext();
          if (!hasMoreRows)
          {
            break;
          }
          else
          {
            // Each fetch gives the row a new rowGuid. The same data row has a different id in
            // every batch.
            SerializableServerTableRow nextRow = new(this._enumerator.Current);
            nextRow.ParentTableGuid = this.TableGuid;
            nextRow.rowGuid = System.Guid.NewGuid().ToString();
            this._cachedRows.Add(nextRow);
          }
        }

        // MightHaveMoreRows is true whenever the batch was filled. A 1-row table read with
        // rowsToReturn 1 returns that row with true, and the next call returns no rows with false.
        if (!hasMoreRows)
        {
          this._enumerator.Dispose();
          this._enumerator = null;
          this._enumeratorFinished = true;
        }
      }
      else
      {
        // After the end, calls with the same printGuid keep landing here and return an empty
        // batch. Only a new printGuid starts reading again.
        this._enumeratorFinished = false;
      }

      return new GetRowsResponse { Rows = this._cachedRows, MightHaveMoreRows = hasMoreRows };
    }

    /// <summary>
    /// Applies the sort.
    /// </summary>
    /// <param name="sortDescription">The sort description.</param>
    public override void ApplySort(string sortDescription)
    {
      this._table.ApplySort(sortDescription);
    }

    /// <summary>
    /// Applies the filter.
    /// </summary>
    /// <param name="filter">The filter.</param>
    public override void ApplyFilter(string filter)
    {
      this._table.ApplyFilter(filter);
    }

    /// <summary>
    /// Applies the advanced filter.
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <param name="parameters">The parameters.</param>
    public override void ApplyAdvancedFilter(string filter, object[] parameters)
    {
      if (this._table is IAdvancedFiltering)
      {
        (this._table as IAdvancedFiltering).ApplyAdvancedFilter(filter, parameters);
      }
    }

    /// <summary>
    /// Translates the filter syntax.
    /// </summary>
    /// <param name="part">The part.</param>
    /// <param name="name">The name.</param>
    /// <param name="argumentCount">The argument count.</param>
    /// <param name="arguments">The arguments.</param>
    /// <returns></returns>
    public override object TranslateFilterSyntax(LlExpressionPart part, ref object name, int argumentCount, object[] arguments)
    {
      if (this._table is IAdvancedFiltering)
      {
        return (this._table as IAdvancedFiltering).TranslateFilterSyntax(part, ref name, argumentCount, arguments);
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Executes the native aggregate function.
    /// </summary>
    /// <param name="args">The arguments.</param>
    /// <returns>A value.</returns>
    public object ExecuteNativeAggregateFunction(ExecuteNativeAggregateFunctionArguments args)
    {
      if (this._table is ISupportNativeAggregateFunctions)
      {
        return (this._table as ISupportNativeAggregateFunctions).ExecuteNativeAggregateFunction(args);
      }
      else
      {
        throw new System.NotImplementedException();
      }
    }

    /// <summary>
    /// Checks the aggregate syntax.
    /// </summary>
    /// <param name="args">The arguments.</param>
    /// <returns>
    ///   <c>true</c> if okay, otherwise <c>false</c>.
    /// </returns>
    public bool CheckNativeAggregateFunctionSyntax(CheckNativeAggregateFunctionSyntaxArguments args)
    {
      if (this._table is ISupportNativeAggregateFunctions)
      {
        return (this._table as ISupportNativeAggregateFunctions).CheckNativeAggregateFunctionSyntax(args);
      }
      else
      {
        throw new System.NotImplementedException();
      }
    }

    /// <summary>
    /// Gets the sort descriptions the table supports.
    /// </summary>
    /// <value>
    /// A <see cref="ReadOnlyCollection{T}" /> with sort descriptions.
    /// </value>
    [JsonIgnore]
    public override ReadOnlyCollection<string> SortDescriptions
    {
      get
      {
        return this._table.SortDescriptions;
      }
    }

    /// <summary>
    /// Gets the SchemaRow of the Table.
    /// </summary>
    /// <value>
    /// The <see cref="ITableRow"/> that contains the metadata of the table. 
    /// </value>
    [JsonIgnore]
    public override ITableRow SchemaRow
    {
      get
      {
        if (this._schemaRow == null)
        {
          ITableRow schemaRowToWrap = null;

          try
          {
            // Try to get schema row first
            schemaRowToWrap = this._table.SchemaRow;
          }
          catch (System.NotImplementedException)
          {
            // Will get what we need down below
          }

          // A schema row counts as empty when no column has content that is non-null, non-DBNull
          // and non-empty as text.
          if (schemaRowToWrap == null || !schemaRowToWrap.Columns.Where(c => c.Content != null && !(c.Content is System.DBNull) && !string.IsNullOrEmpty(c.Content.ToString()))
            .Any()) // Some Providers (Csv...) will return schemaRow with empty content :(
          {
            // If not use first actual row
            this.SetOption(TableOption.DATAPROVIDER_TABLE_OPTION_USE_MAXIMAL_NEEDED_COLUMN_LENGTH, 1);

            ITableRow row = this._table.Rows.FirstOrDefault();
            if (row != null)
            {
              schemaRowToWrap = row;
            }
          }

          if (schemaRowToWrap != null)
          {
            // The result is cached on first success. Later reads reuse it even if the table's
            // filter or columns have changed since.
            this._schemaRow = new SerializableServerTableRow(schemaRowToWrap);
            if (this._schemaRow.ParentTableGuid == null)
            {
              this._schemaRow.ParentTableGuid = this.TableGuid;
            }

            if (this._schemaRow.rowGuid == null)
            {
              // A fixed id, so a wrapper whose row carries no guid of its own gets "SchemaRow".
              this._schemaRow.rowGuid = "SchemaRow";
            }
          }
          else
          {
            throw new LL_NoData_Exception("Could not get SchemaRow. Neither SchemaRow nor Rows return any items.");
          }
        }

        return this._schemaRow;
      }
    }

    /// <summary>
    /// Gets the wrapped table.
    /// </summary>
    /// <value>
    /// The wrapped table.
    /// </value>
    [JsonIgnore]
    public ITable WrappedTable
    {
      get
      {
        return this._table;
      }
    }

    /// <summary>
    /// Sets the used identifiers.
    /// </summary>
    /// <param name="identifiers">The identifiers.</param>
    public void SetUsedIdentifiers(ReadOnlyCollection<string> identifiers)
    {
      if (this._table is ICanHandleUsedIdentifiers)
      {
        (this._table as ICanHandleUsedIdentifiers).SetUsedIdentifiers(identifiers);
      }
    }

    /// <summary>
    /// Sets the option.
    /// </summary>
    /// <param name="option">The option.</param>
    /// <param name="value">The value.</param>
    /// <returns>
    ///   <c>true</c> if set, otherwise <c>false</c>.
    /// </returns>
    public bool SetOption(TableOption option, object value)
    {
      // Options at or above INTERNAL_TABLE_OPTION_FIRST are handled here and never forwarded to
      // the wrapped table.
      if (option >= TableOption.INTERNAL_TABLE_OPTION_FIRST)
      {
        switch (option)
        {
          case TableOption.INTERNAL_TABLE_OPTION_SERVERTABLE_NEED_REFRESH:
            if (this.WrappedTable is IVolatileTable volatileTable)
            {
              // value must be a boolean. Any other type makes the cast throw.
              volatileTable.NeedsRefresh = (bool) value;
              return true; // Our custom option =! ULS option
            }
            return false;
          default:
            return false;
        }
      }

      if (this.WrappedTable is ISupportTableOptions optionsTable)
      {
        return optionsTable.SetOption(option, value);
      }
      
      return false;
    }

    /// <summary>
    /// Gets the option.
    /// </summary>
    /// <param name="option">The option.</param>
    /// <param name="value">The value.</param>
    /// <returns>
    ///   <c>true</c> if set, otherwise <c>false</c>.
    /// </returns>
    public bool GetOption(TableOption option, ref object value)
    {
      // Internal options are never forwarded, matching SetOption.
      if (option >= TableOption.INTERNAL_TABLE_OPTION_FIRST)
      {
        switch (option)
        {
          case TableOption.INTERNAL_TABLE_OPTION_SERVERTABLE_NEED_REFRESH:
            if (this.WrappedTable is IVolatileTable volatileTable)
            {
              value = volatileTable.NeedsRefresh;
              return true; // Our custom option =! ULS option
            }
            return false;
          default:
            return false;
        }
      }

      if (this.WrappedTable is ISupportTableOptions optionsTable)
      {
        return optionsTable.GetOption(option, ref value);
      }

      return false;
    }
  }

  /// <summary>
  /// Response object containing RowData.
  /// </summary>
  [JsonObject]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class GetRowsResponse
  {
    /// <summary>
    /// The short JSON names are the wire format the client reads. Renaming them changes the
    /// protocol.
    /// </summary>
    [JsonProperty("r")]
    public List<SerializableServerTableRow> Rows { get; set; }

    [JsonProperty("mr")]
    public bool MightHaveMoreRows { get; set; }
  }

  [JsonObject]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class GetSchemaRowAndSortDescriptionResult
  {
    [JsonProperty("sr")]
    public SerializableServerTableRow SchemaRow { get; set; }

    [JsonProperty("sd")]
    public IList<string> SortDescriptions { get; set; }

    [JsonProperty("p")]
    public List<DatasourceParameter> UpdatedParameterSet { get; set; }
  }

  [JsonObject]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class GetDatasourceInitDataResult : DatasourcePreparationDataBase
  {
    [JsonProperty("t")]
    public List<SerializableServerTable> Tables { get; set; }
  }

  [JsonObject]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class GetTableResult
  {
    [JsonProperty("t")]
    public SerializableServerTable Table { get; set; }

    [JsonProperty("p")]
    public List<DatasourceParameter> UpdatedParameterSet { get; set; }
  }
}
