using System;

namespace AlcoholMarking.Models;

/// <summary>
/// The companion plugin's marking settings of a menu item: the raw product poured for it, its kind
/// and the volume of one portion.
/// </summary>
[Serializable]
internal record MenuItemProductInfoEntityItem(Guid MenuItemId, Guid RawProductId, AlcoholProductType AlcoholProductType, bool IsUse, decimal Volume);

/// <summary>
/// Values must match the companion plugin's.
/// </summary>
internal enum AlcoholProductType
{
    Beer,
    CommonMark
}
