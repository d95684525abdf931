using System;
using evrilix.ListLabel24.PublicApi;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// The translations of one dictionary type of a <see cref="ListLabel"/>: each translation is kept here
	/// and passed to the engine.
	/// </summary>
	public class ListLabelLocalizationHelper : ListLabelLocalizationHelperBase
	{
		internal ListLabelLocalizationHelper(ListLabel parent, LlDictionaryType dictionaryType)
			: base(parent, dictionaryType)
		{
		}

		/// <summary>Adds a translation for the neutral language (LCID 0).</summary>
		public override void Add(string itemName, string itemDisplayName)
		{
			Add(itemName, itemDisplayName, 0);
		}

		/// <summary>
		/// Adds or replaces a translation. A display name that another item of the language already has is
		/// refused (and logged), and the engine does not get it.
		/// </summary>
		public override void Add(string itemName, string itemDisplayName, int LCID)
		{
			UniqueValueDictionary<string, string> translations = this[LCID];
			translations[itemName] = itemDisplayName;

			string stored;
			if (translations.TryGetValue(itemName, out stored) && stored == itemDisplayName)
				Parent.Core.LlLocAddDictionaryEntry(LCID, itemName, itemDisplayName, DictionaryType);
		}
	}

	/// <summary>
	/// The translations of identifiers. For an identifier "Table.Field" whose display name is given
	/// without a '.', the display name of the table is put in front: with the table "Orders" translated
	/// as "Bestellungen", Add("Orders.Price", "Preis") stores "Bestellungen.Preis". Tables are therefore
	/// translated before their fields.
	/// </summary>
	public class ListLabelIdentifierLocalizationHelper : ListLabelLocalizationHelper, IQueryableIdentifierTranslationList
	{
		private readonly ListLabelLocalizationHelper _tables;

		internal ListLabelIdentifierLocalizationHelper(ListLabel parent, ListLabelLocalizationHelper tables)
			: base(parent, LlDictionaryType.Identifier)
		{
			_tables = tables;
		}

		public override void Add(string itemName, string itemDisplayName, int LCID)
		{
			string displayName = itemDisplayName;
			int separator = itemName == null ? -1 : itemName.IndexOf('.');
			if (separator > 0 && displayName != null && displayName.IndexOf('.') < 0)
				displayName = _tables.GetItemDisplayName(itemName.Substring(0, separator), true, LCID) + "." + displayName;

			base.Add(itemName, displayName, LCID);
		}
	}
}
