/*
 * Wraps one report parameter of the project DOM, created new in a CollectionReportParameters or
 * bound to an existing item. Its properties read and write named DOM values. ControlType is
 * converted between the stored number and LlDomControlType, and CurrentContentsAsObject is
 * converted through LlCore. CopyFrom copies another parameter of exactly the same type, including
 * its otherwise read-only Id, while automatic property correction is switched off. Equals compares
 * a fixed subset of settings.
 */
using System;

namespace evrilix.ListLabel24.Dom
{
    public class ReportParameter : DomItem, IEquatable<ReportParameter>
    {
        internal ReportParameter(DomItem item) : base(item.Parent, item.Handle)
        {
        }

        /// <summary>
        /// Binds this wrapper to a new untyped item, then inserts it at the index NewItem used. The
        /// index-less constructor passes Count, so it appends.
        /// </summary>
        protected void Initialize(CollectionReportParameters reportParametersCollection, int index)
        {
            DomItem item = reportParametersCollection.NewItem(index, "");
            domHandle = item.Handle;
            internalParentComponent = item.Parent;
            reportParametersCollection.Insert(index, this);
        }

        public ReportParameter(CollectionReportParameters reportParametersCollection) : base(reportParametersCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(reportParametersCollection, reportParametersCollection.Count);
        }

        public ReportParameter(CollectionReportParameters reportParametersCollection, int index) : base(reportParametersCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(reportParametersCollection, index);
        }

        public string AllowBlank
        {
            get
            {
                return GetProperty("AllowBlank");
            }
            set
            {
                SetProperty("AllowBlank", value);
            }
        }

        public string AllowMultipleValues
        {
            get
            {
                return GetProperty("AllowMultipleValues");
            }
            set
            {
                SetProperty("AllowMultipleValues", value);
            }
        }

        public string AllowNull
        {
            get
            {
                return GetProperty("AllowNULL");
            }
            set
            {
                SetProperty("AllowNULL", value);
            }
        }

        public PropertyDefaultValues DefaultValues
        {
            get
            {
                return new PropertyDefaultValues(GetObject("DefaultValues"));
            }
        }

        public string Id
        {
            get
            {
                return GetProperty("ID");
            }
            // The setter is private; within this class only CopyFrom writes Id.
            private set
            {
                SetProperty("ID", value);
            }
        }

        public string Identifier
        {
            get
            {
                return GetProperty("Identifier");
            }
            set
            {
                SetProperty("Identifier", value);
            }
        }

        public string ParentId
        {
            get
            {
                return GetProperty("ParentID");
            }
            set
            {
                SetProperty("ParentID", value);
            }
        }

        public string Prompt
        {
            get
            {
                return GetProperty("Prompt");
            }
            set
            {
                SetProperty("Prompt", value);
            }
        }

        public PropertySource Source
        {
            get
            {
                return new PropertySource(GetObject("Source"));
            }
        }

        public string Tooltip
        {
            get
            {
                return GetProperty("Tooltip");
            }
            set
            {
                SetProperty("Tooltip", value);
            }
        }

        public LlDomControlType ControlType
        {
            get
            {
                // Convert.ToInt32 parses the stored text, so "1" gives (LlDomControlType)1. The
                // setter writes the enum's integer back as text.
                return (LlDomControlType)System.Convert.ToInt32(GetProperty("ControlType"));
            }
            set
            {
                SetProperty("ControlType", System.Convert.ToInt32(value).ToString());
            }
        }

        public string Visible
        {
            get
            {
                return GetProperty("Visible");
            }
            set
            {
                SetProperty("Visible", value);
            }
        }

        public object CurrentContentsAsObject
        {
            get
            {
                return LlCore.GetVariantFromProfContents(GetProperty("CurrentContents"));
            }
            set
            {
                SetProperty("CurrentContents", LlCore.GetProfContentsFromVariant(value));
            }
        }

        public string CurrentContents
        {
            get
            {
                // The getter goes through the variant conversion and returns null when that yields
                // null. The setter stores the string directly, without the conversion.
                return CurrentContentsAsObject?.ToString();
            }
            set
            {
                SetProperty("CurrentContents", value);
            }
        }

        public override void CopyFrom(DomItem source)
        {
            // The option is switched on before the type check. The finally block resets it to 0
            // even when the check throws or base.CopyFrom fails.
            internalParentComponent.Core.LlSetOption(LlOption.NoAutoPropertyCorrection, 1);
            try
            {
                // Exact runtime types must match, so a ReportParameter cannot copy from a subclass
                // instance or the other way round. This also guarantees that the cast below
                // succeeds.
                if (!Helper.ObjectsAreOfEqualType(this, source))
                {
                    throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
                }

                // Id has only a private setter, so it is copied explicitly from the cast source
                // before the base copy runs.
                Id = ((ReportParameter)source).Id;

                base.CopyFrom(source);
            }
            finally
            {
                internalParentComponent.Core.LlSetOption(LlOption.NoAutoPropertyCorrection, 0);
            }
        }

        /// <summary>
        /// Compares only AllowBlank, AllowMultipleValues, AllowNull, ControlType, ParentId and
        /// Visible. Id, Identifier, Prompt, Tooltip, CurrentContents, Source and DefaultValues play
        /// no part, so parameters with different identifiers can be equal.
        /// </summary>
        public bool Equals(ReportParameter other) 
        {
            if (other == null)
            {
                return false;
            }

            if (AllowBlank != other.AllowBlank)
            {
                return false;
            }

            if(AllowMultipleValues != other.AllowMultipleValues)
            {
                return false;
            }

            if (AllowNull != other.AllowNull)
            {
                return false;
            }

            if (ControlType != other.ControlType)
            {
                return false;
            }

            if (ParentId != other.ParentId)
            {
                return false;
            }

            if (Visible != other.Visible)
            {
                return false;
            }

            return true;
        }
    }
}
