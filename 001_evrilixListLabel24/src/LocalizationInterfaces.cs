using System;
using System.Collections.Generic;

namespace evrilix.ListLabel24
{
	/// <summary>Translations of one kind of item (tables, relations, ...): item name to display name, per LCID.</summary>
	public interface ITranslationList
	{
		/// <summary>Adds a translation for the neutral language (LCID 0).</summary>
		void Add(string itemName, string itemDisplayName);

		/// <summary>Adds a translation for a language.</summary>
		void Add(string itemName, string itemDisplayName, int LCID);
	}

	/// <summary>A translation list that can also be read; enumerating it gives its LCIDs.</summary>
	public interface IQueryableTranslationList : ITranslationList, IEnumerable<int>
	{
		/// <summary>The LCIDs that have translations.</summary>
		IEnumerable<int> LCIDs { get; }

		/// <summary>The translations of a language.</summary>
		ICollection<KeyValuePair<string, string>> this[int lcid] { get; }

		/// <summary>The display name of an item; without a translation the item name or an empty string.</summary>
		string GetItemDisplayName(string itemName, bool returnItemIfNotFound, int LCID);
	}

	/// <summary>
	/// The translations of identifiers (variables and fields). The display name of a "Table.Field"
	/// identifier starts with the display name of its table.
	/// </summary>
	public interface IQueryableIdentifierTranslationList : IQueryableTranslationList
	{
	}

	/// <summary>The translations the designer shows instead of the names of the data source.</summary>
	public interface ILocalizationDictionary
	{
		ITranslationList Tables { get; }
		ITranslationList Relations { get; }
		ITranslationList SortOrders { get; }
		ITranslationList StaticTexts { get; }
		ITranslationList Identifiers { get; }
	}

	/// <summary>A localization dictionary that can also be read and cleared.</summary>
	public interface IQueryableLocalizationDictionary : ILocalizationDictionary
	{
		new IQueryableTranslationList Tables { get; }
		new IQueryableTranslationList Relations { get; }
		new IQueryableTranslationList SortOrders { get; }
		new IQueryableTranslationList StaticTexts { get; }
		new IQueryableIdentifierTranslationList Identifiers { get; }

		/// <summary>Removes all translations.</summary>
		void Clear();
	}
}
