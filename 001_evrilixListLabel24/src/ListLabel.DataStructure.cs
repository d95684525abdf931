namespace evrilix.ListLabel24;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DataProviders;
using DesignerExtensions;

/// <summary>
/// Extensions for partial abstraction of the reporting engine
/// </summary>
partial class ListLabel : Component, IDesignerFunctionEnumeration, IDesignerObjectEnumeration, IDisposable
{
	#region Helper methods called from partial class
    internal void PassDataStructureFromRelationalDataSource(IDataProvider dataSource, bool forDesigner)
    {
        if (!WebDesignerMode)
        {
            FillTableAdapters();
        }

        AddNativeAggregateFunction(dataSource);

        // Allow the user to fully structure the data manually
        var define = new DefineDatastructureEventArgs(this.Core, dataSource, forDesigner);
        DefineDatastructure?.Invoke(this, define);

        // A handler that sets Handled has defined the whole structure itself, so none of the
        // automatic definition below runs.
        if (define.Handled)
        {
            return;
        }

        var tablesFromExistingPrintjobs = new List<string>();
        this._tablesOfCurrentProvider = dataSource.Tables;
        this._relationsOfCurrentProvider = dataSource.Relations;

        string statusText = string.Empty;
        try
        {
            this.CleanUpDataStructure();
            this._originalRelationQualifiersDictionary.Clear();

            // Only when printing a given project can the tables be narrowed down to the ones the
            // project uses.
            if (!string.IsNullOrEmpty(this.Core.FileNamePendingPrint))
            {
                var usedTables = this.Core.GetUsedTables();
                if (usedTables != null)
                {
                    var providerTables = new List<string>();
                    foreach (var providerTable in this._tablesOfCurrentProvider)
                    {
                        providerTables.Add(providerTable.TableName);
                    }

                    var lazyTablesDictionary = new Dictionary<string, string>();
                    // A used table is matched directly by name, or else through LlUtilsIDFromOrgID
                    // ids when the name contains '_'; a table that still has no match is only
                    // logged, not passed.
                    foreach (string usedTable in usedTables)
                    {
                        if (providerTables.Contains(usedTable))
                        {
                            tablesFromExistingPrintjobs.Add(usedTable);
                        }
                        else if (usedTable.Contains("_"))
                        {
                            // Lazy look-up for tables that were created from LlUtilsIDFromOrgID from a project loaded from a newer version that uses TableName_ConstraintName (which is 11 chars only so we have a chance!)
                            if (lazyTablesDictionary.Count == 0)
                            {
                                foreach (string providerTable in providerTables)
                                {
                                    lazyTablesDictionary[this.Core.LlUtilsIDFromOrgID(providerTable)] = providerTable;
                                }
                            }

                            if (lazyTablesDictionary.ContainsKey(usedTable))
                            {
                                tablesFromExistingPrintjobs.Add(lazyTablesDictionary[usedTable]);
                            }
                            else
                            {
                                this.Logger.Warn(LogCategory.DataProvider, "Table {0} was not found in database structure", usedTable);
                            }
                        }
                        else
                        {
                            this.Logger.Warn(LogCategory.DataProvider, "Table {0} was not found in database structure", usedTable);
                        }
                    }
                }
                else
                {
                    // Hack: if we did not get information about used tables (for instance, the report was created using some direct SQL statement in this case, we just
                    // pass through
                    // all tables we have!
                    foreach (var providerTable in dataSource.Tables)
                    {
                        tablesFromExistingPrintjobs.Add(providerTable.TableName);
                    }
                }
            }

            // LLStaticTable is always added, before any provider table.
            this.Core.LlDbAddTable("LLStaticTable");

            int totalTables = this._tablesOfCurrentProvider.Count;
            int currentTable = 1;

            // All provider tables are passed when there is no DataMember or this is a drilldown
            // job; otherwise only the DataMember table and the tables related to it are passed.
            if (string.IsNullOrEmpty(this.DataMember) || (this.Core.Options != null && this.Core.Options.GetType() == typeof(DrilldownPrintJobOptions)))
            {
                // Note: currently, we search the whole database, this means, if your SELECT returns only a small subset of a larger table, for instance 10 rows of a 1.000.000 table,
                // we also create the datastructure for the 999.990 rows that supposedly belong to other tables/projects
                foreach (var currentDataSourceTable in this._tablesOfCurrentProvider)
                {
                    // report progress
                    var progressArgs = new NotifyProgressEventArgs(ref statusText, (int)((double)currentTable / totalTables * 100), NotifyProgressEventType.DataInitialization);
                    this.OnNotifyProgress(progressArgs);

                    // Sparse matrix: we only have to declare tables that are actually used in the print job, not the ones that ReportServer automatically adds!
                    if (this.CheckUsedIdentifiers && !string.IsNullOrEmpty(this.Core.FileNamePendingPrint) && !tablesFromExistingPrintjobs.Contains(currentDataSourceTable.TableName))
                    {
                        currentTable++;
                        continue;
                    }

                    // take care of self-references (tree), we only have to declare a table once
                    if (this.Core.PassedTables.Contains(currentDataSourceTable.TableName))
                    {
                        currentTable++;
                        continue;
                    }

                    var tableArgs = new AutoDefineDataItemEventArgs(currentDataSourceTable.TableName, currentDataSourceTable.TableName);
                    this.OnAutoDefineTable(tableArgs);

                    if (tableArgs.Suppress)
                    {
                        this.Core.SuppressedTables.Add(currentDataSourceTable.TableName);
                        currentTable++;
                        continue;
                    }

                    // define a table
                    LlTableOptions tableOptions = this.GetOptionsForTable(currentDataSourceTable);
                    this.Core.LlDbAddTable(currentDataSourceTable.TableName, tableOptions);
                    this.Core.PassedTables.Add(currentDataSourceTable.TableName);

                    // add schema fields/variables (and delay the actual data loading if requested during the first page loop)
                    if (this.DataBindingMode != DataBindingMode.DelayLoad)
                    {
                        if (this.Core.UsedIdentifiersContainTable(currentDataSourceTable.TableName))
                        {
                            // The first row is chosen before any field is passed, because some
                            // sources change their row limits once a field has been read.
                            lock (this._lockObject)
                            {
                                // HACK: Some data sources behave weird: moving the current row position after any field/variable was queried FIRST, changes the upper limit for position/positioncount
                                //       this is not really according to the original contract, however, it doesn't seem to hurt ANYTHING at first...
                                //       ...until you define the fields on-demand during a preview run. This way, fields/variables are going to be set to their actual limits,
                                //       but LL might be asked later to give back a position that is out of the CURRENT limit - which is a null pointer for the CURRENT row.
                                //       Solution: we determine the row first and THEN pass the field/variable data
                                bool fieldsPassed = false;
                                bool schemaRowMode = false;
                                bool fallBackSchemaRowMode = false;
                                var attributes = (SchemaRowUsageModeAttribute[])currentDataSourceTable.GetType().GetCustomAttributes(typeof(SchemaRowUsageModeAttribute), true);
                                if (attributes.Length > 0)
                                {
                                    if (forDesigner)
                                    {
                                        schemaRowMode = (attributes[0].SchemaRowUsageMode & SchemaRowUsageMode.Design) == SchemaRowUsageMode.Design;
                                    }
                                    else
                                    {
                                        schemaRowMode = (attributes[0].SchemaRowUsageMode & SchemaRowUsageMode.Print) == SchemaRowUsageMode.Print;
                                    }
                                }

                                // The first row is tried first unless table schema use or the
                                // source's SchemaRowUsageMode attribute asks for the schema row.
                                if (!this.UseTableSchemaForDesignMode && !schemaRowMode)
                                {
                                    fallBackSchemaRowMode = true;
                                    fieldsPassed = this.PassFirstRow(dataSource, currentDataSourceTable);
                                }

                                if (!fieldsPassed)
                                {
                                    try
                                    {
                                        // get a normal row
                                        this.DefineData(dataSource, currentDataSourceTable.SchemaRow, 1);
                                    }
                                    catch (NotImplementedException nex)
                                    {
                                        // Some data sources might not reply to SchemaRow. This is bad, thus we assume that by default by first implementation (initial engine implementation actually) and
                                        // revert to row 1

                                        if (!fallBackSchemaRowMode)
                                        {
                                            fieldsPassed = this.PassFirstRow(dataSource, currentDataSourceTable);
                                        }

                                        if (!fieldsPassed)
                                        {
                                            throw new LL_NoData_Exception("No data found and SchemaRow not supported by DataSource", nex);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // sort orders - this is usually cheap since we don't need to assign a data source record here at all
                    if (this.DataBindingMode != DataBindingMode.DelayLoad)
                    {
                        this.DefineSortOrders(currentDataSourceTable);
                    }

                    currentTable++;
                }

                // add the relations after the tables are set
                if (this._relationsOfCurrentProvider != null)
                {
                    foreach (var dataSourceRelation in this._relationsOfCurrentProvider)
                    {
                        if (!string.IsNullOrEmpty(this.Core.FileNamePendingPrint))
                        {
                            // With DelayLoad only the child table has to be used by the project;
                            // otherwise both tables must be used.
                            if (!tablesFromExistingPrintjobs.Contains(dataSourceRelation.ChildTableName) ||
                                (this.DataBindingMode != DataBindingMode.DelayLoad && !tablesFromExistingPrintjobs.Contains(dataSourceRelation.ParentTableName)))
                            {
                                continue;
                            }
                        }

                        if (this.DataBindingMode != DataBindingMode.DelayLoad && this.Core.SuppressedTables.Contains(dataSourceRelation.ParentTableName))
                        {
                            continue;
                        }

                        if (this.Core.SuppressedTables.Contains(dataSourceRelation.ChildTableName))
                        {
                            continue;
                        }

                        var relationArgs = new AutoDefineDataItemEventArgs(string.Empty, dataSourceRelation.RelationName);
                        this.OnAutoDefineTableRelation(relationArgs);

                        if (relationArgs.Suppress)
                        {
                            continue;
                        }

                        // HACK: We were mixing display and tech names AND the side for the overall relation properties so some macros might not have been able to resolve a TableRelation - now we propagate correct conditions to LL
                        string childTableColumn = dataSourceRelation.ChildTableName + "." + dataSourceRelation.ChildColumnName.Replace("\t", "\t" + dataSourceRelation.ChildTableName + ".");
                        string parentTableColumn = dataSourceRelation.ParentTableName + "." + dataSourceRelation.ParentColumnName.Replace("\t", "\t" + dataSourceRelation.ParentTableName + ".");

                        try
                        {
                            this.Core.LlDbAddTableRelation(
                            dataSourceRelation.ChildTableName,
                            dataSourceRelation.ParentTableName,
                            dataSourceRelation.RelationName,
                            childTableColumn,
                            parentTableColumn);
                        }
                        catch (LL_Parameter_Exception)
                        {
                            throw new ListLabelInvalidRelationException(dataSourceRelation.RelationName);
                        }
                    }
                }
            }
            else
            {
                // Pass masters only if requested
                var table = GetTableMasterInstance(dataSource, this.DataMember);
                if (table == null)
                {
                    throw new LL_InvalidDataMemberException(this.DataMember);
                }

                // define a table
                var tableArgs = new AutoDefineDataItemEventArgs(this.DataMember, this.DataMember);
                this.OnAutoDefineTable(tableArgs);
                if (tableArgs.Suppress)
                {
                    return;
                }

                LlTableOptions tableOptions = this.GetOptionsForTable(table);
                this.Core.LlDbAddTable(this.DataMember, tableOptions);
                this.Core.PassedTables.Add(this.DataMember);

                // In AsVariables mode the master table is passed as variables, so it is registered
                // as the master table.
                if (this.AutoMasterMode == LlAutoMasterMode.AsVariables)
                {
                    this.Core.LlDbSetMasterTable(this.DataMember);
                }

                // add schema fields/variables (and delay the actual data loading if requested during the first page loop)
                if (this.DataBindingMode != DataBindingMode.DelayLoad)
                {
                    using (var tableRowEnumerator = table.Rows.GetEnumerator())
                    {
                        if (tableRowEnumerator.MoveNext())
                        {
                            using (var tableRowWrapper = new DisposableTableRow(tableRowEnumerator.Current))
                            {
                                // Level 0 marks master data; DefineData decides from
                                // AutoMasterMode whether its identifiers become fields or
                                // variables.
                                this.DefineData(dataSource, tableRowWrapper, 0); // was level count before when master data was always a detail, now it can also be the master
                            }
                        }
                        else
                        {
                            this.DefineData(dataSource, table.SchemaRow, 0); // was level count before when master data was always a detail, now it can also be the master
                        }
                    }

                    // sort orders
                    this.DefineSortOrders(table);
                }

                // pass detail tables for which we are master or related
                this.Core.DelayedRelations.Clear();
                this.FillRootTables(dataSource, this.DataMember);
                this.DefineRelatedTables(dataSource, this.DataMember);

                // there might ve relations from master to detail and detail to detail - we cannot prevent the ordering that LL expects us to deliver without this
                foreach (var tableRelation in this.Core.DelayedRelations)
                {
                    // Only relations whose two tables were actually passed are added.
                    if (this.Core.PassedTables.Contains(tableRelation.ParentTableName) && this.Core.PassedTables.Contains(tableRelation.ChildTableName))
                    {
                        this.DefineRelationIfNotExisting(tableRelation);
                    }
                }
            }
        }
        finally
        {
            // end printing
            var progressArgsFinal = new NotifyProgressEventArgs(ref statusText, 100, NotifyProgressEventType.DataInitialization);
            this.OnNotifyProgress(progressArgsFinal);

            // make sure we close the current page state
            this.OnAutoDefineNewPage(new AutoDefineNewPageEventArgs(true));
            this.OnAutoDefineNewLine(new AutoDefineNewLineEventArgs(true));
        }
    }

    private bool PassFirstRow(IDataProvider dataSource, ITable table)
    {
        bool fieldsPassed = false;
        // The table is fetched from the provider again rather than using the passed instance;
        // false is returned when it has no rows.
        using (var dataSourceTable = DisposableTable.GetDisposableTable(dataSource.GetTable(table.TableName)))
        {
            using (var tableRowEnumerator = dataSourceTable.Rows.GetEnumerator())
            {
                if (tableRowEnumerator != null && tableRowEnumerator.MoveNext())
                {
                    fieldsPassed = true;
                    using (var tableRowWrapper = new DisposableTableRow(tableRowEnumerator.Current))
                    {
                        this.DefineData(dataSource, tableRowWrapper, 1);
                    }
                }
            }
        }

        return fieldsPassed;
    }

    internal void DefineSortOrders(ITable table)
    {
        // Sort orders are declared only for tables that support sorting and have sort
        // descriptions.
        if (!table.SupportsSorting)
        {
            return;
        }

        var sortDescriptions = table.SortDescriptions;
        if (sortDescriptions == null)
        {
            return;
        }

        foreach (var sortOrder in sortDescriptions)
        {
            var define = new AutoDefineDataItemEventArgs(table.TableName, sortOrder);
            this.OnAutoDefineTableSortOrder(define);

            if (define.Suppress)
            {
                continue;
            }

            // A sort order is either a single name or "column|criteria[|designer criteria]"; with a
            // '|' present, index 1 is the criteria passed on and index 2, when present, is passed as
            // the designer sort criteria.
            string[] sortOrderParts = sortOrder.Split('|');
            bool sortOrderByCriteria = sortOrderParts.GetUpperBound(0) > 0;
            string columnName = sortOrderParts[0];
            string plainColumnName = string.Empty;
            string defaultSortByCriteria = sortOrderByCriteria ? sortOrderParts[1] : sortOrderParts[0];

            // Translations are only registered when no project is pending print, that is, when
            // designing.
            if (string.IsNullOrEmpty(this.Core.FileNamePendingPrint))
            {
                // try the best and add additional directions names as designers are being a bit picky.
                if (defaultSortByCriteria.EndsWith(" ASC") || (defaultSortByCriteria.StartsWith(" BY ") && !defaultSortByCriteria.EndsWith("DESC")))
                {
                    // Strip the direction marker from the column part so the translation is keyed
                    // by the plain name: "Price [+]" loses 4 characters to give "Price", and
                    // "Price ASC" also loses 4 characters to give "Price".
                    plainColumnName = columnName.EndsWith(" [+]") ? columnName.Remove(columnName.Length - " [+]".Length) : columnName.Remove(columnName.Length - " ASC".Length);
                    this.GetAndAddSortOrderTranslation(table, plainColumnName, defaultSortByCriteria, " [+]");
                }
                else if (defaultSortByCriteria.EndsWith(" DESC"))
                {
                    // Same as the ascending case with the descending markers: "Price [-]" loses 4
                    // characters and "Price DESC" loses 5, both giving "Price".
                    plainColumnName = columnName.EndsWith(" [-]") ? columnName.Remove(columnName.Length - " [-]".Length) : columnName.Remove(columnName.Length - " DESC".Length);
                    this.GetAndAddSortOrderTranslation(table, plainColumnName, defaultSortByCriteria, " [-]");
                }
                else if (sortOrderByCriteria)
                {
                    this.GetAndAddSortOrderTranslation(table, defaultSortByCriteria, defaultSortByCriteria, string.Empty);
                }
            }

            string asSortCriteriaWhenLLOrWebDesigner = sortOrderParts.Length > 2 ? sortOrderParts[2] : string.Empty;
            this.Core.LlDbAddTableSortOrder(table.TableName, sortOrderByCriteria ? sortOrderParts[1] : sortOrderParts[0], asSortCriteriaWhenLLOrWebDesigner);
        }
    }

    private void GetAndAddSortOrderTranslation(ITable table, string columnName, string origSortOrderName, string orderTypeSuffix)
    {
        // The neutral language (0) is registered first, then every other known LCID.
        this.GetAndAddSortOrderTranslationForLCID(0, table, columnName, origSortOrderName, orderTypeSuffix);
        foreach (var lcid in Dictionary.Identifiers.LCIDs)
        {
            if (lcid != 0)
            {
                this.GetAndAddSortOrderTranslationForLCID(lcid, table, columnName, origSortOrderName, orderTypeSuffix);
            }
        }
    }

    private void GetAndAddSortOrderTranslationForLCID(int LCID, ITable table, string columnName, string origSortOrderName, string orderTypeSuffix)
    {
        // In this case, the translations will be applied at the end-users machine but we cannot know the language name (tech) since his data source is not available to us anyway
        string translationName = Dictionary.Identifiers.GetItemDisplayName(table.TableName + "." + columnName, false, LCID);
        if (!string.IsNullOrEmpty(translationName))
        {
            string tableTranslation = Dictionary.Tables.GetItemDisplayName(table.TableName, true, LCID);
            translationName = translationName.Substring(tableTranslation.Length + 1);
        }
        else
        {
            // Without a qualified translation, the bare column name is translated instead.
            translationName = Dictionary.Identifiers.GetItemDisplayName(columnName, true, LCID);
        }

        this.Core.LlLocAddDictionaryEntry(LCID, origSortOrderName, translationName + orderTypeSuffix, LlDictionaryType.SortOrder);
    }

    protected virtual void DefineRelationIfNotExisting(ITableRelation relation)
    {
        // A relation is added only once, keyed by relation name; a suppressed relation is not
        // recorded and may be offered again.
        if (!this.Core.PassedRelations.Contains(relation.RelationName))
        {
            var define = new AutoDefineDataItemEventArgs(string.Empty, relation.RelationName);
            this.OnAutoDefineTableRelation(define);

            if (!define.Suppress)
            {
                string childTableColumn = relation.ChildTableName + "." + relation.ChildColumnName.Replace("\t", "\t" + relation.ChildTableName + ".");
                string parentTableColumn = relation.ParentTableName + "." + relation.ParentColumnName.Replace("\t", "\t" + relation.ParentTableName + ".");
                try
                {
                    this.Core.LlDbAddTableRelation(
                            relation.ChildTableName,
                            relation.ParentTableName,
                            relation.RelationName,
                            childTableColumn,
                            parentTableColumn);
                }
                catch (LL_Parameter_Exception)
                {
                    throw new ListLabelInvalidRelationException(relation.RelationName);
                }

                this.Core.PassedRelations.Add(relation.RelationName);
            }
        }
    }

    private void FillRootTables(IDataProvider dataSource, string tableName)
    {
        var res = new List<string>();
        DataProviderHelper.GetChildTableNames(dataSource, tableName, ref res);
        this.Core.RootTables.Clear();
        this.Core.RootTables.AddRange(res);
    }

    protected virtual void DefineRelatedTables(IDataProvider dataSource, string tableName)
    {
        if (this._relationsOfCurrentProvider == null)
        {
            return;
        }

        var twoWayRelations = new List<ITableRelation>();
        foreach (var tableRelation in this._relationsOfCurrentProvider)
        {
            // Relations that touch a suppressed table are skipped on both sides.
            if (this.Core.SuppressedTables.Contains(tableRelation.ParentTableName) || this.Core.SuppressedTables.Contains(tableRelation.ChildTableName))
            {
                continue;
            }

            // check only related tables
            if (tableName != tableRelation.ParentTableName && tableName != tableRelation.ChildTableName)
            {
                continue;
            }

            // 1:N, check if 'revert' relation is already defined, then use only 1:1 tables
            if (tableName == tableRelation.ParentTableName && (this.Core.RootTables.Contains(tableName) || tableName == this.DataMember))
            {
                this.PassTableAndHierarchy(dataSource, tableRelation, tableRelation.ChildTableName, false);
            }
            else
            {
                twoWayRelations.Add(tableRelation);
            }
        }

        foreach (var delayedTableRelation in twoWayRelations)
        {
            this.PassTableAndHierarchy(dataSource, delayedTableRelation, delayedTableRelation.ParentTableName, true);
        }
    }

    private void PassTableAndHierarchy(IDataProvider dataSource, ITableRelation relation, string tableName, bool onlyFor1To1Relations)
    {
        // A table that has already been passed is not added again; only its relation is queued.
        if (this.Core.PassedTables.Contains(tableName))
        {
            this.Core.DelayedRelations.Add(relation);
            return;
        }

        // if report was made of particular table
        if (this.CheckUsedIdentifiers && this.Core.GetUsedTables() != null && !this.Core.GetUsedTables().Contains(tableName) && this.Core.GetUsedTables() != null && !this.Core.GetUsedTables().Contains(this.Core.LlUtilsIDFromOrgID(
            tableName)))
        {
            return;
        }

        // The table is marked passed before the suppress event, so a suppressed table is not
        // offered again.
        this.Core.PassedTables.Add(tableName);

        // define a table
        var define = new AutoDefineDataItemEventArgs(tableName, tableName);
        this.OnAutoDefineTable(define);

        if (define.Suppress)
        {
            this.Core.SuppressedTables.Add(tableName);
            return;
        }

        ITable table = GetTableMasterInstance(dataSource, tableName);
        LlTableOptions tableOptions = this.GetOptionsForTable(table);
        // Tables reached in reverse direction are limited to 1:1 relations unless they are root
        // tables.
        if (onlyFor1To1Relations && !this.Core.RootTables.Contains(tableName))
        {
            tableOptions |= LlTableOptions.OnlyFor1To1Relations;
        }

        this.Core.LlDbAddTable(tableName, tableOptions);
        if (table == null)
        {
            LLException.CheckReturn(LlErrorCode.BadDatabaseStructure); // shouldn't occour since tables are always created...
        }

        // add schema fields/variables (and delay the actual data loading if requested during the first page loop)
        if (this.DataBindingMode != DataBindingMode.DelayLoad)
        {
            using (var tableRowEnumerator = table.Rows.GetEnumerator())
            {
                if (tableRowEnumerator.MoveNext())
                {
                    using (var tableRowWrapper = new DisposableTableRow(tableRowEnumerator.Current))
                    {
                        this.DefineData(dataSource, tableRowWrapper, 1);
                    }
                }
                else
                {
                    this.DefineData(dataSource, table.SchemaRow, 1);
                }
            }

            // sort orders
            this.DefineSortOrders(table);
        }

        // Related tables are passed first (depth first), then this relation is queued.
        this.DefineRelatedTables(dataSource, tableName);
        this.Core.DelayedRelations.Add(relation);
    }

    private static ITable GetTableMasterInstance(IDataProvider dataSource, string tableName)
    {
        ITable res = null;
        foreach (var table in dataSource.Tables)
        {
            // Returns the first table with this exact name, or null when there is none.
            if (table.TableName == tableName)
            {
                res = table;
                break;
            }
        }

        return res;
    }

    internal void DefineData(IDataProvider dataSource, ITableRow row, int level)
    {
        this.DefineData(dataSource, row, level, string.Empty, 0);
    }

    internal void DefineData(IDataProvider dataSource, ITableRow row, int level, string prefix, int recursionLevel)
    {
        this.DefineData(dataSource, row, level, prefix, recursionLevel, DataDefinitionModes.BaseIdentifiers | DataDefinitionModes.ParentIdentifiers, null, null);
    }

    internal void DefineData(IDataProvider dataSource, ITableRow row, int level, string prefix, int recursionLevel, DataDefinitionModes flags, string[] parentPath, ReadOnlyCollection<string> usedIdentifiersOverride)
    {
        // figure out if we are root and have to fully expand asap
        bool isRoot = this.DataBindingMode < DataBindingMode.Complete || this.Core.DomActive || parentPath == null;

        // reset on base level, no matter what
        if (recursionLevel == 0)
        {
            this.Core.VisitedRelations.Clear();
        }

        // define schema
        // Optimization
        if (isRoot && (recursionLevel - level) > this.MaximumDataDefinitionRecursionDepth)
        {
            return;
        }

        string rowTableName = row.TableName;

        // We can only evaluate IsVariableOrFieldUsed needs if the current table name IS contravariant!
        if (!string.IsNullOrEmpty(prefix) || this.Core.LlPrintIsVariableOrFieldUsed(rowTableName + "*"))
        {
            // Base identifiers
            if ((flags & DataDefinitionModes.BaseIdentifiers) != 0)
            {
                if (this.DataBindingMode >= DataBindingMode.Complete)
                {
                    // Fields for aggregates of to-one relation bases, parent fields and indexed access fields are assigned explicitly
                    if ((flags & DataDefinitionModes.RowModeField) != 0)
                    {
                        this.Fields.AddFromInterface(row, string.IsNullOrEmpty(prefix) ? rowTableName : prefix, this.AutoDefineField);
                    }
                    else
                    {
                        this.Variables.AddFromInterface(row, string.IsNullOrEmpty(prefix) ? rowTableName : prefix, this.AutoDefineVariable);
                    }
                }
                else if (level > 0 || (level == 0 && this.AutoMasterMode != LlAutoMasterMode.AsVariables))
                {
                    // Fields
                    if (string.IsNullOrEmpty(prefix))
                    {
                        if (this.AutoMasterMode == LlAutoMasterMode.AsVariables && rowTableName == this.DataMember)
                        {
                            this.Fields.AddFromInterface(row, rowTableName, this.AutoDefineVariable);
                        }
                        else
                        {
                            this.Fields.AddFromInterface(row, rowTableName, this.AutoDefineField);
                        }
                    }
                    else
                    {
                        this.Fields.AddFromInterface(row, prefix, this.AutoDefineField);
                    }
                }
                else if (level < 0 || (level == 0 && this.AutoMasterMode == LlAutoMasterMode.AsVariables))
                {
                    // Variables
                    if (string.IsNullOrEmpty(prefix))
                    {
                        this.Variables.AddFromInterface(row, rowTableName, this.AutoDefineVariable);
                    }
                    else
                    {
                        this.Variables.AddFromInterface(row, prefix, this.AutoDefineVariable);
                    }
                }
            }

            // Parent identifiers
            if ((flags & DataDefinitionModes.ParentIdentifiers) != 0 && row.SupportsGetParentRow)
            {
                if (this._relationsOfCurrentProvider != null)
                {
                    foreach (var relation in this._relationsOfCurrentProvider)
                    {
                        // we have no parent path yet on root request!
                        if (parentPath != null && parentPath.Length >= recursionLevel && relation.RelationName != parentPath[recursionLevel])
                        {
                            continue;
                        }

                        // Is a cross provider relation? If yes but not supported as relation use the other type
                        var relationAsCP = relation as ICrossProviderTableRelation;
                        if (relationAsCP != null && !relationAsCP.SupportsGetParentRow)
                        {
                            continue;
                        }

                        if (rowTableName != relation.ChildTableName)
                        {
                            continue;
                        }

                        string baseName = relation.ChildTableName + "." + relation.ChildColumnName + "@" + relation.ParentTableName + "." + relation.ParentColumnName;
                        string key;
                        // Skip relations already on the current chain so that cyclic relations
                        // cannot recurse forever.
                        if (isRoot && this.Core.VisitedRelations.Contains(baseName))
                        {
                            continue;
                        }

                        // Loop
                        if (isRoot && ((relation.ParentTableName == relation.ChildTableName) && (recursionLevel > level)))
                        {
                            continue;
                        }

                        // The relation is marked visited before recursing and unmarked afterwards,
                        // so the same relation may appear again on a different branch.
                        this.Core.VisitedRelations.Add(baseName);

                        // build relation line
                        if (string.IsNullOrEmpty(prefix))
                        {
                            // we have to add originals when we pass combos like "\t"
                            if (baseName.Contains("\t"))
                            {
                                string originalRelationNameChildTableColumn = relation.ChildTableName + "." + relation.ChildColumnName;
                                string originalRelationNameParentTableColumn = relation.ParentTableName + "." + relation.ParentColumnName;
                                this._originalRelationQualifiersDictionary[originalRelationNameChildTableColumn.Replace('\t', '_')] = originalRelationNameChildTableColumn;
                                this._originalRelationQualifiersDictionary[originalRelationNameParentTableColumn.Replace('\t', '_')] = originalRelationNameParentTableColumn;
                            }

                            key = baseName.Replace('\t', '_') + ":";
                        }
                        else
                        {
                            // A prefix without a trailing ':' is a plain table prefix, so only the
                            // column and parent part are appended to it; a prefix ending in ':' is
                            // a full relation chain and gets the whole child-to-parent segment
                            // appended.
                            if (!prefix.EndsWith(":"))
                            {
                                key = prefix + "." + relation.ChildColumnName + "@" + relation.ParentTableName + "." + relation.ParentColumnName + ":";
                            }
                            else
                            {
                                string keyPrefix = prefix + relation.ChildTableName + "." + relation.ChildColumnName + "@" + relation.ParentTableName + "." + relation.ParentColumnName;

                                // we have to add originals when we pass combos like "\t"
                                if (keyPrefix.Contains("\t"))
                                {
                                    string originalRelationNameChildTableColumn = relation.ChildTableName + "." + relation.ChildColumnName;
                                    string originalRelationNameParentTableColumn = relation.ParentTableName + "." + relation.ParentColumnName;
                                    this._originalRelationQualifiersDictionary[originalRelationNameChildTableColumn.Replace('\t', '_')] = originalRelationNameChildTableColumn;
                                    this._originalRelationQualifiersDictionary[originalRelationNameParentTableColumn.Replace('\t', '_')] = originalRelationNameParentTableColumn;

                                    keyPrefix = keyPrefix.Replace('\t', '_');
                                }

                                key = keyPrefix + ":";
                            }
                        }

                        // Does the relation exist at all as extracted from template? Fixes a VERY strange bug where relations would be built for TaxRate_Document-TaxRate2 = 9186 and TaxRate3 = 2
                        if (usedIdentifiersOverride != null)
                        {
                            bool found = false;
                            foreach (string usedIdentifierOverride in usedIdentifiersOverride)
                            {
                                if (usedIdentifierOverride.StartsWith(key))
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                this.Core.VisitedRelations.Remove(baseName);
                                continue;
                            }
                        }

                        if (this.Core.LlPrintIsVariableOrFieldUsed(key + "*"))
                        {
                            // Pass data
                            bool parentFound = false;

                            foreach (var providerTable in dataSource.Tables)
                            {
                                if (providerTable.TableName == relation.ParentTableName)
                                {
                                    parentFound = true;
                                    break;
                                }
                            }

                            if (parentFound)
                            {
                                ITableRow parentRow;
                                if (relationAsCP == null)
                                {
                                    parentRow = row.GetParentRow(relation);
                                }
                                else
                                {
                                    parentRow = relationAsCP.ResolveParentRow(row);
                                }

                                bool hasData = true;
                                // A missing parent row is replaced by a null row built from the
                                // parent schema, so the identifiers are still declared. That row
                                // is not disposed here because hasData is false.
                                if (parentRow == null)
                                {
                                    using (var table = DisposableTable.GetDisposableTable(dataSource.GetTable(relation.ParentTableName)))
                                    {
                                        parentRow = new NullTableRow(table.SchemaRow);
                                    }

                                    hasData = false;
                                }

                                try
                                {
                                    if (parentPath != null)
                                    {
                                        // Following a parent path, the last step declares base
                                        // identifiers and the earlier steps only walk further up;
                                        // return ends processing of any other relations for this
                                        // row.
                                        this.DefineData(dataSource, parentRow, level, key, recursionLevel + 1, (recursionLevel + 1 == parentPath.Length ? DataDefinitionModes.BaseIdentifiers : DataDefinitionModes.ParentIdentifiers) | (flags & DataDefinitionModes.RowModeField), parentPath, usedIdentifiersOverride);
                                        return;
                                    }
                                    else
                                    {
                                        // call recursively
                                        this.DefineData(dataSource, parentRow, level, key, recursionLevel + 1, DataDefinitionModes.BaseIdentifiers | DataDefinitionModes.ParentIdentifiers | (flags & DataDefinitionModes.RowModeField), null, usedIdentifiersOverride);
                                    }
                                }
                                finally
                                {
                                    if (hasData && parentRow is IDisposable d)
                                    {
                                        d.Dispose();
                                    }
                                }
                            }
                        }

                        this.Core.VisitedRelations.Remove(baseName);
                    }
                }
            }
        }
    }

    protected void InitPrintingFromRelationalDataSource(IDataProvider dataSource, string projectFile, bool showFileSelect, LlPrintMode printMode, string dialogTitle, string tempPath, LlProject projectType)
    {
        // exception: when we export to preview path, LL changes the preview path for all pages.
        // this means we have to set the preview path library wide rather than only for the start of the run (like LL does)
        if (this.ExportOptions.Contains(LlExportOption.ExportPath) && this.ExportOptions.Contains(LlExportOption.ExportTarget) && printMode == LlPrintMode.Export && this.ExportOptions[LlExportOption.ExportTarget] == "PRV")
        {
            tempPath = this.ExportOptions[LlExportOption.ExportPath];
        }

        if (tempPath != null)
        {
            this.Core.LlPreviewSetTempPath(tempPath);
        }

        // incremental previews requires a preview control to work - when we don't have that one we just run self-contained as usual
        if (printMode == LlPrintMode.PreviewControl && this.PreviewControl == null)
        {
            this.IncrementalPreview = false;
        }

        // check if you forgot to add the export options!
        if (!(this.Core.Options is ExportPrintJobOptions) && !(this.Core.Options is TriggeredPrintJobOptions) && IsRunningInWebApp() && printMode == LlPrintMode.Export && this.ExportOptions.Count == 0 && this.DefinePrintOptions == null)
        {
            throw new LL_NoDestination_Exception("No destination error - make sure to add \"Export.File\", \"Export.Target\" and \"Export.Path\" to the ExportOptions enumeration!");
        }

        // append . and the extension if none is given for LL
        if (!LlCore.IsRepositoryID(projectFile) && !string.IsNullOrEmpty(projectFile) && string.IsNullOrEmpty(System.IO.Path.GetExtension(projectFile)))
        {
            switch (projectType)
            {
                case LlProject.List:
                    projectFile = $"{projectFile}.{this.FileExtensions.GetFileExtension(LlProject.List, LlFileType.Project)}";
                    break;
                case LlProject.Label:
                    projectFile = $"{projectFile}.{this.FileExtensions.GetFileExtension(LlProject.Label, LlFileType.Project)}";
                    break;
                case LlProject.Card:
                    projectFile = $"{projectFile}.{this.FileExtensions.GetFileExtension(LlProject.Card, LlFileType.Project)}";
                    break;
                default:
                    throw new LL_No_Project_Exception($"Unknown project type to get extension ({projectType.ToString()})!");
            }
        }

        var fileNamePendingPrint = projectFile ?? string.Empty;
        if (showFileSelect && !IsRunningInWebApp())
        {
            this.Core.LlSelectFileDlgTitleEx(this.Core.GetActiveWindow(), dialogTitle, projectType, ref fileNamePendingPrint);
            if (this.SaveFilename != null)
            {
                this.OnSaveFilename(new SaveFilenameEventArgs(fileNamePendingPrint, false));
            }
        }

        // Store the name for print() or pending
        this.Core.FileNamePendingPrint = fileNamePendingPrint;
        // In a web app no file dialog is shown, so a project file must already be set.
        if (IsRunningInWebApp() && string.IsNullOrEmpty(fileNamePendingPrint))
        {
            throw new LL_CfgNotFound_Exception("Make sure to set the AutoProjectFile property to the project of your choice!");
        }

        this._relationsOfCurrentProvider = dataSource.Relations;
        this._tablesOfCurrentProvider = dataSource.Tables;
    }
    #endregion Helper methods called from partial class
}
