/*
 * Holds the names that describe one parent-to-child link between two tables, exposed through
 * ITableRelation.
 */
namespace evrilix.ListLabel24.DataProviders
{
    using System.Diagnostics;

    [DebuggerDisplay("Name: {RelationName}; ParentTable: {ParentTableName}; ChildTable: {ChildTableName}; ParentColumn: {ParentColumnName}; ChildColumn: {ChildColumnName}")]
    public class ODataTableRelation : ITableRelation
    {
        /// <summary>
        /// Arguments run relation name, both table names, then both column names, so positional
        /// callers must keep that order.
        /// </summary>
        public ODataTableRelation(string relationName, string parentTableName, string childTableName, string parentColumnName, string childColumnName)
        {
            this.RelationName = relationName;
            this.ParentColumnName = parentColumnName;
            this.ChildColumnName = childColumnName;
            this.ParentTableName = parentTableName;
            this.ChildTableName = childTableName;
        }

        /// <summary>
        /// Only this property has a public setter, so a relation can be renamed after construction
        /// while its tables and columns stay fixed.
        /// </summary>
        public string RelationName { get; set; }
        public string ParentColumnName
        {
            get;
            private set;
        }
        public string ChildColumnName
        {
            get;
            private set;
        }
        public string ParentTableName
        {
            get;
            private set;
        }
        public string ChildTableName
        {
            get;
            private set;
        }
    }
}
