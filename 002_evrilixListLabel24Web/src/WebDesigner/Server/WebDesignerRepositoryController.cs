/*
 * Serves one client instance's file repository over HTTP. It lists items, returns an item's
 * metadata, deletes items, locks or unlocks them, streams item content down and stores uploaded
 * content. Each action first checks the id as a GUID, and the repoItemID or the model state, then
 * resolves the repository through the client manager for the current User. Those checks throw
 * outside the try blocks, so they surface as 400 or 410. Failures inside the repository are logged
 * and returned as status 520, with the exception as JSON. Logging falls back to a dummy logger
 * until SetLogger is called.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Web.Http;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Repository;
using evrilix.ListLabel24.Web.Static;
using evrilix.ListLabel24.Web.WebDesigner.Client;
using evrilix.ListLabel24.Web.DataProviders;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.ComponentModel.Design;
using Microsoft.AspNetCore.Authorization;

namespace evrilix.ListLabel24.Web.WebDesigner.Server;

/// <summary>
/// This class is used intenally. 
/// </summary>
[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
[AuthorizeIfRequired]
#pragma warning disable CS1591
public class WebDesignerRepositoryController : ControllerBase, ISupportsLogger
{
    /// <summary>
    /// Read once from WebDesignerConfig in the constructor. A later change to
    /// WebDesignerConfig.ClientManager does not reach an existing controller instance.
    /// </summary>
    private readonly IWebDesignerClientManager _clientManager;
    
    public WebDesignerRepositoryController()
    {
        _clientManager = WebDesignerConfig.ClientManager;
    }

    /// <summary>
    /// The nonstandard status 520 with a Json.NET-serialized exception body keeps repository
    /// failures distinct from the 400 and 410 responses thrown before the try blocks.
    /// </summary>
    private HttpResponseMessage SerializeException(Exception e)
    {
        return new HttpResponseMessage((HttpStatusCode)520)
        {
            Content = new StringContent(
                JsonConvert.SerializeObject(e))
        };
    }



    /// <summary>
    /// A lookup that finds no instance and one that finds an instance without a FileRepository both
    /// end as 410 Gone. Only the body text tells them apart.
    /// </summary>
    private IRepository GetRepositoryOfClient(string clientID)
    {
        var clientInstance = _clientManager.GetClientInstance(clientID, User);
        if (clientInstance == null)
        {
            throw new HttpResponseException(
                new HttpResponseMessage(HttpStatusCode.Gone) 
                {   
                    Content = new StringContent("Unknown Client Instance ID") 
                });
        }

        if (clientInstance.FileRepository == null)
        {
            throw new HttpResponseException(
                new HttpResponseMessage(HttpStatusCode.Gone) 
                {   
                    Content = new StringContent("No repository available for this client instance.") 
                });
        }

        return clientInstance.FileRepository;
    }

    #region Get/Set Item Metadata

    [HttpGet]
    public HttpResponseMessage GetItems(string id)
    {
        // This is thrown outside the try, so a malformed id becomes 400 and is never turned into a
        // 520 response.
        if (!WebHelper.IsValidGuid(id))
        {
            throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        Logger.Info(LogCategory.RepositoryDesigner, "RepositoryController: GetItems(ClientInstance: {0}): Loading items.", id);
        IRepository repository = GetRepositoryOfClient(id);
        try
        {
            // Select is deferred, so the items are wrapped only while SerializeObject enumerates
            // them. That still happens inside the try, so failures during wrapping are caught.
            IEnumerable<WebdesignerRepositoryItem> items =
                repository.GetAllItems().Select((item) => new WebdesignerRepositoryItem(item));
            return new HttpResponseMessage { Content = new StringContent(JsonConvert.SerializeObject(items)) };
        }
        catch (Exception e)
        {
            Logger.Error(LogCategory.RepositoryDesigner, "RepositoryController: GetItems(ClientInstance: {0}): Could not load items: {1}", id, e);
            return SerializeException(e);
        }
    }


    public HttpResponseMessage GetItemMetadata(string id, string repoItemID)
    {
        if (!WebHelper.IsValidGuid(id) ||
            !RepositoryItem.IsValidItemId(repoItemID))
        {
            throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        Logger.Info(LogCategory.RepositoryDesigner, "RepositoryController: GetItemMetadata(ClientInstance: {0}, RepoItem: '{1}')", id, repoItemID);
        IRepository repository = GetRepositoryOfClient(id);
        try
        {
            var item = repository.GetItem(repoItemID);
            // Unlike GetItems, the metadata result also carries the item's IsEmpty flag.
            WebdesignerRepositoryItem resultItem = new WebdesignerRepositoryItem(item)
            {
                IsEmpty = item.IsEmpty
            };
            
            return new HttpResponseMessage { Content = new StringContent(JsonConvert.SerializeObject(resultItem)) };
        }
        catch (Exception e)
        {
            Logger.Error(LogCategory.RepositoryDesigner, "RepositoryController: GetItems(ClientInstance: {0}): Could not load items: {1}", id, e);
            return SerializeException(e);
        }
    }

    #endregion

    #region Delete Items/Lock

    [HttpPost]
    public HttpResponseMessage DeleteItem(string id, string repoItemID)
    {
        if (!WebHelper.IsValidGuid(id) ||
            !RepositoryItem.IsValidItemId(repoItemID))
        {
            throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        IRepository repository = GetRepositoryOfClient(id);

        try
        {
            Logger.Info(LogCategory.RepositoryDesigner, "RepositoryController: DeleteItem(ClientInstance: {0}, RepoItem: '{1}')", id, repoItemID);
            repository.DeleteItem(repoItemID);
            // Success returns an empty 200 body.
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (Exception e)
        {
            Logger.Error(LogCategory.RepositoryDesigner, "RepositoryController: DeleteItem(ClientInstance: {0}, RepoItem: '{1}'): Error while deleting item: {2}", id, repoItemID, e);
            return SerializeException(e);
        }
    }

    [HttpPost]
    public HttpResponseMessage SetLockState(string id, string repoItemID, [FromBody] SetLockStateParameters setLockParams)
    {
        if (!WebHelper.IsValidGuid(id) ||
            !RepositoryItem.IsValidItemId(repoItemID))
        {
            throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        IRepository repository = GetRepositoryOfClient(id);

        try
        {
            // If binding leaves setLockParams null, this dereference throws inside the try and
            // ends as 520. That is also why the catch uses ?. on it.
            Logger.Info(LogCategory.RepositoryDesigner, "RepositoryController: SetLockState(ClientInstance: {0}, RepoItem: '{1}', AcquireLock: {2})", id, repoItemID, setLockParams.AquireLock);
            // Only acquiring returns a JSON body, holding WasLocked from LockItem. Releasing
            // returns an empty 200.
            if (setLockParams.AquireLock)
            {
                var resultParams = new SetLockStateParameters
                {
                    WasLocked = repository.LockItem(repoItemID)
                };

                return new HttpResponseMessage { Content = new StringContent(JsonConvert.SerializeObject(resultParams)) };
            }
            else
            {
                repository.UnlockItem(repoItemID);
                return new HttpResponseMessage(HttpStatusCode.OK);
            }
        }
        catch (Exception e)
        {
            Logger.Error(LogCategory.RepositoryDesigner, "RepositoryController: SetLockState(ClientInstance: {0}, RepoItem: '{1}', AcquireLock: {2}): Error while (un)locking item: {3}", id, repoItemID, setLockParams?.AquireLock, e);
            return SerializeException(e);
        }
    }

    #endregion

    #region Load/Store Item Content

    [HttpGet]
    public HttpResponseMessage LoadItemContent(string id, string repoItemID)
    {
        if (!WebHelper.IsValidGuid(id) ||
            !RepositoryItem.IsValidItemId(repoItemID))
        {
            throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        IRepository repository = GetRepositoryOfClient(id);

        try
        {
            Logger.Info(LogCategory.RepositoryDesigner, "RepositoryController: LoadItemContent(ClientInstance: {0}, RepoItem: '{1}')", id, repoItemID);
            // The callback runs only when the response body is written, after this method has
            // returned. Errors in LoadItem are logged and thrown on, so the response fails
            // instead of ending as a success. The outer catch covers building the response, not
            // loading the item.
            var result = new PushStreamContent((responseStream, httpContent, streamContext) =>
            {
                try {
                    repository.LoadItem(repoItemID, responseStream, CancellationToken.None);
                }
                catch (Exception e)
                {
                    Logger.Error(LogCategory.RepositoryDesigner, "RepositoryController: LoadItemContent(ClientInstance: {0}, RepoItem: '{1}'): Error while loading item: {2}", id, repoItemID, e);
                    throw;
                }
                finally
                {
                    // Closing the stream ends the pushed body, so the response completes. This
                    // happens on both success and failure.
                    responseStream.Close();
                }
            });
            // Headers must be set here, before returning, because the body is only written later
            // by the callback.
            result.Headers.ContentType =
                new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = result,
            };
        }
        catch (Exception e)
        {
            Logger.Error(LogCategory.RepositoryDesigner, "RepositoryController: LoadItemContent(ClientInstance: {0}, RepoItem: '{1}'): Error while serving item: {2}", id, repoItemID, e);
            return SerializeException(e);
        }
    }


    [HttpPost]
    public HttpResponseMessage StoreItemContent(string id, [FromBody] StoreRepoItemItemArgs storeParams)
    {
        // Here ModelState stands in for the repoItemID check the other actions make, because the
        // item ID arrives in the body as InternalID.
        if (!WebHelper.IsValidGuid(id) ||
            !ModelState.IsValid)
        {
            throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        var fileRepo = GetRepositoryOfClient(id);
        try
        {
            Logger.Info(LogCategory.RepositoryDesigner, "RepositoryController: StoreItemContent(ClientInstance: {0}, RepoItem: '{1}', Type: '{2}')", id, storeParams?.InternalID, storeParams?.Type);
            Logger.Debug(LogCategory.RepositoryDesigner, "Payload Length: {0} bytes", storeParams?.Payload?.Length);

            // The payload array is used as the stream's buffer without copying and is not
            // writable. A null Payload despite the ! makes the MemoryStream constructor throw
            // ArgumentNullException, which is caught below as 520.
            using (var payloadStream = new MemoryStream(storeParams.Payload!, false))
            {
                var repoItem = new RepositoryItem(storeParams.InternalID, storeParams.Descriptor, storeParams.Type, storeParams.LastModificationUTC);
                // CreateOrUpdateItem reads the payload inside the using block, before the stream
                // is disposed.
                fileRepo.CreateOrUpdateItem(repoItem, null, payloadStream);
            }

            return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (Exception e)
        {
            Logger.Error(LogCategory.RepositoryDesigner, "RepositoryController: StoreItemContent(ClientInstance: {0}, RepoItem: '{1}'): Error while storing item: {2}", id, storeParams?.InternalID, e);
            return SerializeException(e);
        }
    }
#pragma warning restore CS1591

#endregion

    #region ISupportsLogger
    private ILlLogger _logger;
    /// <summary>
    /// Until SetLogger supplies a logger, calls go to LoggingHelper.DummyLogger, so Logger never
    /// returns null.
    /// </summary>
    private ILlLogger Logger => _logger ?? LoggingHelper.DummyLogger;
    /// <summary>
    /// Sets a logger to the class
    /// </summary>
    /// <param name="logger">Logger</param>
    /// <param name="overrideExisting">Indicates, if an existing logger is to be overridden.</param>
    public void SetLogger(ILlLogger logger, bool overrideExisting)
    {
        // The first logger is always taken; later calls replace it only with overrideExisting set.
        // For example, SetLogger(a, false) then SetLogger(b, false) keeps a.
        if (_logger == null || overrideExisting)
        {
            _logger = logger;
        }
    }
    #endregion
}
