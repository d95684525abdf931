/*
 * Exposes SharePoint lists as the tables of an IDataProvider, reading them through the server's
 * "_api" REST endpoint. Init loads the "lists" feed as Atom XML the first time tables or relations
 * are requested. It keeps lists that are not hidden and allow attachments, then adds the lists
 * those tables name in their _lookupLists. GetTable returns a fresh SharePointList copied from the
 * cached one. SendRestRequest and GetImage download over TimeoutWebClient with ConnectionTimeout,
 * and only SendRestRequest sends credentials; failures are logged and rethrown.
 */
#region Using directives
using evrilix.ListLabel24.DataProviders.Rest;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

#endregion

namespace evrilix.ListLabel24.DataProviders
{
	/// <summary>
	/// IDataProvider implementation for SharePoint lists.
	/// </summary>
	public sealed class SharePointDataProvider : IDataProvider, ISupportsLogger
	{
		private ILlLogger _logger;
		private bool _initialized = false;
		private List<ITable> _listSchemas;
		/// <summary>
		/// List id to list title for every table added in Init.
		/// </summary>
		internal Dictionary<string, string> _listIds;
		internal List<ITableRelation> _relations = new List<ITableRelation>();
		private string _username;
		private string _domain;
		private string _password;

		/// <summary>
		/// Returns the URL of the SharePoint server.
		/// </summary>
		public string Url { get; private set; }

		/// <summary>
		/// Gets/sets the timeout in seconds for a single connection attempt
		/// </summary>
		public int ConnectionTimeout { get; set; }

		/// <summary>
		/// Creates a new instance of the SharePointDataProvider.
		/// </summary>
		/// <param name="url">The URL of the SharePoint server</param>
		public SharePointDataProvider(string url)
			: this(url, "", "", "")
		{
		}

		/// <summary>
		/// Creates a new instance of the SharePointDataProvider with the specified user credentials.
		/// </summary>
		/// <param name="url">The URL of the SharePoint server</param>
		/// <param name="username">The username to use</param>
		/// <param name="password">The password to use</param>
		/// <param name="domain">The domain to use</param>
		public SharePointDataProvider(string url, string username, string password, string domain)
		{
			Url = url;
			_username = username;
			// Password and domain are normalized to empty; the username is kept as given because
			// an empty or null one means no credentials at all.
			_password = (password == null) ? string.Empty : password;
			_domain = (domain == null) ? string.Empty : domain;
			ConnectionTimeout = 10;
		}

		void Init()
		{
			// The flag is set after loading, so a failed load is tried again on the next access.
			if (_initialized)
				return;

			// Determine all visible non-document tables
			var response = SendRestRequest("lists", SharePointResponseType.Xml);
			_listSchemas = new List<ITable>();

			// A response not starting with '<' leaves the table list empty, yet the provider is
			// still marked initialized.
			if (response.StartsWith("<"))
			{
				var xml = new XmlDocument();
				// With no resolver, loading the XML fetches no external resources.
				xml.XmlResolver = null;
				xml.LoadXml(response);

				var xnm = new XmlNamespaceManager(xml.NameTable);
				// The prefixes map the Atom, OData data and OData metadata namespaces used by the
				// XPath queries below.
				xnm.AddNamespace("ns", "http://www.w3.org/2005/Atom");
				xnm.AddNamespace("d", "http://schemas.microsoft.com/ado/2007/08/dataservices");
				xnm.AddNamespace("m", "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");

				var entryNodes = xml.GetElementsByTagName("entry");
				_listIds = new Dictionary<string, string>();
				List<string> parentLists = new List<string>();
				Dictionary<string, XmlNode> additionalLists = new Dictionary<string, XmlNode>();
				foreach (XmlNode entryNode in entryNodes)
				{
					var contentNode = entryNode.SelectSingleNode("ns:content", xnm);
					var hidden = contentNode.SelectSingleNode("m:properties/d:Hidden", xnm);
					var enableAttachments = contentNode.SelectSingleNode("m:properties/d:EnableAttachments", xnm);
					var id = contentNode.SelectSingleNode("m:properties/d:Id", xnm);

					// Every entry, hidden ones included, is indexed by id so lookup targets can be
					// found later; a repeated id makes Dictionary.Add throw.
					additionalLists.Add(id.InnerText, entryNode);

					// The flags are compared with the lowercase strings "false" and "true" exactly
					// as serialized in the feed.
					if (hidden != null && hidden.InnerText == "false" && enableAttachments.InnerText == "true")
					{
						var title = contentNode.SelectSingleNode("m:properties/d:Title", xnm);
						if (title != null)
						{
							_listIds.Add(id.InnerText, title.InnerText);

							var llTable = new SharePointList(title.InnerText, this, false);
							// Ids of the lists this table looks up; they are resolved after all
							// entries are known.
							parentLists.AddRange(llTable._lookupLists);
							_listSchemas.Add(llTable);
						}
					}
				}

				foreach (var pList in parentLists)
				{
					// already attached
					if (_listIds.Keys.Contains(pList))
						continue;
					// A referenced id missing from the feed makes the indexer throw
					// KeyNotFoundException.
					var entryNode = additionalLists[pList];
					var contentNode = entryNode.SelectSingleNode("ns:content/m:properties/d:Title", xnm);
					_listIds.Add(pList, contentNode.InnerText);
					// Lookup targets are created with true as the third argument, unlike the
					// visible lists.
					_listSchemas.Add(new SharePointList(contentNode.InnerText, this, true));
				}
			}
			_initialized = true;
		}

