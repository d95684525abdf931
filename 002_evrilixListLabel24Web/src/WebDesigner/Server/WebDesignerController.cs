/*
 * Serves a Web Designer's data requests over HTTP. It wraps the session's data provider, its
 * tables and its rows in serializable stubs and stores them by GUID in a per-session list in the
 * injected memory cache, so later calls find the server objects from the ids the client sends
 * back. GetDatasourcePreparationData must come first, because it caches the provider and the root
 * tables whose ids the other actions need. Many actions then look up a stub, act on its wrapped
 * table and answer with Json.NET output. GetRemoveObjectsByRequestId disposes and drops the whole
 * list and raises OnCloseWebdesignerDataProvider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    /// <summary>
    /// The error-handling filter logs any exception that escapes an action and answers with status
    /// 400 and a generic JSON message. The lookups that throw on missing objects rely on this.
    /// </summary>
    [AuthorizeIfRequired]
    [WebDesignerControllerErrorHandling]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class WebDesignerController : ControllerBase
    {
        /// <summary>
        /// Holds each session's object list under the key requestId +
        /// "_webdesignerprovider_objects". The cache stores the list by reference, so the list
        /// outlives this per-request controller.
        /// </summary>
        private IMemoryCache _cache;
        // Static: a controller is made for each request, and all requests of a session share its list.
        private static object _removeLock = new object();
        /// <summary>
        /// Guards every read and change of the per-session List&lt;LlCacheObject&gt;. List is not
        /// thread-safe, and concurrent requests of one session work on the same list object.
        /// </summary>
        private static object _objectListLock = new object();

        public WebDesignerController(IMemoryCache memoryCache)
        {
            _cache = memoryCache;
        }

        private IMemoryCache DefaultCache => _cache;

        /// <summary>
        /// A null client, meaning an unknown or expired request id, becomes an
        /// InvalidOperationException, which the error filter turns into a 400 reply.
        /// </summary>
        protected IDataProvider InitializeDataProvider(string requestId)
        {
            var client = WebDesignerConfig.ClientManager.GetClientInstance(requestId, User);

            if (client == null)
            {
                throw new InvalidOperationException("Could not get the datasource: The specified request ID does not match a valid Web Designer session.");
            }

            // Column caching is switched off on the provider, and on each provider nested inside a
            // collection, before the provider is handed out.
            DisableColumnCachingOfProvider(client.Datasource);

            return client.Datasource;
        }

        /// <summary>
        /// Recurses into DataProviderCollection, so nested collections are handled at any depth.
        /// Other provider types and a null provider pass through unchanged because each type test
        /// fails.
        /// </summary>
        private void DisableColumnCachingOfProvider(IDataProvider provider)
        {
            if (provider is DbCommandSetDataProvider)
            {
                (provider as DbCommandSetDataProvider).ColumnCaching = false;
            }
            else if (provider is DbConnectionDataProvider)
            {
                (provider as DbConnectionDataProvider).ColumnCaching = false;
            }
            else if (provider is DataProviderCollection)
            {
                foreach (var dp in provider as DataProviderCollection)
                {
                    DisableColumnCachingOfProvider(dp);
                }
            }
        }

        #region API Controller Methods

        #region DBCommandSetDataProvider

        /// <summary>
        /// Read Only method
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [TraceInWebDesignerLog]
        public HttpResponseMessage GetTable(string requestId, string id)
        {
            // id is the GUID of a cached table stub. If it is not in the list, stubTable is null
            // and the next line throws, which the error filter answers with 400.
            var stubTable = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            var table = GetDataProvider(requestId, stubTable.DataProviderGuid).GetTable(stubTable.TableName);
            // The provider returned the very instance the stub wraps, so both stubs share one
            // table. Applying an empty filter resets whatever filter earlier requests left on it.
            if (stubTable.WrappedTable == table)
            {
                WebDesignerConfig.Logger.Warn(LogCategory.DataProvider, "[Caching] The dataprovider did not return a new table instance for '{1}', the master table instance is reused (table guid: {0}).", stubTable.TableGuid, stubTable.TableName);

                if (table.SupportsFiltering)
                    table.ApplyFilter(string.Empty);
            }

            var newstub = new SerializableServerTable(table);

            // The new stub is stored under its own GUID but keeps the provider GUID of the stub it
            // came from. Later calls with the new id therefore reach the same provider.
            newstub.TableGuid = Guid.NewGuid().ToString();
            newstub.DataProviderGuid = stubTable.DataProviderGuid;

            AddObjectToCache(requestId, newstub.TableGuid, newstub);

            WebDesignerConfig.Logger.Debug(LogCategory.DataProvider, "[Caching] Created server table wrapper for '{1}' with guid '{0}'.", newstub.TableGuid, newstub.TableName);

            var res = new GetTableResult
            {
                Table = newstub
            };

            // Parameterized providers send their current parameter set along as
            // UpdatedParameterSet. Other providers leave the field unset.
            var dataprovider = GetDataProvider(requestId, stubTable.DataProviderGuid) as ISupportsParameters;
            if (dataprovider != null && dataprovider.IsParametrized)
            {
                res.UpdatedParameterSet = dataprovider.ParameterBinder.GetParameters().ToList();
            }

            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.OK);
            // This is serialized without StringEnumConverter, so any enum values go out as
            // numbers.
            response.Content = new StringContent(JsonConvert.SerializeObject(res));

            return response;
        }

        /// <summary>
        /// Read Only method
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public HttpResponseMessage GetSchemaRowAndSortDescription(string requestId, string id)
        {
            // The SchemaRow getter reads the wrapped table's schema row. If that row is missing or
            // all its columns are empty, it uses the first data row instead. If neither exists, it
            // throws LL_NoData_Exception.
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);

            IList<string> sortdescriptions = null;
            // A provider may throw NotImplementedException for SortDescriptions. The catch leaves
            // the list null, and it is replaced by an empty list below, so the JSON always carries
            // a list.
            if (table.SupportsSorting)
            {
                try
                {
                    sortdescriptions = table.SortDescriptions.ToList();
                }
                catch (NotImplementedException)
                {
                    //Sorting is not available, so we work on an empty sort-collection
                }
            }

            // The cast holds because the SchemaRow getter only ever stores a
            // SerializableServerTableRow.
            GetSchemaRowAndSortDescriptionResult returnResult = new GetSchemaRowAndSortDescriptionResult() { SchemaRow = (SerializableServerTableRow)table.SchemaRow, SortDescriptions = sortdescriptions ?? new List<string>(0) };

            var dataprovider = GetDataProvider(requestId, table.DataProviderGuid) as ISupportsParameters;
            if (dataprovider != null && dataprovider.IsParametrized)
            {
                returnResult.UpdatedParameterSet = dataprovider.ParameterBinder.GetParameters().ToList();
            }

            var res = new HttpResponseMessage(HttpStatusCode.OK);

            // StringEnumConverter writes enum values by name instead of by number.
            res.Content = new StringContent(JsonConvert.SerializeObject(returnResult, new StringEnumConverter()));
            return res;
        }

        #endregion DBCommandSetDataProvider

        #region MemoryCache methods

        /// <summary>
        /// Adds obj to the session's object list under objectId. The list is created and stored on
        /// first use. Later adds change the list object already in the cache, so they need no new
        /// Set. Ids are not checked for duplicates; a lookup returns the first match. Every use of
        /// the list holds _objectListLock.
        /// </summary>
        private void AddObjectToCache(string requestId, string objectId, object obj)
        {
            // The wrapper is built outside the lock because it touches no shared state.
            var cacheObj = new LlCacheObject(objectId, obj);

            lock (_objectListLock)
            {
                // The read and the possible create happen under one lock, so two concurrent first
                // adds cannot each create a list. Monitor locks are reentrant, so the helpers can
                // take _objectListLock again without blocking.
                var cacheList = GetObjectByIdFromCache<List<LlCacheObject>>(requestId);

                if (cacheList == null)
                {
                    cacheList = new List<LlCacheObject>();
                    AddObjectListToCache(requestId, cacheList);
                }

                cacheList.Add(cacheObj);
            }
        }

        /// <summary>
        /// With objectId null, it returns the whole cached list cast to T, so T must be
        /// List&lt;LlCacheObject&gt;. Otherwise it scans the list in insertion order and returns
        /// the first match cast to T. A missing list or id gives null. A stored object of another
        /// type throws InvalidCastException.
        /// </summary>
        private T GetObjectByIdFromCache<T>(string requestId, string objectId = null) where T : class
        {
            object cacheList;

            lock (_objectListLock)
            {
                // The key suffix matches the one used in AddObjectListToCache and
                // GetRemoveObjectsByRequestId. All three must stay equal.
                cacheList = DefaultCache.Get(requestId + "_webdesignerprovider_objects");

                if (cacheList == null) return default(T);

                // Ids are compared with ordinal string equality, so case differences count as
                // different ids.
                if (objectId == null) return (T)cacheList;

                object retVal = null;
                foreach (LlCacheObject lco in (cacheList as List<LlCacheObject>))
                {
                    if (lco.ObjectID == objectId)
                    {
                        retVal = lco.StoredObject;
                        break;
                    }
                }
                return (T)retVal;
            }
        }

        /// <summary>
        /// The 60-minute sliding window restarts on every Get of the list, so a session's objects
        /// stay as long as some request touches them within an hour. Setting an existing key
        /// replaces the entry.
        /// </summary>
        private void AddObjectListToCache(string requestId, List<LlCacheObject> objectList)
        {
            lock (_objectListLock)
            {
                _ = DefaultCache.Set(requestId + "_webdesignerprovider_objects", objectList, new MemoryCacheEntryOptions()
                    .SetSlidingExpiration(TimeSpan.FromMinutes(60))
                    .SetPriority(CacheItemPriority.NeverRemove));
            }
        }

        /// <summary>
        /// The lock order here is _removeLock first, then _objectListLock inside the helpers. Any new code
        /// that takes both should keep this order.
        /// </summary>
        private bool RemoveObjectByIdFromCache(string requestId, string objectId)
        {
            // Returns true only if an entry with the id was found and removed. Only the first
            // match is removed, which is also the only one lookups can return.
            bool retVal = false;
            lock (_removeLock)
            {
                var cacheList = GetObjectByIdFromCache<List<LlCacheObject>>(requestId);

                lock (_objectListLock)
                {
                    foreach (LlCacheObject lco in cacheList)
                    {
                        if (lco.ObjectID == objectId)
                        {
                            // The break must follow the removal, because changing a List while
                            // foreach enumerates it makes the next MoveNext throw
                            // InvalidOperationException.
                            retVal = cacheList.Remove(lco);
                            break;
                        }
                    }
                }

                // The same list object is set again, which replaces the cache entry and restarts
                // its 60-minute window.
                AddObjectListToCache(requestId, cacheList);
            }
            return retVal;
        }

        #endregion

        #region public datasource actions

        [AllowCompression]
        [TraceInWebDesignerLog]
        public HttpResponseMessage GetDatasourcePreparationData(string requestId)
        {
            // Throws through InitializeDataProvider when the request id has no live client
            // session, before anything is cached.
            var provider = InitializeDataProvider(requestId);

            // The provider is cached under a new GUID on every call, so repeated calls add another
            // provider entry each time. The GUID goes back to the client as DataProviderCacheId.
            var dataProviderGuid = Guid.NewGuid().ToString();

            AddObjectToCache(requestId, dataProviderGuid, provider);

            var res = new GetDatasourceInitDataResult();

            res.Tables = new List<SerializableServerTable>();

            foreach (var table in provider.Tables)
            {
                var llTable = new SerializableServerTable(table);

                // The stub is added to the result before its DataProviderGuid and aggregate list
                // are set. It is the same object, so the final serialization still sees those
                // values.
                res.Tables.Add(llTable);

                llTable.DataProviderGuid = dataProviderGuid;
                // Each root table is cached under the GUID its constructor assigned, so the client
                // can ask for rows, schema or child tables by that id.
                AddObjectToCache(requestId, llTable.TableGuid, llTable);

                if (table is ISupportNativeAggregateFunctions)
                {
                    llTable.SupportedNativeAggregates = new List<SupportsNativeAggregateResult>();
                    // Support is queried for each value of NativeAggregateFunction, giving one
                    // entry per function with IsSupported true or false.
                    foreach (var function in (NativeAggregateFunction[])Enum.GetValues(typeof(NativeAggregateFunction)))
                    {
                        llTable.SupportedNativeAggregates.Add(new SupportsNativeAggregateResult()
                        {
                            Function = function,
                            IsSupported = (table as ISupportNativeAggregateFunctions).SupportsNativeAggregateFunction(function)
                        });
                    }
                }
            }

            // Relations stays unset when the provider reports none.
            if (provider.Relations != null)
            {
                res.Relations = (from rel in provider.Relations select new DataProviders.SerializableBaseTableRelation(rel)).ToList();
            }

            // HasDatasourceParameterSupport only says the provider implements the interface.
            // Initial parameters are sent only when it is actually parameterized.
            if (provider is ISupportsParameters)
            {
                res.HasDatasourceParameterSupport = true;
                if ((provider as ISupportsParameters).IsParametrized)
                {
                    res.InitialDatasourceParameters = (provider as ISupportsParameters).ParameterBinder.GetParameters().ToList();
                }
            }

            res.DataProviderCacheId = dataProviderGuid;
            res.SupportsAnyBaseTable = provider.SupportsAnyBaseTable;

            return new HttpResponseMessage(HttpStatusCode.OK) {Content = new StringContent(JsonConvert.SerializeObject(res))};
        }

        private IDataProvider GetDataProvider(string requestId, string dataproviderCacheID)
        {
            // dataproviderCacheID is the GUID returned as DataProviderCacheId. A non-provider
            // object cached under that id makes the cast throw.
            return GetObjectByIdFromCache<IDataProvider>(requestId, dataproviderCacheID);
        }

        /// <summary>
        /// Write action - writes to dataprovider's IParameterBinder property
        /// That writes to the data-source
        /// That instantiates a new datatable
        /// so the existing table plus relations have to be discarded and gathered again
        /// </summary>
        /// <param name="request"></param>
        /// <param name="requestId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        [TraceInWebDesignerLog]
        public HttpResponseMessage SetDatasourceParameters([FromBody]SetDatasourceParametersRequest request, string requestId, string id)
        {
            // An unknown id or a provider without parameter support makes dataprovider null.
            // Nothing is changed, yet the reply is still 200 OK.
            var dataprovider = GetDataProvider(requestId, id) as ISupportsParameters;
            if (dataprovider != null && dataprovider.IsParametrized)
            {
                dataprovider.ParameterBinder.UpdateParameterValues(request.Parameters);
            }
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        /// <summary>
        /// This method will get the rows of a specific Table from a DataProvider instance - The DataProvider guid and table id is
        /// represented in the table stub object, which is sent with the request. This stub is used to identify the serverside table
        /// and row objects.
        /// 
        /// This action is read-only, so theoretically it should be sent as HTTP-GET, but because the table stubs are usually big in
        /// content and GET is naturally limited to some thousand chars it has been implemented as HTTP-POST.
        /// </summary>
        /// <param name="options"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowCompression]
        [TraceInWebDesignerLog]
        public HttpResponseMessage GetNextRowsForTable([FromBody]GetTableRowsParameters options, string requestId, string id = null, string secondIdentifier = null, bool thirdIdentifier = false)
        {
            // Options are applied in a fixed order, each only when it is given: used identifiers,
            // filter, sort, advanced filter, maximum record count, distinct. secondIdentifier is
            // the print GUID for GetNextRows, and thirdIdentifier picks the batch size.
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);

            if (options != null)
            {
                if (options.UsedIdentifiers != null)
                {
                    table.SetUsedIdentifiers(new ReadOnlyCollection<string>(options.UsedIdentifiers));
                }

                if (options.Filter != null)
                {
                    table.ApplyFilter(options.Filter);
                }

                if (options.SortDescription != null)
                {
                    table.ApplySort(options.SortDescription);
                }

                if (options.AdvancedFilterExpression != null)
                {
                    // When AdvancedFilterParameters is null, the null-conditional passes a null
                    // parameter array.
                    table.ApplyAdvancedFilter(options.AdvancedFilterExpression, options.AdvancedFilterParameters?.ToArray());
                }

                // A negative MaximumRecordCount leaves the table's current limit untouched.
                if (options.MaximumRecordCount >= 0)
                {
                    table.SetOption(TableOption.MaximumRecordCount, options.MaximumRecordCount);
                }

                // Distinct is only ever switched on here. A request with DistinctQuery false does
                // not switch it off again.
                if (options.DistinctQuery)
                {
                    table.SetOption(TableOption.DistinctQuery, true);
                }
            }

            HttpResponseMessage httpResponseMessage;
            try
            {
                httpResponseMessage = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(table.GetNextRows(secondIdentifier, thirdIdentifier ? 10000 : 1), new StringEnumConverter()))
                };
            }
            catch (Exception ex)
            {
                // Errors while reading rows are answered here with 500 and the exception message
                // as reason phrase. Errors while applying the options above still reach the error
                // filter.
                httpResponseMessage = new HttpResponseMessage(HttpStatusCode.InternalServerError) { ReasonPhrase = ex.Message };
            }

            return httpResponseMessage;
        }

        /// <summary>
        /// This method disposes the enumerator of a SerializableServerTable - this is normally only necessary
        /// if the table is reused with a new enumerator without first enumerating it completely or if the
        /// asynchronous row enumeration is used and the method is called dispose enum running preperataion threads as well
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        [TraceInWebDesignerLog]
        public bool DisposeEnumerator(string requestId, string id = null)
        {
            // Returns false when no table stub has that id, and true after the stub's enumerator
            // has been disposed.
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);

            if (table != null)
            {
                table.DisposeEnumerator();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This method can be used to remove a specific object from the cache. Server tables are disposed
        /// before they are removed.
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [TraceInWebDesignerLog]
        public bool GetRemoveObjectFromCache(string requestId, string id = null)
        {
            // Any cached object type can be removed, but only server table stubs are disposed
            // first. The result comes from RemoveObjectByIdFromCache.
            var stub = GetObjectByIdFromCache<object>(requestId, id);
            if (stub is SerializableServerTable)
            {
                (stub as SerializableServerTable).Dispose();
            }

            stub = null;

            return RemoveObjectByIdFromCache(requestId, id);
        }

        [AllowCompression]
        [TraceInWebDesignerLog]
        public HttpResponseMessage GetChildTableForRelation(string requestId, string id, string secondIdentifier, string thirdIdentifier)
        {
            // secondIdentifier is the parent table stub id, id is a row GUID and thirdIdentifier
            // names the relation. GetRowById searches only the batch from the parent's latest
            // GetNextRows call, because that call clears the cached rows.
            var parenttable = GetObjectByIdFromCache<SerializableServerTable>(requestId, secondIdentifier);
            if (parenttable == null)
            {
                WebDesignerConfig.Logger.Error(LogCategory.DataProvider, "Could open child table because the required parent table was not in cache anymore.");
                throw new InvalidOperationException("Could open child table because the required parent table was not in cache anymore.");
            }

            var parentrow = parenttable.GetRowById(id);
            if (parentrow == null)
            {
                WebDesignerConfig.Logger.Error(LogCategory.DataProvider, "Could open child table because the required parent row was not in cache anymore.");
                throw new InvalidOperationException("Could open child table because the required parent row was not in cache anymore.");
            }

            var dataprovider = GetDataProvider(requestId, parenttable.DataProviderGuid);
            if (dataprovider == null)
            {
                WebDesignerConfig.Logger.Error(LogCategory.DataProvider, "Could open child table because the data provider was not in cache anymore!");
                throw new InvalidOperationException("Could open child table because the data provider was not in cache anymore!");
            }

            var rels = dataprovider.Relations;
            var rel = dataprovider.GetRelation(thirdIdentifier);
            // The child stub is flagged as a child table and inherits the parent's provider GUID.
            // It is cached under its own new GUID.
            var table = new SerializableServerTable(parentrow.GetChildTable(rel));
            table.ChildTable = true;

            table.DataProviderGuid = parenttable.DataProviderGuid;
            AddObjectToCache(requestId, table.TableGuid, table);

            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(JsonConvert.SerializeObject(table))
            };
        }

        [TraceInWebDesignerLog]
        public HttpResponseMessage GetParentRowForRelation(string requestId, string id, string secondIdentifier, string thirdIdentifier)
        {
            // The row is first looked for in the given table's current batch. The parent table
            // stub is the first cached stub whose TableName equals the relation's ParentTableName.
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, secondIdentifier);
            var thistablerow = table.GetRowById(id);

            var dataprovider = GetDataProvider(requestId, table.DataProviderGuid);
            var rels = dataprovider.Relations;
            var rel = dataprovider.GetRelation(thirdIdentifier);
            var relWrapper = new DataProviders.SerializableBaseTableRelation(rel);

            SerializableServerTable parentTable = null;
            List<LlCacheObject> cacheList = GetObjectByIdFromCache<List<LlCacheObject>>(requestId);

            lock (_objectListLock)
            {
                foreach (LlCacheObject lco in cacheList)
                {
                    if ((lco.StoredObject is SerializableServerTable) && (lco.StoredObject as SerializableServerTable).TableName == relWrapper.ParentTableName)
                    {
                        parentTable = lco.StoredObject as SerializableServerTable;
                        break;
                    }
                }
            }

            SerializableServerTableRow parentRow = null;
            cacheList = GetObjectByIdFromCache<List<LlCacheObject>>(requestId);
            if (thistablerow == null)
            {
                lock (_objectListLock)
                {
                    // Rows cached by earlier calls of this action are searched by rowGuid, so a
                    // parent row returned before can be used to walk further up.
                    foreach (LlCacheObject lco in cacheList)
                    {
                        if ((lco.StoredObject is SerializableServerTableRow) && (lco.StoredObject as SerializableServerTableRow).rowGuid == id)
                        {
                            thistablerow = lco.StoredObject as SerializableServerTableRow;
                            break;
                        }
                    }
                }
                if (thistablerow == null)
                {
                    // A fresh print GUID makes GetNextRows restart and return the parent table's
                    // first row. If the table is empty, an empty row built from its schema row is
                    // used.
                    parentRow = parentTable
                        .GetNextRows(Guid.NewGuid().ToString(), 1)
                        .Rows.FirstOrDefault() ?? new SerializableServerTableRow(parentTable.SchemaRow);
                }
                else
                {
                    var realRow = thistablerow.GetParentRow(relWrapper);
                    if (realRow == null)
                    {
                        // The row exists but has no parent for this relation, so the reply is 200
                        // with no content.
                        return new HttpResponseMessage(HttpStatusCode.OK) { Content = null };
                    }

                    parentRow = new SerializableServerTableRow(realRow);
                }
            }
            else
            {
                var realRow = thistablerow.GetParentRow(relWrapper);
                if (realRow == null)
                {
                    return new HttpResponseMessage(HttpStatusCode.OK) { Content = null };
                }

                parentRow = new SerializableServerTableRow(realRow);
            }

            // A row without a GUID gets a new one. Its ParentTableGuid defaults to the parent
            // stub's GUID. It is then cached under that GUID so the search above can find it
            // later.
            string guid = String.Empty;
            if (parentRow.rowGuid == null)
            {
                guid = Guid.NewGuid().ToString();
                parentRow.rowGuid = guid;
            }
            else
            {
                guid = parentRow.rowGuid;
            }

            if (parentRow.ParentTableGuid == null)
            {
                parentRow.ParentTableGuid = parentTable.TableGuid;
            }

            AddObjectToCache(requestId, guid, parentRow);

            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(JsonConvert.SerializeObject(parentRow))
            };
        }

        [System.Obsolete("By default we apply all table constraints in the GetNextRows request")]
        [HttpPost]
        public HttpResponseMessage ApplySort(string requestId, [FromBody]ReadOnlyCollection<string> collection, string id)
        {
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            // Only a single-entry collection is applied. An empty or longer collection leaves the
            // sort as it is, and the reply is still 200.
            if (collection.Count == 1)
            {
                table.ApplySort(collection[0]);
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [System.Obsolete("By default we apply all table constraints in the GetNextRows request")]
        public HttpResponseMessage GetApplyFilter(string requestId, string id, string secondIdentifier)
        {
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            // secondIdentifier carries the filter text itself, not an object id.
            table.ApplyFilter(secondIdentifier);
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [HttpPost]
        public HttpResponseMessage SetTableOption(string requestId, string id, [FromBody]SetTableOptionParameters args)
        {
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            // The bool result goes back in the reason phrase as "True" or "False". Options at or
            // above INTERNAL_TABLE_OPTION_FIRST are handled by the stub itself.
            bool result = table.SetOption(args.Option, args.Value);
            return new HttpResponseMessage(HttpStatusCode.OK) { ReasonPhrase = result.ToString() };
        }

        [HttpPost]
        public HttpResponseMessage QueryTableOption(string requestId, string id, string secondIdentifier)
        {
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            // secondIdentifier holds the option's integer value. Text that is not a number throws
            // FormatException, which the error filter answers.
            TableOption option = (TableOption)int.Parse(secondIdentifier);
            object resultObject = null;
            bool result = table.GetOption(option, ref resultObject);
            GetTableOptionResult returnResult = new GetTableOptionResult() { ReturnValue = result, ResultObject = resultObject };
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(returnResult)) };
        }

        [HttpPost]
        public HttpResponseMessage CanHandleUsedIdentifiers(string requestId, [FromBody]ReadOnlyCollection<string> collection, string id)
        {
            // Despite the variable name, id is looked up as a data provider, not a table stub.
            // Providers without ICanHandleUsedIdentifiers ignore the collection.
            var table = GetDataProvider(requestId, id);
            if (table is ICanHandleUsedIdentifiers)
            {
                (table as ICanHandleUsedIdentifiers).SetUsedIdentifiers(collection);
            }
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [System.Obsolete("By default we apply all table constraints in the GetNextRows request")]
        [HttpPost]
        public HttpResponseMessage SetUsedIdentifiers(string requestId, [FromBody]ReadOnlyCollection<string> collection, string id)
        {
            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            if (table != null)
            {
                table.SetUsedIdentifiers(collection);
            }
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        [System.Obsolete("By default we apply all table constraints in the GetNextRows request")]
        [HttpPost]
        public HttpResponseMessage ApplyAdvancedFilter(string requestId, string id, [FromBody]object[] postData)
        {
            // postData is expected to be the filter string followed by a parameter array or null.
            // Any other length is rejected as WRONG_PARAM_COUNT.
            if (postData.Length != 2)
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest) { ReasonPhrase = "WRONG_PARAM_COUNT" };
            }

            string filter = postData[0] as string;
            object[] param = null;

            if (postData[1] != null)
            {
                // Json.NET hands the nested array over as a JArray of JValue. Each element is
                // unwrapped to its raw value before being passed on.
                param = (postData[1] as JArray).Cast<JValue>().Select(v => v.Value).ToArray();
            }

            var table = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            if (table != null)
            {
                table.ApplyAdvancedFilter(filter, param);
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        #region IAdvancedFiltering

        [HttpPost]
        public object TranslateFilterSyntax(string requestId, string id, [FromBody]object[] postData)
        {
            // Exactly four elements are needed: expression part as an integer, expression,
            // position and a JSON parameter array. Otherwise, or when no object has that id, the
            // action returns null.
            var serverTable = GetObjectByIdFromCache<IAdvancedFiltering>(requestId, id);
            if (serverTable != null && postData.Length == 4)
            {
                LlExpressionPart part = (LlExpressionPart)Convert.ToInt32(postData[0]);
                object expression = postData[1];
                int position = Convert.ToInt32(postData[2]);

                object[] parameters = null;
                using (var reader = new JsonTextReader(new System.IO.StringReader(postData[3].ToString())))
                {
                    // DateParseHandling.None keeps date-like strings in the parameters as strings
                    // instead of turning them into DateTime values.
                    reader.DateParseHandling = DateParseHandling.None;
                    var jArray = JArray.Load(reader);
                    parameters = jArray.ToObject<object[]>();
                }

                // The expression is passed by ref, so the reply carries both the translated value
                // and the expression as the table left it. A null translation is returned as null.
                var returnValue = serverTable.TranslateFilterSyntax(part, ref expression, position, parameters);
                if (returnValue != null)
                {
                    var transformResult = new TransformedFilterSyntaxElement(returnValue.ToString(), expression);
                    return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(transformResult)) };
                }

                return returnValue;
            }
            return null;
        }

        #region Aggregate-functions

        public object ExecuteNativeAggregateFunction(string requestId, string id, [FromBody]SerializableExecuteNativeAggregateFunctionArguments args)
        {
            var serverTable = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);
            // Tables without native aggregate support make the stub throw NotImplementedException,
            // which the error filter answers with 400.
            ExecuteNativeAggregateFunctionArguments realArgs = new ExecuteNativeAggregateFunctionArguments(args.Function, args.TableName, args.Expression, null, args.Distinct, args.Filter, args.FilterParameters, args.Parameter1, args.Parameter2, args.CurrentId);
            object returnValue = serverTable.ExecuteNativeAggregateFunction(realArgs);

            var wrappedReturnValue = new NativeAggregateFunctionResult(returnValue);

            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(wrappedReturnValue)) };
        }

        public HttpResponseMessage CheckNativeAggregateFunctionSyntaxArguments(string requestId, string id, [FromBody]SerializableExecuteNativeAggregateFunctionArguments args)
        {
            var serverTable = GetObjectByIdFromCache<SerializableServerTable>(requestId, id);

            CheckNativeAggregateFunctionSyntaxArguments realArgs = new CheckNativeAggregateFunctionSyntaxArguments(args.Function, args.TableName, args.Expression, null, args.Distinct, args.Filter, args.FilterParameters, args.Parameter1, args.Parameter2, null);
            var wrappedReturnValue = new CheckNativeAggregateFunctionResult();
            wrappedReturnValue.IsValid = serverTable.CheckNativeAggregateFunctionSyntax(realArgs);
            // ErrorText is read from realArgs after the check, so it carries whatever the check
            // set there.
            wrappedReturnValue.ErrorText = realArgs.ErrorText;


            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(wrappedReturnValue)) };
        }

        #endregion

        #endregion

        #endregion

        [HttpGet]
        [TraceInWebDesignerLog]
        public bool GetRemoveObjectsByRequestId(string requestId)
        {
            // Without a cached list, the action returns true and raises no event.
            var cacheList = GetObjectByIdFromCache<List<LlCacheObject>>(requestId);

            if (cacheList == null) return true;

            lock (_objectListLock)
            {
                foreach (LlCacheObject lco in cacheList)
                {
                    // Every stored IDisposable is disposed here. This can include a data provider
                    // cached by GetDatasourcePreparationData, not just table stubs.
                    if (lco.StoredObject is IDisposable)
                    {
                        (lco.StoredObject as IDisposable).Dispose();
                    }
                }
            }

            WebDesignerConfig.Logger.Info(LogCategory.DataProvider, "Requested to remove designer instance " + requestId);

            DefaultCache.Remove(requestId + "_webdesignerprovider_objects");

            // The event is raised on a thread-pool task, so the reply does not wait for its
            // handlers. Handler exceptions do not reach this request.
            new Task(() =>
            {
                OnCloseWebdesignerDataProvider?.Invoke(this, new CloseClientSessionEventArgs(requestId));
            }).Start();

            return true;
        }

        #endregion
        #region launch request related

        private static List<ErrorObjectList> _errorObjectList = new List<ErrorObjectList>();

        #endregion

        #region Events

        /// <summary>
        /// WebDesignerConfig's static constructor subscribes to this event and re-raises it as
        /// OnCloseDesignerSession.
        /// </summary>
        internal static event EventHandler<CloseClientSessionEventArgs> OnCloseWebdesignerDataProvider;

        #endregion
    }
}
