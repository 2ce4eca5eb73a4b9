/*
 * Product-keyed item whose GTIN, when set, gains a leading zero unless already present.
 */
using System;

namespace AlcoholMarking.Models;

internal record AlcoholMarkingPluginDataItem(Guid ProductId)
{
    private readonly string gtin = string.Empty;

    public string Gtin { get => gtin; init => gtin = value.StartsWith("0") ? value : "0" + value; }
}
