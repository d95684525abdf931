using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// A property of a <see cref="DesignerObject"/> shown by the designer. Its value is kept in the
	/// object's <see cref="DesignerObject.ObjectProperties"/> under the property's name, so it is stored
	/// with the object's parameters and copied with the object.
	/// </summary>
	[ComVisible(true)]
	public class DesignerProperty
	{
		public DesignerProperty(string name, string description)
		{
			Name = name;
			Description = description;
		}

		/// <summary>Name of the property, also its key in the object's properties</summary>
		public string Name { get; set; }

		/// <summary>Description of the property</summary>
		public string Description { get; set; }

		/// <summary>The designer object the property belongs to</summary>
		public DesignerObject Parent { get; set; }

		/// <summary>The value of the property in its parent object; null without a parent or value.</summary>
		public object Value
		{
			get { return Parent == null ? null : Parent.ObjectProperties[Name]; }
			set
			{
				if (Parent == null)
					throw new InvalidOperationException("The property '" + Name + "' belongs to no designer object.");
				Parent.ObjectProperties[Name] = value;
			}
		}

		/// <summary>A copy of the property with the same parent; the caller assigns the new parent.</summary>
		public DesignerProperty Clone()
		{
			return (DesignerProperty)MemberwiseClone();
		}
	}

	/// <summary>
	/// The properties of a <see cref="DesignerObject"/>; a property added here belongs to that object.
	/// </summary>
	public class DesignerPropertyCollection : Collection<DesignerProperty>
	{
		private readonly DesignerObject _parent;

		public DesignerPropertyCollection(DesignerObject parent)
		{
			_parent = parent;
		}

		protected override void InsertItem(int index, DesignerProperty item)
		{
			base.InsertItem(index, Adopt(item));
		}

		protected override void SetItem(int index, DesignerProperty item)
		{
			base.SetItem(index, Adopt(item));
		}

		private DesignerProperty Adopt(DesignerProperty item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			item.Parent = _parent;
			return item;
		}
	}
}
