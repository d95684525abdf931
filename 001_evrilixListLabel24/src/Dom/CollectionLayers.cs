using System.Diagnostics.CodeAnalysis;
using evrilix.ListLabel24;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of layers.
/// </summary>
public class CollectionLayers : DomCollectionBase
{
    #region constructors

    internal CollectionLayers(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the layer with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public Layer this[int index]
    {
        get
        {
            // No bounds check here; an invalid index fails in the underlying list.
            return (Layer)List[index];
        }
    }

    /// <summary>
    /// Adds a new layer to the collection.
    /// </summary>
    /// <returns>the new layer</returns>
    public Layer AddNew()
    {
        return new Layer(this);
    }

    /// <summary>
    /// Gets the layer with the specified layer name.
    /// </summary>
    protected Layer GetLayer(string layerName)
    {
        // The first layer whose name matches is returned; null when there is none.
        foreach (Layer layer in this)
        {
            if (layer.Name == layerName)
            {
                return layer;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the layer with the specified layer name.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720",
         Justification = "Using the name that is used by List & LL."),
     SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public Layer this[string layerName]
    {
        get
        {
            return GetLayer(layerName);
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<Layer> GetEnumerator()
    {
        return new CollectionEnumerator<Layer>(this);
    }

    #region base class methods

    /// <summary>
    /// Copies the collection into another one. Both collections must be of the same type
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    [SuppressMessage("Microsoft.Naming", "CA1725",
         Justification = "Using the name that is used by List & LL.")]
    public override void CopyFrom(DomCollectionBase source)
    {
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        var sourceLayers = source as CollectionLayers;
        if (Count != 0)
        {
            Clear();
        }
        // Layers marked FromTemplate "True" are not copied, so target indexes advance separately
        // from source indexes. Example: source [T, a, b] with T from a template gives target [a,
        // b].
        int newItemIndex = 0;
        for (int i = 0; i < source.Count; i++)
        {
            if (sourceLayers[i].FromTemplate != "True")
            {
                // Nodes are created first so that InitializeList can wrap all of them before the
                // properties are copied.
                NewItem(newItemIndex, source.GetItem(i).InternalObjectType);
                newItemIndex++;
            }
        }

        InitializeList();

        // Restarts the target index so that the second pass pairs the same source layers with the
        // same targets as the first pass.
        newItemIndex = 0;
        for (int i = 0; i < source.Count; i++)
        {
            if (sourceLayers[i].FromTemplate != "True")
            {
                GetItem(newItemIndex).CopyFrom(source.GetItem(i));
                newItemIndex++;
            }
        }
    }

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new Layer(DomItem[i]));
        }
    }
    #endregion
}
