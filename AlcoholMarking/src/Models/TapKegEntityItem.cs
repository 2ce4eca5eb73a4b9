using System;

namespace AlcoholMarking.Models;

/// <summary>
/// A keg on a tap in the companion plugin: the raw product it pours and the keg's commodity mark.
/// </summary>
[Serializable]
internal record TapKegEntityItem(Guid ProductId, string CommodityMark);