		#region Logging

		private ILlLogger Logger => _logger ?? LoggingHelper.LlCoreDebugOutputLogger;

		public void SetLogger(ILlLogger logger, bool overrideExisting)
		{
			// The first logger set wins unless overrideExisting is true.
			if (_logger == null || overrideExisting)
				_logger = logger;
		}

		#endregion Logging

		#region IDataProvider Members

		bool IDataProvider.SupportsAnyBaseTable { get { return false; } }

		ReadOnlyCollection<ITableRelation> IDataProvider.Relations
		{
			get
			{
				this.Init();
				return _relations.AsReadOnly();
			}
		}

		ITableRelation IDataProvider.GetRelation(string relationName)
		{
			this.Init();
			// Exact, case-sensitive name match; null when no relation has that name.
			foreach (ITableRelation rel in _relations)
			{
				if (rel.RelationName == relationName)
				{
					return rel;
				}
			}
			return null;
		}

		ReadOnlyCollection<ITable> IDataProvider.Tables
		{
			get
			{
				this.Init();
				return _listSchemas.AsReadOnly();
			}
		}

		ITable IDataProvider.GetTable(string tableName)
		{
			this.Init();
			foreach (ITable llTable in _listSchemas)
			{
				if (llTable.TableName == tableName)
					return new SharePointList((SharePointList)llTable);
			}
			// table not found!
			return null;
		}

		#endregion IDataProvider Members

		#region Internals

		internal string SendRestRequest(string request, SharePointResponseType responseType)
		{
			using TimeoutWebClient wc = new TimeoutWebClient(ConnectionTimeout);
			if (responseType == SharePointResponseType.Json)
			{
				// The verbose JSON header is only sent for Json; Xml requests take the server's
				// default format.
				wc.Headers.Add("accept", "application/json;odata=verbose");
			}
			wc.Encoding = System.Text.Encoding.UTF8;
			if (string.IsNullOrEmpty(_username) == false)
			{
				wc.Credentials = new NetworkCredential(_username, _password, _domain);
			}
			
			// Use an explicit url variable here to debug more easily
			string url = string.Format("{0}/_api/{1}", Url, request);
			try
			{
				// Trimming lets Init test the first non-blank character for '<'.
				return wc.DownloadString(url).Trim();
			}
			catch (Exception ex)
			{
				Logger.Error(LogCategory.DataProvider, @"SharepointProvider: Exception while loading URL '{0}': {1}.", url, ex.ToString());
				// A bare throw keeps the original stack trace after the error is logged.
				throw;
			}
		}

		internal Image GetImage(string url)
		{
			using (TimeoutWebClient wc = new TimeoutWebClient(ConnectionTimeout))
			{
				// Uses the same timeout but sets no credentials or headers, unlike
				// SendRestRequest.
				return Image.FromStream(wc.OpenRead(url));
			}
		}

		#endregion
	}

	#region Helper classes
	internal class SharePointListRelation : ITableRelation
    {

		public string RelationName { get; private set; }

		public string ParentColumnName { get; private set; }

		public string ChildColumnName { get; private set; }

		public string ParentTableName { get; private set; }

		public string ChildTableName { get; private set; }

		/// <summary>
		/// The constructor takes the child column before the parent column, the reverse of the
		/// property order.
		/// </summary>
		public SharePointListRelation(string relationName, string parentTableName, string childTableName, string childColumnName, string parentColumnName)
		{
			RelationName = relationName;
			ParentTableName = parentTableName;
			ChildTableName = childTableName;
			ChildColumnName = childColumnName;
			ParentColumnName = parentColumnName;
		}
    }

    #endregion

}
