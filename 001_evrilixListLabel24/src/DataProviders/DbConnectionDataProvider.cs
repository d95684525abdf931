using System;
using System.Collections.ObjectModel;
using System.Data;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Base of the providers for a database connection: a derived class declares the tables and relations of
    /// its database in <see cref="Init"/> on <see cref="Provider"/>, which then serves them.
    /// </summary>
    public abstract class DbConnectionDataProvider : IDataProvider, ISupportsLogger, IDisposable
    {
        private readonly DbCommandSetDataProvider _provider = new DbCommandSetDataProvider();
        private bool _initialized;

        protected DbConnectionDataProvider(IDbConnection connection)
        {
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));
            SupportsAdvancedFiltering = true;
        }

        /// <summary>The connection to the database.</summary>
        public IDbConnection Connection { get; }

        /// <summary>Whether filters of a report may be translated into SQL conditions of the database.</summary>
        public bool SupportsAdvancedFiltering { get; set; }

        /// <summary>Whether the column layout of each table is read once and kept.</summary>
        public bool ColumnCaching
        {
            get { return _provider.ColumnCaching; }
            set { _provider.ColumnCaching = value; }
        }

        /// <summary>The provider that serves the declared commands and relations.</summary>
        protected DbCommandSetDataProvider Provider => _provider;

        /// <summary>Declares the tables (commands) and relations of the database on <see cref="Provider"/>.</summary>
        protected abstract void Init();

        private IDataProvider Initialized
        {
            get
            {
                if (!_initialized)
                {
                    _initialized = true;
                    Init();
                }
                return _provider;
            }
        }

        public bool SupportsAnyBaseTable => true;
        public ReadOnlyCollection<ITable> Tables => Initialized.Tables;
        public ReadOnlyCollection<ITableRelation> Relations => Initialized.Relations;
        public ITable GetTable(string tableName) => Initialized.GetTable(tableName);
        public ITableRelation GetRelation(string relationName) => Initialized.GetRelation(relationName);

        public void SetLogger(ILlLogger logger, bool overrideExisting) => _provider.SetLogger(logger, overrideExisting);

        public void Dispose() => _provider.Dispose();
    }
}
