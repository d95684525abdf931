using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace evrilix.ListLabel24.DataProviders
{    
    /// <summary>
    /// Provides methods for accessing data stored in a couchdb database.
    /// 
    /// CouchDb is an open source NoSql database.  see http://couchdb.apache.org/  
    /// for more information on installation and getting started with CouchDb.
    /// 
    /// For viewing into a CouchDB Database this provider imitates what Futon (the
    /// CouchDB web client admin site), does when viewing a view. It uses a light 
    /// weight REST API based on JSON. It transforms the JSON data view result 
    /// into a resultset that a report can easily process.
    /// </summary>

    internal class ViewInfo
    {
        public string Id { get; set; }
        public string Revision { get; set; }
        public string ViewName { get; set; }
    }

    internal sealed class CouchDbDatabase
    {
        public string ServerUrl { get; private set; }
        public string DatabaseName { get; private set; }
        public string Port { get; set; }
        public int ConnectionTimeout { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public string Domain { get; private set; }

        /// <summary>
        /// The port defaults to 5984 but can be replaced through Port before GetAllViews runs.
        /// </summary>
        public CouchDbDatabase(string serverUrl, string databaseName, int connectionTimeout, string username, string password, string domain)
        {
            this.ServerUrl = serverUrl;
            this.DatabaseName = databaseName;
            this.Port = "5984";
            this.ConnectionTimeout = connectionTimeout;
            this.Username = username;
            this.Password = password;
            this.Domain = domain;
        }

        public ReadOnlyCollection<ViewInfo> GetAllViews()
        {
            // This rewrites ServerUrl in place, adding the scheme and port, so calling it a second
            // time would append the port again. ExecuteView relies on ServerUrl already holding
            // the port.
            if (!ServerUrl.StartsWith("http://") && !ServerUrl.StartsWith("https://"))
                ServerUrl = "http://" + ServerUrl;

            ServerUrl = ServerUrl + ":" + Port;

            string responseString = string.Empty;

            // The key range from "_design/" to "_design0" selects only design documents, because
            // '0' sorts right after '/'. include_docs returns each document's views.
            using (StreamReader reader = WebHelper.DoWebRequest(ServerUrl + "/" + DatabaseName + "/_all_docs?startkey=\"_design/\"&endkey=\"_design0\"&include_docs=true", ConnectionTimeout, Username, Password, Domain))
            {
                responseString = reader.ReadToEnd();
            }

            var ret = new List<ViewInfo>();

            foreach (var rowObject in (System.Collections.IEnumerable)JsonMapper.ToObject(responseString)["rows"])
            {
                var doc = ((JsonData)rowObject)["doc"];
                // Each design document yields one ViewInfo per view it defines; several documents
                // may have views with the same name.
                foreach (object key in ((System.Collections.IDictionary)doc["views"]).Keys)
                {
                    string viewName = key.ToString();

                    var vi = new ViewInfo();
                    vi.Id = doc["_id"].ToString();
                    vi.Revision = doc["_rev"].ToString();
                    vi.ViewName = viewName;
                    ret.Add(vi);
                }
            }

            return ret.AsReadOnly();
        }

        public StreamReader ExecuteView(ViewInfo view, string queryParameters)
        {
            // The view name is URL-encoded, while queryParameters are appended as given, so the
            // caller must encode them.
            string requestString = ServerUrl + "/" + DatabaseName + "/" + view.Id + "/_view/" + System.Web.HttpUtility.UrlEncode(view.ViewName);

		    if (!string.IsNullOrEmpty(queryParameters))
			    requestString += "?" + queryParameters;

		    return WebHelper.DoWebRequest(requestString, ConnectionTimeout, Username, Password, Domain);
        }
    }

    public sealed class CouchDbDataProvider : IDataProvider
    {
        JsonDataProvider _provider;
        CouchDbDatabase _dataBase;
        ViewInfo _viewInfo;
        bool _initialized;

        /// <summary>
        /// If set to <code>true</code> the results of the view will be flattened into a table structure
        /// </summary>
        public bool FlattenStructure { get; set; }

        /// <summary>
        /// Gets or sets the connection timeout of web requests to the json server in
        /// seconds (10 by default)
        /// </summary>
        public int ConnectionTimeout { get; set; }

        /// <summary>
        /// Gets or sets the user name for the web request
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the password for the web request
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the domain for the web request
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// This constructor already contacts the server to list the views and throws if the named
        /// view is missing. The view itself runs only on first use.
        /// </summary>
        public CouchDbDataProvider(string serverUrl, string databaseName, string viewName, string serverPort, string username, string password, string domain)
        {
            FlattenStructure = true;
            ConnectionTimeout = 10;
            Username = username;
            Password = password;
            Domain = domain;

            // The timeout is taken here, so a later change to ConnectionTimeout does not reach the
            // database object.
            _dataBase = new CouchDbDatabase(serverUrl, databaseName, ConnectionTimeout, username, password, domain);
            _dataBase.Port = serverPort;
            foreach (var viewInfo in _dataBase.GetAllViews())
            {
                if (viewInfo.ViewName == viewName)
                {
                    _viewInfo = viewInfo;
                    break;
                }
            }
            if (_viewInfo == null)
            {
                throw new LL_BadDatabaseStructure_Exception(string.Format("View \"{0}\" not found in database \"{1}\"", viewName, databaseName));
            }
        }

        public CouchDbDataProvider(string serverUrl, string databaseName, string viewName, string serverPort)
            : this(serverUrl, databaseName, viewName, serverPort, "", "", "")
        { }

        public CouchDbDataProvider(string serverUrl, string databaseName, string viewName)
            : this(serverUrl, databaseName, viewName, "5984")
        { }

        public string QueryParameters { get; set; }

        private void Init()
        {
            if (_initialized)
                return;

            // The flag must be set before the view is created. If it were not, a reentrant call to
            // Tables during construction would call Init again and recurse.
            _initialized = true; // Note: Has to be set to true first, because the JS Provider's constructor makes a call to CouchProv.Tables (which then would break the recursion)
            _provider = new JsonDataProvider(_dataBase.ExecuteView(_viewInfo, QueryParameters));
            // These settings are applied after the JSON provider is constructed, so they cannot
            // affect work done inside its constructor.
            _provider.RootTableName = _viewInfo.ViewName;
            _provider.FlattenStructure = FlattenStructure;
        }

        bool IDataProvider.SupportsAnyBaseTable
        {
            get
            {
                Init();
                return ((IDataProvider)_provider).SupportsAnyBaseTable;
            }
        }

        ReadOnlyCollection<ITable> IDataProvider.Tables
        {
            get
            {
                Init();
                return ((IDataProvider)_provider).Tables;
            }
        }

        ReadOnlyCollection<ITableRelation> IDataProvider.Relations
        {
            get
            {
                Init();
                return ((IDataProvider)_provider).Relations;
            }
        }

        ITable IDataProvider.GetTable(string tableName)
        {
            Init();
            return ((IDataProvider)_provider).GetTable(tableName);
        }

        ITableRelation IDataProvider.GetRelation(string relationName)
        {
            Init();
            return ((IDataProvider)_provider).GetRelation(relationName);
        }
    }
}
