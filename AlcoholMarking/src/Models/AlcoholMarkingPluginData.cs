namespace AlcoholMarking.Models;

using System.Collections.Generic;
using System.Linq;

internal record AlcoholMarkingPluginData(HashSet<AlcoholMarkingPluginDataItem> Items)
{
    public static AlcoholMarkingPluginData Empty => new AlcoholMarkingPluginData([]);

    /// <summary>
    /// Used by `with`: each item is copied into a new set, so the copy shares neither the set nor
    /// the items with the original.
    /// </summary>
    protected AlcoholMarkingPluginData(AlcoholMarkingPluginData anotherData)
    {
        var hashSet = new HashSet<AlcoholMarkingPluginDataItem>();
        foreach (var item in anotherData.Items.Select(x => x with { }))
        {
            hashSet.Add(item);
        }

        Items = hashSet;
    }

    /// <summary>
    /// Compares items as sets, ignoring order, and hashes them the same way. A null other equals
    /// data with no items.
    /// </summary>
    public virtual bool Equals(AlcoholMarkingPluginData? other) => Items.SetEquals(other?.Items ?? []);
    public override int GetHashCode() => Items.Aggregate(0, (hash, item) => hash ^ item.GetHashCode());
}
