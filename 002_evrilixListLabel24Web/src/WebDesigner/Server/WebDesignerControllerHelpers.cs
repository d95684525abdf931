using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Security.Principal;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;

using LlExpressionPart = evrilix.ListLabel24.DataProviders.LlExpressionPart;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;
using evrilix.ListLabel24.Repository;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
  /// <summary>
  /// Supports inorder definition
  /// </summary>
  internal class SupportsPagingItem
  {
    string _dataProviderGuid;

    string _tableName;

    bool _supportsPaging;
    /// <summary>
    /// Gets the dataprovider guid.
    /// </summary>
    /// <value>
    /// The dataprovider guid.
    /// </value>
    public string DataproviderGuid
    {
      get
      {
        return this._dataProviderGuid;
      }
    }

    /// <summary>
    /// Gets the name of the table.
    /// </summary>
    /// <value>
    /// The name of the table.
    /// </value>
    public string TableName
    {
      get
      {
        return this._tableName;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="SupportsPagingItem"/> is paging supported.
    /// </summary>
    /// <value>
    ///   <c>true</c> if paging supported; otherwise, <c>false</c>.
    /// </value>
    public bool SupportsPaging
    {
      get
      {
        return this._supportsPaging;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SupportsPagingItem"/> class.
    /// </summary>
    /// <param name="dataProviderGuid">The data provider unique guid.</param>
    /// <param name="tableName">Name of the table.</param>
    /// <param name="supportsPaging">if set to <c>true</c> [supports paging].</param>
    public SupportsPagingItem(string dataProviderGuid, string tableName, bool supportsPaging)
    {
      this._dataProviderGuid = dataProviderGuid;
      this._tableName = tableName;
      this._supportsPaging = supportsPaging;
    }
  }

  /// <summary>
  /// Error obj.
  /// </summary>
  internal class ErrorObjectList
  {
    string _requestId;

    List<string> _errorList;

    public string RequestId
    {
      get
      {
        return this._requestId;
      }
    }

    public List<string> ErrorList
    {
      get
      {
        return this._errorList;
      }
    }

    public void AddError(string errorText)
    {
      this._errorList.Add(errorText);
    }

    public ErrorObjectList(string requestId)
    {
      this._requestId = requestId;
      this._errorList = new List<string>();
    }
  }

  /// <summary>
  /// A simple class that wraps all objects to be stored in a <see cref="LlCache"/>.
  /// </summary>
  internal class LlCacheObject
  {
    string _objectID;

    object _storedObject;

    /// <summary>
    /// Gets the object identifier.
    /// </summary>
    /// <value>
    /// The object identifier.
    /// </value>
    public string ObjectID
    {
      get
      {
        return this._objectID;
      }
    }

    /// <summary>
    /// Gets the stored object.
    /// </summary>
    /// <value>
    /// The stored object.
    /// </value>
    public object StoredObject
    {
      get
      {
        return this._storedObject;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LlCacheObject"/> class.
    /// </summary>
    /// <param name="objectID">The object identifier.</param>
    /// <param name="objectToStore">The object to store.</param>
    public LlCacheObject(string objectID, object objectToStore)
    {
      this._objectID = objectID;
      this._storedObject = objectToStore;
    }
  }

  /// <summary>
  /// Action filter for allow compression - Enable gzip compression of the responses.
  /// </summary>
  /// <seealso cref="ActionFilterAttribute" />
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Browsable(false)]
  public class AllowCompressionAttribute : ActionFilterAttribute
  {
    /// <summary>
    /// Called before the result is written: a caller that accepts gzip gets the result written to a
    /// buffer, which is compressed when the result has been written.
    /// </summary>
    /// <param name="context">The result context.</param>
    public override void OnResultExecuting(ResultExecutingContext context)
    {
      if (!WebDesignerConfig.DisableResponseCompression && context.HttpContext.Request.Headers.TryGetValue("Accept-Encoding", out var values) && values.Contains("gzip", StringComparer.InvariantCultureIgnoreCase))
      {
        context.HttpContext.Items[this] = context.HttpContext.Response.Body;
        context.HttpContext.Response.Body = new MemoryStream();
      }

      base.OnResultExecuting(context);
    }

    /// <summary>
    /// Called after the result is written.
    /// </summary>
    /// <param name="actContext">The execution context.</param>
    public override void OnResultExecuted(ResultExecutedContext actContext)
    {
      if (actContext.HttpContext.Items[this] is Stream responseStream)
      {
        byte[] responseContent = actContext.HttpContext.Response.Body.ReadAsByteArray();
        if (responseContent == null)
          responseContent = new byte[0];

        responseContent = CompressGzip(responseContent);

        //Writes the compressed response
        actContext.HttpContext.Response.Body = responseStream;
        actContext.HttpContext.Response.Headers["Content-Encoding"] = "gzip";
        actContext.HttpContext.Response.ContentLength = responseContent.Length;
        responseStream.Write(responseContent, 0, responseContent.Length);
      }

      base.OnResultExecuted(actContext);
    }

    /// <summary>
    /// Compress content stream using gzip.
    /// </summary>
    /// <param name="raw">Byte array to compress.</param>
    /// <returns>Compressed byte array from raw source.</returns>
    private static byte[] CompressGzip(byte[] raw)
    {
      using (MemoryStream memory = new MemoryStream())
      {
        using (GZipStream gzip = new GZipStream(memory, CompressionMode.Compress))
        {
          gzip.Write(raw, 0, raw.Length);
        }
        return memory.ToArray();
      }
    }
  }

  /// <summary>
  /// An Exception filter that logs any not handled exception thrown in the Webdesigner core and answers it with a JSON error.
  /// </summary>
  internal class WebDesignerControllerErrorHandlingAttribute : ExceptionFilterAttribute
  {
    /// <summary>
    /// Globally handles exceptions within the Webdesigner and return a special JSON response with a
    /// generic message; the exception itself goes to the log.
    /// </summary>
    /// <param name="context">The exception context object.</param>
    public override void OnException(ExceptionContext context)
    {
      WebDesignerConfig.Logger.Error(LogCategory.Webdesigner, "[WebDesigner] Error while handling a request: {0}", context.Exception);
      context.HttpContext.Response.StatusCode = 400;
      context.Result = new JsonResult(new { error = new { Message = "The Web Designer request could not be handled." } });
    }
  }
}
