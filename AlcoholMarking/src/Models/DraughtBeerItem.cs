using System;

namespace AlcoholMarking.Models;

/// <summary>
/// Draught beer of one order item: the keg it is poured from and the volume poured.
/// </summary>
internal record DraughtBeerItem(
    Guid ItemId,
    Guid ProductId,
    string CommodityMark,
    decimal Amount,
    decimal Volume,
    Guid? SizeId,
    decimal Quantity,
    decimal SoldQuantity,
    decimal ReturnedQuantity);
