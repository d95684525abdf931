/*
 * Stores each repository item as two files in one folder. PathOf maps an id to a file name, and
 * every other method builds on it: the .bin file holds the content and the .json file the
 * serialized RepositoryItem. Lock state lives in a static set keyed by path, so it is shared by
 * every instance in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using evrilix.ListLabel24.Repository;
using Newtonsoft.Json;

namespace WebHost
{
	/// <summary>
	/// The repository the example hands to its designer instances: each item is a content file
	/// "{guid}.bin" and a description "{guid}.json" in one folder; locks last while the host runs.
	/// </summary>
	public class FolderRepository : IRepository
	{
		private readonly string _folder;
		private static readonly HashSet<string> Locks = new HashSet<string>();

		public FolderRepository(string folder)
		{
			_folder = folder;
			Directory.CreateDirectory(folder);
		}

		private string PathOf(string id, string extension)
		{
			return Path.Combine(_folder, Guid.Parse(id.Substring("repository://".Length).Trim('{', '}')).ToString("N") + extension);
		}

		public IEnumerable<RepositoryItem> GetAllItems()
		{
			// Only descriptions are read here, so a .bin file without its .json never shows up in
			// the list.
			return Directory.GetFiles(_folder, "*.json").Select(file => JsonConvert.DeserializeObject<RepositoryItem>(File.ReadAllText(file))).ToList();
		}

		public RepositoryItem GetItem(string id)
		{
			string file = PathOf(id, ".json");
			return File.Exists(file) ? JsonConvert.DeserializeObject<RepositoryItem>(File.ReadAllText(file)) : null;
		}

		public void LoadItem(string id, Stream destinationStream, CancellationToken cancelToken)
		{
			using (var content = File.OpenRead(PathOf(id, ".bin")))
				content.CopyTo(destinationStream);
		}

		public void CreateOrUpdateItem(RepositoryItem item, string userContext, Stream sourceStream)
		{
			using (var content = File.Create(PathOf(item.InternalID, ".bin")))
				sourceStream.CopyTo(content);
			// The content is written before the description, so once an item appears in
			// GetAllItems its content file already exists.
			File.WriteAllText(PathOf(item.InternalID, ".json"), JsonConvert.SerializeObject(item));
		}

		public void DeleteItem(string id)
		{
			File.Delete(PathOf(id, ".bin"));
			File.Delete(PathOf(id, ".json"));
		}

		public bool LockItem(string id)
		{
			lock (Locks)
				return Locks.Add(PathOf(id, ""));
		}

		public void UnlockItem(string id)
		{
			lock (Locks)
				Locks.Remove(PathOf(id, ""));
		}
	}
}
