using System.Diagnostics.CodeAnalysis;
using evrilix.ListLabel24;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of project parameters.
/// </summary>
public class CollectionProjectParameters : DomCollectionBase
{
    #region constructors

    internal CollectionProjectParameters(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the project parameter with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public ProjectParameter this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index is left to the underlying list.
            if (index > List.Count - 1)
                throw new System.IndexOutOfRangeException();
            return (ProjectParameter)List[index];
        }
    }

    /// <summary>
    /// Gets the project parameter with the specified name.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720",
         Justification = "Using the name that is used by List & LL."),
     SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public ProjectParameter this[string itemName]
    {
        get
        {
            // Returns null when no parameter has the name.
            return GetItem(itemName);
        }
    }

    /// <summary>
    /// Gets the project parameter with the specified enumerator.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know what we are doing.")]
    public ProjectParameter this[LlProjectParameter parameter]
    {
        get
        {
            // The enum value is turned into its parameter name and then looked up by name, so an
            // unknown name yields null.
            return GetItem(ProjectParameters.ProjectParameterEnum.GetString(parameter));
        }
    }

    /// <summary>
    /// Linear search; the first matching name wins.
    /// </summary>
    private ProjectParameter GetItem(string itemName)
    {
        foreach (ProjectParameter pp in this)
        {
            if (pp.Name == itemName)
            {
                return pp;
            }
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<ProjectParameter> GetEnumerator()
    {
        return new CollectionEnumerator<ProjectParameter>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Each parameter is wrapped together with the "Name" property read from its stored
            // node.
            Insert(i, new ProjectParameter(DomItem[i], DomItem[i].GetProperty("Name")));
        }
    }
    #endregion
}
