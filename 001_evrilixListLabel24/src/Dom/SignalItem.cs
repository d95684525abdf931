/*
 * Wraps one signal entry of a collection, holding minimum and maximum values and their colors as
 * strings. It is either wrapped around an existing DOM item or created as a new item and inserted
 * through Initialize.
 */
using System;

namespace evrilix.ListLabel24.Dom
{
    public class SignalItem : DomItem
    {
        #region Constructors

        internal SignalItem(DomItem item)
				: base(item.Parent, item.Handle)
        {}

        /// <summary>
        /// Runs NewItem before Insert so the wrapper carries the engine's handle and parent when it
        /// is added; the constructors start it with IntPtr.Zero.
        /// </summary>
        protected void Initialize(CollectionSignalItems signalRegionCollection, int index)
        {
			DomItem newInstance = signalRegionCollection.NewItem(index, "");
			this.domHandle = newInstance.Handle;
			this.internalParentComponent = newInstance.Parent;
            signalRegionCollection.Insert(index, this);
        }

        public SignalItem(CollectionSignalItems signalRegionCollection)
                : base(signalRegionCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(signalRegionCollection, signalRegionCollection.Count);
        }

        public SignalItem(CollectionSignalItems signalItemsCollection, int index)
            : base(signalItemsCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(signalItemsCollection, index);
        }
        #endregion
        #region Properties
		
        /// <summary>
        /// Min, Max and their colors are passed through unparsed, and nothing here checks that Min
        /// is below Max.
        /// </summary>
        public string Max
		{
			get
			{
				return GetProperty("Max");
			}
			set
			{
				SetProperty("Max", value);
			}
		}

        public string MaxColor
		{
			get
			{
				return GetProperty("MaxColor");
			}
			set
			{
				SetProperty("MaxColor", value);
			}
		}

        public string Min
		{
			get
			{
				return GetProperty("Min");
			}
			set
			{
				SetProperty("Min", value);
			}
		}

        public string MinColor
		{
			get
			{
				return GetProperty("MinColor");
			}
			set
			{
				SetProperty("MinColor", value);
			}
		}
        #endregion
    }
}
