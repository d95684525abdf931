/*
 * Holds one named parent-child link between two tables, joined by a column on each side. The
 * provider's AddRelation builds it, then sets the schemas and physical names, and, when schema
 * prefixing is on, may replace the table names with schema-qualified keys.
 */
using System.Diagnostics;

namespace evrilix.ListLabel24.DataProviders
{
    [DebuggerDisplay("ParentColumn: {" + nameof(ParentColumnName) + "}; ChildColumn: {" + nameof(ChildColumnName) + "}; ParentTable: {" + nameof(ParentTableName) + "}; ChildTable: {" + nameof(ChildTableName) + "}")]
    internal class DbCommandTableRelation : ITableRelation, ISchemaProvider
    {
        public string ParentColumnName { get; set; }

        public string ChildColumnName { get; set; }
        public string ParentTableName { get; set; }
        public string ChildTableName { get; set; }

        /// <summary>
        /// Only the constructor sets the name; AddRelation rejects a second relation with the same
        /// name.
        /// </summary>
        public string RelationName { get; private set; }
        public string ParentTableSchema { get; set; }
        public string ChildTableSchema { get; set; }
        /// <summary>
        /// Physical names come from the query's FROM clause, so they can differ from
        /// ParentTableName and ChildTableName, e.g. Orders versus dbo.Orders with prefixing.
        /// </summary>
        public string PhysicalParentTableName { get; set; }
        public string PhysicalChildTableName { get; set; }
        
        public DbCommandTableRelation(string relationName, string parentTableName, string childTableName, string parentColumnName, string childColumnName)
        {
            this.RelationName = relationName;
            this.ParentColumnName = parentColumnName;
            this.ChildColumnName = childColumnName;
            this.ParentTableName = parentTableName;
            this.ChildTableName = childTableName;
        }
    }
}
