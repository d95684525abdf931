/*
 * Wraps one ruler guide of a collection, using the same create-or-wrap construction as the other
 * collection items. Its pixel catch range and position are converted between int and the engine's
 * string values.
 */
using System;

namespace evrilix.ListLabel24.Dom
{
    public class RulerGuide : DomItem
    {
        #region Constructors
        internal RulerGuide(DomItem item)
				: base(item.Parent, item.Handle)
        {}

        protected void Initialize(CollectionRulerGuides rulerGuideCollection, int index)
        {
            DomItem newInstance = rulerGuideCollection.NewItem(index, "");
            this.domHandle = newInstance.Handle;
            this.internalParentComponent = newInstance.Parent;
            rulerGuideCollection.Insert(index, this);
        }

        public RulerGuide(CollectionRulerGuides rulerGuideCollection)
                : base(rulerGuideCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(rulerGuideCollection, rulerGuideCollection.Count);
        }

        public RulerGuide(CollectionRulerGuides rulerGuideCollection, int index)
            : base(rulerGuideCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(rulerGuideCollection, index);
        }
        #endregion
        #region Properties
        public int CatchRangePixels
        {
            get
            {
                // Convert.ToInt32 returns 0 for a null string but throws FormatException for
                // non-numeric text and OverflowException beyond the int range. None of these are
                // caught here, and neither is an unknown-property error.
                return Convert.ToInt32(GetProperty("CatchRangePixels"));
            }
            set
            {
                SetProperty("CatchRangePixels", value.ToString());
            }
        }

        public bool Locked
        {
            get
            {
				// Has no try/catch, unlike the R-Script flags: only the exact text "True" gives
				// true, and engine errors reach the caller.
				return (GetProperty("Locked") == "True");
			}
            set
			{
				SetProperty("Locked", value ? "True" : "False");
			}
        }

        public int Position
        {
            get
            {
                return Convert.ToInt32(GetProperty("Position"));
            }
            set
            {
                SetProperty("Position", value.ToString());
            }
        }
        #endregion
    }
}
