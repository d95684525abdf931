using System;
using System.CodeDom;
using System.Collections;
using System.Reflection;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// Wraps one object of the engine's project tree. Properties are strings that are read and
    /// written in the engine at once; named sub-objects and list sub-objects are wrapped in turn.
    /// The wrapper holds no state of its own besides the node handle and the owning component.
    /// </summary>
    public class DomItem
    {
        /// <summary>
        /// The engine node; valid until the node is deleted or the project is closed.
        /// </summary>
        protected IntPtr domHandle;

        /// <summary>
        /// The component whose job holds the project.
        /// </summary>
        protected ListLabel internalParentComponent;

        private string internalObjectType;

        protected internal DomItem(ListLabel parent, IntPtr handle)
        {
            internalParentComponent = parent;
            domHandle = handle;
        }

        internal ListLabel Parent => internalParentComponent;

        internal IntPtr Handle => domHandle;

        /// <summary>
        /// The engine's type name of the object, e.g. "Table" or "Text".
        /// </summary>
        public string ObjectType
        {
            get
            {
                LLException.CheckReturn(NativeMethods.LlDomGetObjectType(domHandle, out IntPtr type));
                return NativeMethods.PtrToString(type) ?? string.Empty;
            }
        }

        /// <summary>
        /// The type name a copy of this object is created with; the engine's type unless a wrapper
        /// sets another one.
        /// </summary>
        internal string InternalObjectType
        {
            get { return internalObjectType ?? ObjectType; }
            set { internalObjectType = value; }
        }

        /// <summary>
        /// Reads a property. A name with dots ("Font.Bold") reads the property of a named
        /// sub-object. An unknown property throws <see cref="LL_UnknownProperty_Exception"/>.
        /// </summary>
        public string GetProperty(string propertyName)
        {
            LLException.CheckReturn(NativeMethods.LlDomGetProperty(domHandle, propertyName, out IntPtr value));
            return NativeMethods.PtrToString(value) ?? string.Empty;
        }

        /// <summary>
        /// Writes a property; null is written as an empty string.
        /// </summary>
        public void SetProperty(string propertyName, string value)
        {
            LLException.CheckReturn(NativeMethods.LlDomSetProperty(domHandle, propertyName, value ?? string.Empty));
        }

        /// <summary>
        /// True when the object has (or its type knows) the property.
        /// </summary>
        public virtual bool PropertyExists(string propertyName)
        {
            try
            {
                GetProperty(propertyName);
                return true;
            }
            catch (LL_UnknownProperty_Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the object has, or may have, the named sub-object.
        /// </summary>
        internal bool ObjectExists(string objectName)
        {
            try
            {
                GetObject(objectName);
                return true;
            }
            catch (LL_UnknownProperty_Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the property holds no value of its own (it reads empty).
        /// </summary>
        internal bool PropertyHasDefaultValue(string propertyName)
        {
            return string.IsNullOrEmpty(GetProperty(propertyName));
        }

        /// <summary>
        /// Gets a named sub-object. The engine creates a sub-object that the object's type knows
        /// when it is first asked for, so <paramref name="create"/> only documents the caller's
        /// intent; a name the type does not know throws <see cref="LL_UnknownProperty_Exception"/>.
        /// </summary>
        public DomItem GetObject(string objectName, bool create = false)
        {
            LLException.CheckReturn(NativeMethods.LlDomGetObject(domHandle, objectName, out IntPtr subObject));
            return new DomItem(internalParentComponent, subObject);
        }

        /// <summary>
        /// The number of list sub-objects.
        /// </summary>
        public int ItemCount
        {
            get
            {
                LLException.CheckReturn(NativeMethods.LlDomGetSubobjectCount(domHandle, out int count));
                return count;
            }
        }

        /// <summary>
        /// The list sub-object at the index.
        /// </summary>
        public DomItem this[int index]
        {
            get
            {
                LLException.CheckReturn(NativeMethods.LlDomGetSubobject(domHandle, index, out IntPtr subObject));
                return new DomItem(internalParentComponent, subObject);
            }
        }

        /// <summary>
        /// Creates a list sub-object at the index; an empty type gives the list's element type.
        /// </summary>
        internal DomItem CreateSubobject(int index, string type)
        {
            LLException.CheckReturn(NativeMethods.LlDomCreateSubobject(domHandle, index, type ?? string.Empty, out IntPtr subObject));
            return new DomItem(internalParentComponent, subObject);
        }

        internal void DeleteSubobject(int index)
        {
            LLException.CheckReturn(NativeMethods.LlDomDeleteSubobject(domHandle, index));
        }

        /// <summary>
        /// The index of the list sub-object with the handle, or -1.
        /// </summary>
        internal int IndexOfSubobject(IntPtr handle)
        {
            int count = ItemCount;
            for (int i = 0; i < count; i++)
            {
                if (this[i].Handle == handle)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Copies the settings of an object of the same type: every public read/write property,
        /// and, recursively, the sub-objects and collections exposed as properties. Properties that
        /// cannot be read or written (unknown to the engine, not in the expected format) are skipped.
        /// </summary>
        public virtual void CopyFrom(DomItem source)
        {
            if (!Helper.ObjectsAreOfEqualType(this, source))
            {
                throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
            }

            foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.DeclaringType == typeof(DomItem) || pi.GetIndexParameters().Length != 0 || !pi.CanRead)
                    continue;

                try
                {
                    if (typeof(DomItem).IsAssignableFrom(pi.PropertyType))
                    {
                        var target = (DomItem)pi.GetValue(this, null);
                        var sourceItem = (DomItem)pi.GetValue(source, null);
                        if (target != null && sourceItem != null && Helper.ObjectsAreOfEqualType(target, sourceItem))
                            target.CopyFrom(sourceItem);
                    }
                    else if (typeof(DomCollectionBase).IsAssignableFrom(pi.PropertyType))
                    {
                        var target = (DomCollectionBase)pi.GetValue(this, null);
                        var sourceCollection = (DomCollectionBase)pi.GetValue(source, null);
                        if (target != null && sourceCollection != null)
                            target.CopyFrom(sourceCollection);
                    }
                    else if (pi.GetSetMethod() != null)
                    {
                        pi.SetValue(this, pi.GetValue(source, null), null);
                    }
                }
                catch (TargetInvocationException ex) when (ex.InnerException is ListLabelException || ex.InnerException is FormatException)
                {
                }
            }
        }

        /// <summary>
        /// Emits code that reproduces this object's settings on the variable
        /// <paramref name="prefix"/>: one assignment per public read/write property with a value,
        /// and the code of the sub-objects and collections exposed as properties.
        /// </summary>
        internal virtual void GenerateCode(CodeMemberMethod method, string prefix, Hashtable objectNames)
        {
            foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.DeclaringType == typeof(DomItem) || pi.GetIndexParameters().Length != 0 || !pi.CanRead)
                    continue;

                try
                {
                    object value = pi.GetValue(this, null);
                    if (value is DomItem item)
                    {
                        string name = ListLabelCodeDomHelper.GetObjectName(item, ref objectNames, true);
                        method.Statements.Add(new CodeVariableDeclarationStatement(new CodeTypeReference(pi.PropertyType), name,
                            new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(prefix), pi.Name)));
                        item.GenerateCode(method, name, objectNames);
                    }
                    else if (value is DomCollectionBase collection)
                    {
                        collection.GenerateCode(method, prefix + "." + pi.Name, ref objectNames);
                    }
                    else if (pi.GetSetMethod() != null && value != null && !(value is string text && text.Length == 0))
                    {
                        ListLabelCodeDomHelper.WriteValue(method, pi, value, prefix);
                    }
                }
                catch (TargetInvocationException ex) when (ex.InnerException is ListLabelException || ex.InnerException is FormatException)
                {
                }
            }
        }
    }
}
