using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Several providers seen as one: the tables and relations of all of them. A table or relation name is
    /// looked up in the providers in the order they were added.
    /// </summary>
    public class DataProviderCollection : Collection<IDataProvider>, IDataProvider
    {
        public bool SupportsAnyBaseTable => this.All(p => p.SupportsAnyBaseTable);

        public ReadOnlyCollection<ITable> Tables => this.SelectMany(p => p.Tables).ToList().AsReadOnly();

        public ReadOnlyCollection<ITableRelation> Relations => this.SelectMany(p => p.Relations ?? Enumerable.Empty<ITableRelation>()).ToList().AsReadOnly();

        public ITable GetTable(string tableName)
        {
            foreach (IDataProvider provider in this)
            {
                if (provider.Tables.Any(t => t.TableName == tableName))
                    return provider.GetTable(tableName);
            }
            return null;
        }

        public ITableRelation GetRelation(string relationName)
        {
            foreach (IDataProvider provider in this)
            {
                ITableRelation relation = provider.GetRelation(relationName);
                if (relation != null)
                    return relation;
            }
            return null;
        }
    }
}
