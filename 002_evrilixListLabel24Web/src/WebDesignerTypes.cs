using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Net;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using evrilix.ListLabel24.DataProviders;
using Microsoft.Extensions.Caching.Memory;
using evrilix.ListLabel24.Repository;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.ComponentModel;
using Microsoft.AspNetCore.Http.Features;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Html;

namespace evrilix.ListLabel24.Web
{
    /// <summary>
    /// Numeric ids of string resources, passed as the uID of LoadString; members are not listed in
    /// value order, so rely on the explicit numbers, not on position.
    /// </summary>
    enum LlWebResources : int
    {
        IDS_WEBDESIGNER_WEB_DOWNLOAD_AND_INSTALL_DESCRIPTION = 33452,
        IDS_WEBDESIGNER_WEB_DESIGNER_START_FAILED = 33451,
        IDS_RP_EMPTY = 16118,
        IDS_WEBDESIGNER_WEB_SESSION_INVALID = 33449,
        IDS_WEBDESIGNER_WEB_ASK_IF_DESIGNER_SHOULD_BE_CLOSED = 33448,
        IDS_WEBDESIGNER_WEB_CONNECTION_TEST = 33447,
        IDS_WEBDESIGNER_WEB_LOADING_DATASOURCE_DETAIL = 33446,
        IDS_WEBDESIGNER_WEB_LOADING_DATASOURCES = 33445,
        IDS_WEBDESIGNER_WEB_LOADING_PROJECT_FILE = 33444,
        IDS_WEBDESIGNER_WEB_LOAD_CONFIGURATION_FILE = 33443,
        IDS_WEBDESIGNER_WEB_NO_ONUPDATESTATUS_EVENT_HANDELED = 33442,
        IDS_WEBDESIGNER_WEB_ERROR_OCCURED = 33441,
        IDS_WEBDESIGNER_WEB_RETRY_MESSAGEBOX = 33439,
        IDS_WEBDESIGNER_WEB_DOWNLOAD_WEB_DESIGNER = 33438,
        IDS_WEBDESIGNER_WEB_OK_CLOSE = 33437,
        IDS_WEBDESIGNER_WEB_NOT_SUPPORTED_DESCRIPTION = 33436,
        IDS_WEBDESIGNER_WEB_NOT_SUPPORTED = 33435,
        IDS_WEBDESIGNER_WEB_DESIGNER_TITLE = 33434,
        IDS_WEBDESIGNER_WEB_DESIGNER_WAS_STARTED = 33433,
        IDS_WEBDESIGNER_WEB_PLEASE_BE_PATIENT = 33432,
        IDS_WEBDESIGNER_WEB_DESIGNER_IS_STARTING = 33430,
    }

    /// <summary>
    /// LoadString fills lpBuffer up to nBufferMax characters and returns the copied length, with
    /// zero when the id is not found; SetLastError lets the caller read the failure code
    /// afterwards.
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// Windows-only import from User32; on other platforms calling LoadString fails at runtime
        /// rather than at compile time.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);


    }
}
namespace evrilix.ListLabel24.Web.WebDesigner
{
    /// <summary>
    /// Explicit values let the format travel as a plain number between client and server;
    /// renumbering breaks callers that exchange the integer.
    /// </summary>
    public enum WebDesignerExtensionClassInputValueFormat
    {
        Plain = 0,
        JsonSerializableObject = 1,
        File = 2,
        ListLabel = 3
    }


    /// <summary>
    /// Numbered explicitly so the kind can be stored or sent as an integer.
    /// </summary>
    public enum WebDesignerExtensionType
    {
        DesignerObject = 0,
        DesignerFunction = 1
    }
}
namespace evrilix.ListLabel24.Web.WebDesigner.Client
{
    #region Enums


