using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace evrilix.ListLabel24.Repository
{
	/// <summary>
	/// A store of projects and the files they use, handed in by the application (for example a database
	/// or a folder). Items are addressed by their repository ID.
	/// </summary>
	public interface IRepository
	{
		IEnumerable<RepositoryItem> GetAllItems();
		RepositoryItem GetItem(string id);
		void LoadItem(string id, Stream destinationStream, CancellationToken cancelToken);
		void CreateOrUpdateItem(RepositoryItem item, string userContext, Stream sourceStream);
		void DeleteItem(string id);
		bool LockItem(string id);
		void UnlockItem(string id);
	}

	/// <summary>The description of one repository item.</summary>
	public class RepositoryItem
	{
		public RepositoryItem(string internalID, string descriptor, string type, DateTime lastModificationUTC)
		{
			InternalID = internalID;
			Descriptor = descriptor;
			Type = type;
			LastModificationUTC = lastModificationUTC;
		}

		public string InternalID { get; }
		public string Descriptor { get; set; }
		public string Type { get; }
		public DateTime LastModificationUTC { get; set; }

		/// <summary>True for an item that has been registered but holds no content yet.</summary>
		public bool IsEmpty { get; set; }

		/// <summary>Repository IDs have the form "repository://{guid}".</summary>
		public static bool IsValidItemId(string id)
		{
			return LlCore.IsRepositoryID(id) && Guid.TryParse(id.Substring("repository://".Length).Trim('{', '}'), out _);
		}
	}
}
