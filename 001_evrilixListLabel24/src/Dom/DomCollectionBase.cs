using System.CodeDom;
using System.Collections;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// Base class of the collections of the project object model. A collection wraps one list object
/// of the engine (its <see cref="DomItem"/>) and keeps one wrapper per list entry, in the engine's
/// order. Removing entries (Remove, RemoveAt, Clear) deletes them in the engine as well; the
/// wrappers are (re)built from the engine list by <see cref="InitializeList"/>.
/// </summary>
public abstract class DomCollectionBase : CollectionBase
{
    /// <summary>
    /// The engine list object.
    /// </summary>
    protected DomItem domItem;

    internal DomCollectionBase(DomItem item)
    {
        domItem = item;
    }

    internal DomItem DomItem => domItem;

    /// <summary>
    /// Creates an engine entry at the index; an empty type gives the list's element type. The
    /// caller inserts its wrapper.
    /// </summary>
    internal DomItem NewItem(int index, string type)
    {
        return domItem.CreateSubobject(index, type);
    }

    /// <summary>
    /// Inserts a wrapper of an existing engine entry.
    /// </summary>
    internal void Insert(int index, object item)
    {
        InnerList.Insert(index, item);
    }

    internal DomItem GetItem(int index)
    {
        return (DomItem)InnerList[index];
    }

    /// <summary>
    /// Removes the entry from the collection and the project.
    /// </summary>
    public void Remove(DomItem item)
    {
        List.Remove(item);
    }

    /// <summary>
    /// Rebuilds the wrappers from the engine list.
    /// </summary>
    internal abstract void InitializeList();

    /// <summary>
    /// Copies the collection into another one. Both collections must be of the same type.
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    public virtual void CopyFrom(DomCollectionBase source)
    {
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        Clear();
        for (int i = 0; i < source.Count; i++)
        {
            NewItem(i, source.GetItem(i).InternalObjectType);
        }

        InitializeList();
        for (int i = 0; i < source.Count; i++)
        {
            GetItem(i).CopyFrom(source.GetItem(i));
        }
    }

    /// <summary>
    /// For each entry, declares a typed variable and lets the entry generate its own code against
    /// it. An entry type with a public constructor taking this collection is created anew
    /// ("new T(prefix)"); any other entry is taken from the collection (prefix[i]).
    /// </summary>
    internal virtual void GenerateCode(CodeMemberMethod method, string prefix, ref Hashtable objectNames)
    {
        for (int i = 0; i < Count; i++)
        {
            DomItem item = GetItem(i);
            string variable = ListLabelCodeDomHelper.GetObjectName(item, ref objectNames, true);
            if (item.GetType().GetConstructor(new[] { GetType() }) != null)
            {
                method.Statements.Add(ListLabelCodeDomHelper.DeclareVariables(item.GetType().ToString(), variable, prefix, null));
            }
            else
            {
                CodeExpression value = new CodeCastExpression(item.GetType(), new CodeIndexerExpression(
                    new CodeVariableReferenceExpression(prefix), new CodePrimitiveExpression(i)));
                method.Statements.Add(new CodeVariableDeclarationStatement(item.GetType(), variable, value));
            }

            item.GenerateCode(method, variable, objectNames);
        }
    }

    /// <summary>
    /// Deletes the engine entries of all wrappers before the wrapper list is cleared.
    /// </summary>
    protected override void OnClear()
    {
        for (int i = InnerList.Count - 1; i >= 0; i--)
        {
            DeleteEngineItem(i, InnerList[i]);
        }
    }

    /// <summary>
    /// Deletes the engine entry of a removed wrapper.
    /// </summary>
    protected override void OnRemove(int index, object value)
    {
        DeleteEngineItem(index, value);
    }

    /// <summary>
    /// A wrapper object is found in the engine list by its handle; entries kept as plain values
    /// (e.g. formula texts) sit at the same index as in the engine list.
    /// </summary>
    private void DeleteEngineItem(int index, object value)
    {
        int engineIndex = value is DomItem item ? domItem.IndexOfSubobject(item.Handle) : index;
        if (engineIndex >= 0 && engineIndex < domItem.ItemCount)
        {
            domItem.DeleteSubobject(engineIndex);
        }
    }
}
