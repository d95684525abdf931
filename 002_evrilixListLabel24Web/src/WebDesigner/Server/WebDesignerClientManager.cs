/*
 * Keeps Web Designer sessions in the shared in-memory cache. Each WebdesignerInstance gets a new
 * GUID as its ID, and AddClientInstance stores the instance under that key with a 300-second
 * sliding expiration. GetClientInstance and RenewClientInstanceLifetime both read the entry, and
 * each read restarts that window. When the entry leaves the cache, the eviction callback disposes
 * the instance. Disposing it disposes an IDisposable data source and deletes its saved job state
 * file, if one exists.
 */
using System;
using System.Security.Principal;
using Microsoft.Extensions.Caching.Memory;
using evrilix.ListLabel24.DataProviders;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
  public class WebdesignerInstance : IWebDesignerInstance, IDisposable
  {
    private readonly string _instanceID;
    private  System.Collections.Generic.Dictionary<string, string> _filePath;

    public string ID
    {
      get { return this._instanceID; }
    }

    public bool ClientHasStarted { get; set; }

    public string ClientConfigData { get; set; }

    public string SavedJobStateFile { get; set; }

    public string ProjectFile { get; set; }

    public Repository.IRepository FileRepository { get; set; }

    public Action<byte[]> UploadCompleteAction { get; set; }

    public IDataProvider Datasource { get; set; }

    public System.Collections.Generic.Dictionary<string, string> FilePath
    {
      get
      {
        if (this._filePath is null)
        {
          this._filePath = new System.Collections.Generic.Dictionary<string, string>();
        }

        return this._filePath;
      }
    }

    public WebdesignerInstance()
    {
      // The GUID is the cache key used by WebdesignerClientManager, so two instances never share
      // an entry.
      this._instanceID = Guid.NewGuid().ToString();
    }
    
    private bool disposedValue;

    protected virtual void Dispose(bool disposing)
    {
      // The flag makes repeated calls, such as the eviction callback followed by an explicit
      // Dispose, do the cleanup only once.
      if (!this.disposedValue)
      {
        if (disposing)
        {
          // This runs only on an explicit Dispose. When called from the finalizer, the data source
          // is left alone because it may already have been finalized.
          if (this.Datasource != null && this.Datasource is IDisposable)
          {
            (this.Datasource as IDisposable).Dispose();
            this.Datasource = null;
          }
        }

        // The file is deleted on both the Dispose and finalizer paths. Any I/O error is swallowed,
        // so cleanup never throws.
        try
        {
          if (!string.IsNullOrEmpty(this.SavedJobStateFile) && System.IO.File.Exists(this.SavedJobStateFile))
          {
            System.IO.File.Delete(this.SavedJobStateFile);
          }
        }
        catch (Exception)
        {
        }
        
        this.disposedValue = true;
      }
    }

    ~WebdesignerInstance()
    {
      this.Dispose(disposing: false);
    }

    public void Dispose()
    {
      this.Dispose(disposing: true);
      System.GC.SuppressFinalize(this);
    }
  }

  internal class WebdesignerClientManager : IWebDesignerClientManager
  {
    /// <summary>
    /// Sliding lifetime in seconds. An instance not read for 300 seconds expires and is disposed.
    /// </summary>
    public const int DEFAULT_CLIENT_LIFETIME = 300;

    /// <summary>
    /// Returned to clients as the renewal interval in seconds, which is one fifth of the 300-second
    /// lifetime.
    /// </summary>
    public const int DEFAULT_CLIENT_LIFETIME_RENEW_INTERVAL = 60;

    public void AddClientInstance(IWebDesignerInstance instance)
    {
      WebDesignerConfig.Logger.Info(LogCategory.Webdesigner, "[WebDesigner] AddClientInstance(instanceID: " + instance.ID + ") [AppGuid: " + WebDesignerConfig.ApplicationInstanceGuid + "]");

      // NeverRemove keeps the entry from being dropped when the cache compacts under memory
      // pressure. Only expiry, explicit removal or replacement under the same key evicts it.
      MemoryCacheHelper.Default.Set(instance.ID, instance, new MemoryCacheEntryOptions()
      {
        SlidingExpiration = TimeSpan.FromSeconds(DEFAULT_CLIENT_LIFETIME),
        Priority = CacheItemPriority.NeverRemove,
        PostEvictionCallbacks =
        {
          new PostEvictionCallbackRegistration()
          {
            EvictionCallback = (key, value, reason, state) =>
            {
              // Make sure to clean up resources when evicted!
              // https://docs.microsoft.com/en-gb/aspnet/core/performance/caching/memory?view=aspnetcore-6.0#eviction-callbacks
              var evictedInstance = (IWebDesignerInstance) value;
              WebDesignerConfig.Logger.Debug(LogCategory.Webdesigner,
                "[WebDesigner] Removed client instance " + evictedInstance.ID + " from cached, triggering dispose. RemoveReason: " + reason);
              // Every eviction reason, including expiry and replacement, ends here, so the
              // instance is disposed whenever it leaves the cache.
              evictedInstance.Dispose();
            }
          }
        }
      });
    }

    public IWebDesignerInstance GetClientInstance(string designerInstanceID, IPrincipal userContext)
    {
      return MemoryCacheHelper.Default.Get(designerInstanceID) as IWebDesignerInstance;
    }

    public bool RenewClientInstanceLifetime(string designerInstanceID)
    {
      // The Get alone renews the lifetime because reading an entry restarts its sliding
      // expiration. It returns false once the session has expired.
      return MemoryCacheHelper.Default.Get(designerInstanceID) is IWebDesignerInstance;
    }

    public int GetRequiredLifetimeRenewalInterval()
    {
      return DEFAULT_CLIENT_LIFETIME_RENEW_INTERVAL;
    }
  }
}
