/*
 * Downloads a document from a URL on first use and answers every table and relation query through
 * an XML or JSON provider built from it. Each IDataProvider member calls Init, which downloads
 * with the configured headers, timeout and optional credentials, then keeps the resulting provider
 * until Url changes. Setting Url clears the initialized flag and marks the current provider's
 * volatile tables as needing refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Text;
using System.Xml;

namespace evrilix.ListLabel24.DataProviders
{
  public sealed class RestDataProvider : IDataProvider, ISupportsLogger, ISupportsParameters
  {
    string _username = "";
    string _domain = "";
    string _password = "";
    string _url;
    public const int defaultTimeout = 10;

    public string Url
    {
      get { return _url; }
      private set
      {
        _url = value;
                // Clearing the flag makes the next query download again; tables handed out by the
                // old provider are flagged as needing refresh.
                _initialized = false;
                if (_provider is not null)
                {
                  foreach (ITable table in _provider.Tables)
                  {
                    if (table is IVolatileTable volatileTable)
                  {
                    volatileTable.NeedsRefresh = true;
                  }
                }
              }
      }
    }

    public int ConnectionTimeout { get; set; }

    public WebHeaderCollection Headers { get; set; }

    public RestDataProvider( string url )
      : this( url, "", "", "" )
    {
    }

    readonly DefaultParameterBinder _parameterBinder = new DefaultParameterBinder();

    public RestDataProvider( string url, string username, string password, string domain )
    {
      // Url is set through the binder, which holds the initial value that ResetToInitialValues
      // restores after a failed download.
      _parameterBinder.BindProperty( this, nameof( Url ), url );
      _username = username;
      // A null password or domain becomes empty, but username is stored as given; a null or empty
      // username means Init sends no credentials.
      _password = password is null ? "" : password;
      _domain = domain is null ? "" : domain;

      ConnectionTimeout = defaultTimeout;
    }

    bool _initialized;
    ILlLogger _logger;
    IDataProvider _provider;

    bool IDataProvider.SupportsAnyBaseTable => false;

    IParameterBinder ISupportsParameters.ParameterBinder => _parameterBinder;

    bool ISupportsParameters.IsParametrized => _parameterBinder.HasBindings;

    void Init()
    {
      // Once a download has succeeded, later calls reuse the cached provider.
      if ( _initialized )
        return;

      using var webClient = new TimeoutWebClient( ConnectionTimeout ) { Headers = Headers, Encoding = Encoding.UTF8 };

      if ( !string.IsNullOrEmpty( _username ) )
        webClient.Credentials = new NetworkCredential( _username, _password, _domain );

      try
      {
        string documentText = webClient.DownloadString( Url ).Trim();
        // The choice rests only on the first character after trimming: "<?xml ..." or "<root>"
        // gives XML, while "[...]" or "{...}" goes to the JSON provider.
        if ( documentText.StartsWith( "<" ) )
        {
          var doc = new XmlDocument();
          doc.LoadXml( documentText );
          _provider = new XmlDataProvider( doc );
          ( _provider as XmlDataProvider ).FlattenStructure = true;
          ( _provider as XmlDataProvider ).FlattenNodesWithNoAttributes = true;

        }
        else
        {
          _provider = new JsonDataProvider( documentText );
        }
      }
      catch ( Exception ex )
      {
        Logger.Error( LogCategory.DataProvider, "RestDataProvider: Exception while loading document ('{0}'): {1}. Resetting URL to default.", Url, ex );
        // Restores the bound parameters (if any) before rethrowing; _initialized stays false, so a
        // later access tries the download again.
        if ( _parameterBinder.HasBindings )
          _parameterBinder.ResetToInitialValues();
        throw;
      }

      // This line is reached only when the download and parse succeed, so a failure leaves the
      // next call to retry.
      _initialized = true;
    }

    /// <summary>
    /// Falls back to the debug output logger until SetLogger supplies one.
    /// </summary>
    ILlLogger Logger => _logger ?? LoggingHelper.LlCoreDebugOutputLogger;

    public void SetLogger( ILlLogger logger, bool overrideExisting )
    {
      // The first logger set is kept unless overrideExisting is true.
      if ( _logger is null || overrideExisting )
        _logger = logger;
    }

    ReadOnlyCollection<ITable> IDataProvider.Tables
    {
      // Because Init runs first, reading Tables can throw whatever the download or parse throws.
      get { Init(); return _provider.Tables; }
    }

    ReadOnlyCollection<ITableRelation> IDataProvider.Relations
    {
      get { Init(); return _provider.Relations; }
    }

    ITable IDataProvider.GetTable( string tableName )
    {
      Init();
      return _provider.GetTable( tableName );
    }

    ITableRelation IDataProvider.GetRelation( string relationName )
    {
      Init();
      return _provider.GetRelation( relationName );
    }
  }
}
