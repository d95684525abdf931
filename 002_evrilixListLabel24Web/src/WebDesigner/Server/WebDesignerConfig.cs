using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using evrilix.ListLabel24.Web.DataProviders;
using evrilix.ListLabel24.DataProviders;
using System.ComponentModel;
using System;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
  /// <summary>
  /// Configuration for the Webdesigner
  /// </summary>
  public static class WebDesignerConfig
  {
    /// <summary>
    /// The custom protocol used by the Webdesigner.
    /// </summary>
    public const string WEBDESIGNER_CUSTOM_PROTOCOL = "webdesigner24://";

    /// <summary>
    /// Unique ID of this application instance.
    /// </summary>
    internal static readonly string ApplicationInstanceGuid;

    /// <summary>
    /// Null until SetLogger is called. Logger then falls back to the debug output logger.
    /// </summary>
    private static ILlLogger _defaultLogger;

    /// <summary>
    /// Raised when datasources need to be (re)loaded.
    /// </summary>
    public static event EventHandler<UploadCompleteEventArgs> OnUploadComplete;

    /// <summary>
    /// Raised when a dataprovider (nothe: not datasource) need to be/can be disposed.
    /// </summary>
    public static event EventHandler<CloseClientSessionEventArgs> OnCloseDesignerSession;

    #region Webdesigner Route Settings params

    // Default appwide configurations
    // (for now, possible to overwrite this in a specific route)
    /// <summary>
    /// Prefix for the Route of the 'RealDataPreview'-RestApi.
    /// </summary>
    /// 
    internal static string RealDataPreviewRoutePrefix { get; private set; }

    /// <summary>
    /// Name of the 'RealDataPreview'-RestApi Route.
    /// </summary>
    internal static string RealDataPreviewRouteName { get; private set; }

    /// <summary>
    /// Name of the 'RealDataPreview'-RestApi Controller.
    /// </summary>
    internal static string RealDataPreviewControllerName { get; private set; }

    /// <summary>
    /// Prefix for the Route of the 'WebDesignerHandler'-RestApi.
    /// </summary>
    internal static string WebDesignerHandlerRoutePrefix { get; private set; }

    /// <summary>
    /// Name of the 'WebDesignerHandler'-RestApi Route.
    /// </summary>
    internal static string WebDesignerHandlerRouteName { get; private set; }

    /// <summary>
    /// Gets or sets the path to webdesigner setup file.
    /// Should be a configuration per webdesigner component instance as it is possible to define them seperately.
    /// </summary>
    public static string WebDesignerSetupFile { get; set; }

    /// <summary>
    /// Gets or sets the Information to activate List&Label.<br/>
    /// It can be an activation key 123-123-123.<br/>
    /// Or LlFilePath @"c:\licenses\mylicense.lic"<br/>
    /// It can also be the Licensing Information <see cref="evrilix.ListLabel24.LlGlobals.LicensingInfo"/>.
    /// </summary>
    public static string LicensingInfo { get; set; }

    /// <summary>
    /// Flag to ensure the routes have been registered.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(false)]
    [NotifyParentProperty(true)]
    private static bool RouteRegistered { get; set; }

    #endregion
    
    /// <summary>
    /// Gets or sets the authentication mode.
    /// </summary>
    /// <value>
    /// The authentication mode.
    /// </value>
    public static WebDesignerAuthenticationModes AuthenticationMode { get; set; } = WebDesignerAuthenticationModes.None;

    /// <summary>
    /// For CustomCookie authentication mode: The name of the cookie of which the value will be used as an ID
    /// </summary>
    public static string AuthenticationCustomCookieName { get; set; }

    /// <summary>
    /// Set to 'true' to disable response compression.
    /// </summary>
    public static bool DisableResponseCompression { get; set; }

    /// <summary>
    /// Set to false to disable Session State (not really needed and disabling it will improve performance of the WebDesigner component).
    /// </summary>
    public static bool EnableSessionState { get; set; }

    /// <summary>
    /// Gives the ability to provide a new implementation of the <see cref="IWebDesignerClientManager"/>. (e.g. use a distributed cache)
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public static IWebDesignerClientManager ClientManager { get; set; } = new WebdesignerClientManager(); // Default ClientManager that lasts until application is recycled

    /// <summary>
    /// Runs once, before the first use of WebDesignerConfig. Until then the controller's close
    /// event is not forwarded to OnCloseDesignerSession.
    /// </summary>
    static WebDesignerConfig()
    {
      WebDesignerController.OnCloseWebdesignerDataProvider += WebDesignerController_OnCloseClientSession;
      // The "D" format gives 32 hex digits in hyphenated groups, 36 characters in all.
      ApplicationInstanceGuid = Guid.NewGuid().ToString("D");
    }

    /// <summary>
    /// Handles the OnCloseClientSession event of the WebDesignerController class.
    /// </summary>
    private static void WebDesignerController_OnCloseClientSession(object sender, CloseClientSessionEventArgs e)
    {
      // With no subscribers nothing happens. The controller raises its event on a separate task,
      // so these handlers run off the request thread.
      OnCloseDesignerSession?.Invoke(sender, e);
    }

    internal static void TriggerOnUploadComplete(object sender, UploadCompleteEventArgs e)
    {
      // Does nothing when no handler is attached.
      OnUploadComplete?.Invoke(sender, e);
    }

    /// <summary>
    /// Registers required routes.
    /// </summary>
    /// <param name="routes">The current route builder instance</param>
    /// <param name="realDataPreviewRoutePrefix">The route prefix for the "real data preview" api.</param>
    /// <param name="realDataPreviewRouteName">Name of the route of the "real data preview" api.</param>
    /// <param name="realDataPreviewControllerName">Name of the controller of the "real data preview" api.</param>
    /// <param name="WebDesignerHandlerRoutePrefix">The prefix for the Route of the 'WebDesignerHandler'-RestApi. Default is 'WebDesignerHandler'</param>
    /// <param name="WebDesignerHandlerRouteName">The name for the Route of the 'WebDesignerHandler'-RestApi. Default is 'WebDesignerHandler'</param>
    public static void RegisterRoutes(IRouteBuilder routes, string realDataPreviewRoutePrefix = "WebDesigner", string realDataPreviewRouteName = "WebDesigner", string realDataPreviewControllerName = "WebDesigner", string WebDesignerHandlerRoutePrefix = "WebDesignerHandler", string WebDesignerHandlerRouteName = "WebDesignerHandler")
    {
      // The values are stored before mapping, so other code reading these properties sees the
      // prefixes that were actually registered.
      RealDataPreviewRoutePrefix = realDataPreviewRoutePrefix;
      RealDataPreviewRouteName = realDataPreviewRouteName;
      WebDesignerConfig.WebDesignerHandlerRoutePrefix = WebDesignerHandlerRoutePrefix;
      WebDesignerConfig.WebDesignerHandlerRouteName = WebDesignerHandlerRouteName;
      RealDataPreviewControllerName = realDataPreviewControllerName;

      // With the defaults, "WebDesigner/WebDesigner/GetTable/abc/xyz" maps to controller
      // WebDesigner, action GetTable, requestId "abc" and id "xyz". requestId is a required
      // segment. The three identifiers after it are optional and fill the action parameters of the
      // same names.
      routes.MapRoute(realDataPreviewRouteName, RealDataPreviewRoutePrefix + "/{controller}/{action=Index}/{requestId}/{id?}/{secondIdentifier?}/{thirdIdentifier?}");

      // This route has no requestId segment, only an optional id.
      routes.MapRoute(WebDesignerConfig.WebDesignerHandlerRouteName, WebDesignerConfig.WebDesignerHandlerRoutePrefix + "/{controller}/{action=Index}/{id?}");

      // CheckForValidConfig only looks at this flag. It does not check which routes were mapped.
      RouteRegistered = true;
    }

    /// <summary>
    /// The route check comes first. File.Exists returns false for a null or empty path, so an unset
    /// WebDesignerSetupFile fails the second check.
    /// </summary>
    internal static void CheckForValidConfig()
    {
      if (!RouteRegistered)
      {
        throw new ListLabelException("The required routes for List & Label Webdesigner are not registered. Please call WebDesignerConfig.RegisterRoutes().");
      }

      if (!System.IO.File.Exists(WebDesignerSetupFile))
      {
        throw new ListLabelException("WebDesignerConfig.WebDesignerSetupFile must be set to an absolute file path which is accessible for the web application process.");
      }
    }

    /// <summary>
    /// Gets the logger in use, falling back to the default debug output logger.
    /// </summary>
    internal static ILlLogger Logger
    {
      get
      {
        return _defaultLogger ?? LoggingHelper.LlCoreDebugOutputLogger;
      }
    }

    /// <summary>
    /// Sets the logger.
    /// </summary>
    /// <param name="logger">The logger to use.</param>
    /// <param name="overrideExisting">if set to <c>true</c> an already set logger is replaced.</param>
    public static void SetLogger(ILlLogger logger, bool overrideExisting)
    {
      // With overrideExisting false, the first logger set stays in place. Passing null with
      // overrideExisting true clears it, and Logger then falls back to the debug output logger.
      _defaultLogger = _defaultLogger == null || overrideExisting ? logger : _defaultLogger;
    }
  }

  /// <summary>
  /// Internal EventArgs class for when a new IDataProvider needs to be instantiated.
  /// </summary>
  public sealed class RequestDataProviderEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RequestDataProviderEventArgs"/> class.
    /// </summary>
    /// <param name="dataProviderID">The data provider guid (also provided by the ListLabel project, in the 'projektdaten.lst' file, in the NODE element of a List&Label ProjectFile (for example: {34A1640C-CB0B-479A-8B13-91021D1104A0}.</param>
    /// <param name="requestId">The original request id (from Webdesigner).</param>
    public RequestDataProviderEventArgs(string dataProviderID, string requestId)
    {
      // The data provider id is exposed as DataSourceID.
      this.DataSourceID = dataProviderID;
      this.RequestId = requestId;
    }

    /// <summary>
    /// The DataSourceGuid.
    /// </summary>
    public string DataSourceID { get; private set; }

    /// <summary>
    /// The request id.
    /// </summary>
    public string RequestId { get; private set; }

    /// <summary>
    /// The <see cref="IDataProvider"/> to be injected.
    /// </summary>
    public IDataProvider DataProvider { get; set; }
  }

  /// <summary>
  /// Carries the requestId of the session being closed. The controller raises it after that
  /// session's cached objects have been disposed.
  /// </summary>
  public sealed class CloseClientSessionEventArgs : EventArgs
  {
    public CloseClientSessionEventArgs(string requestID)
    {
      this.RequestID = requestID;
    }

    public string RequestID { get; private set; }
  }

  /// <summary>
  /// Args for when an upload is complete.
  /// </summary>
  public class UploadCompleteEventArgs : EventArgs
  {
    private string _ReportPath;

    /// <summary>
    /// The path is fixed at construction and is read-only afterwards.
    /// </summary>
    public UploadCompleteEventArgs(string reportPath)
    {
      this._ReportPath = reportPath;
    }

    /// <summary>
    /// Gets the report path passed in the constructor.
    /// </summary>
    public string ReportPath
    {
      get
      {
        return this._ReportPath;
      }
    }
  }
}