    /// <summary>
    /// Enumeration of all possibly occurring error codes.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public enum ErrorCode
    {
        /// <summary>
        /// Error loading the internal data sources
        /// </summary>
        Error_LoadDataSources,
        /// <summary>
        /// Error loading the project file
        /// </summary>
        Error_LoadProjectFile,
        /// <summary>
        /// Error setting the Designer GUID
        /// </summary>
        Error_SetDesignerGuid,
        /// <summary>
        /// The Client Designer Version does not match the Server Designer Version
        /// </summary>
        Error_WrongWebDesignerServerVersion,
        /// <summary>
        /// Error during connection test
        /// </summary>
        Error_ConnectionTest,
        /// <summary>
        /// Error Parsing the passed Client Designer Configuration 
        /// </summary>
        Error_ParsingConfigurationFile,
        /// <summary>
        /// Error Loading the Client Designer Configuration from the Server 
        /// </summary>
        Error_LoadConfigurationFileFromServer,
        /// <summary>
        /// Error: A Designer for the same Session already started 
        /// </summary>
        Error_DesignerForSessionAlreadyStarted,
        /// <summary>
        /// No declared Error 
        /// </summary>
        Error_NoError,
        /// <summary>
        /// The Communication with the Server failed during uploading project, data source(s)
        /// </summary>
        Error_ProjectUploadFailed,
        /// <summary>
        /// The Server returned a 401 Unauthorized. To propagate unauthorized  mode, the error input parameter can be  set to HttpStatusCode.Unauthorized
        /// </summary>
        Error_Unauthorized,
        /// <summary>
        /// The error contains a user dislayable exception message, the server is sending back.
        /// </summary>
        Error_SeeUserDisplayableException,
    }


    /// <summary>
    /// Members take implicit values 0 to 2, so inserting one before ERROR shifts every later value.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public enum StatusCode
    {
        OK,
        WARNING,
        ERROR
    }


    #endregion
}
namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    /// <summary>
    /// None is 0, so an unset field defaults to no authentication; later members are numbered
    /// implicitly from 1, so new modes go at the end.
    /// </summary>
    public enum WebDesignerAuthenticationModes
    {
        None = 0,
        Automatic,
        Forms,
        Windows,
        AspNetIdentityOrOWIN,
        CustomCookie,
    }


    /// <summary>
    /// Ordinals from StringType up follow declaration order; Unknown sits at 1000, away from them,
    /// so members added before it keep it unchanged.
    /// </summary>
    enum SupportedType
    {
        StringType,
        Int16Type,
        Int32Type,
        Int64Type,
        DoubleType,
        DateTimeType,
        ByteArrayType,
        BooleanType,
        DecimalType,
        GuidType,
        ByteType,
        SingleType,
        TimeSpan,
        IPAddress,
        Unknown = 1000
    }


    /// <summary>
    /// Core options set on the job, one call per numeric or string option.
    /// </summary>
    public interface IClientJobOptions
    {
        void SetCoreOption(LlOption option, int value);
        void SetCoreOptionString(LlOptionString option, string value);
    }


    /// <summary>
    /// Tracks designer instances by their ID string so later requests can find them again.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public interface IWebDesignerClientManager
    {
        void AddClientInstance(IWebDesignerInstance instance);
        /// <summary>
        /// The user context is passed with the ID, so a lookup can depend on who asks as well as on
        /// the ID.
        /// </summary>
        IWebDesignerInstance GetClientInstance(string designerInstanceID, System.Security.Principal.IPrincipal userContext);
        /// <summary>
        /// Interval the client has to keep to when calling RenewClientInstanceLifetime.
        /// </summary>
        int GetRequiredLifetimeRenewalInterval();
        /// <summary>
        /// The bool reports whether the instance with this ID had its lifetime renewed.
        /// </summary>
        bool RenewClientInstanceLifetime(string designerInstanceID);
    }

    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public interface IWebDesignerInstance : IDisposable
    {
        string ID { get; }
        
        IDataProvider Datasource { get; }

        string ClientConfigData { get; set; }

        string SavedJobStateFile { get; set; }

        IRepository FileRepository { get; }

        string ProjectFile { get; }

        /// <summary>
        /// Receives the uploaded content as a byte array.
        /// </summary>
        Action<byte[]> UploadCompleteAction { get; }

        /// <summary>
        /// Maps a string key to a file path string.
        /// </summary>
        Dictionary<string, string> FilePath { get; }
    }
}
