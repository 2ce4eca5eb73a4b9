/*
 * Sets one order item's GTIN and ensures an order's GTINs are filled.
 */
using System;

namespace AlcoholMarking.Services.CommonMarking;

public interface ICommonMarkingService
{
    void SetGtinForItem(Guid orderId, Guid itemId, string gtin);
    void EnsureGtinsAreFilled(Guid orderId);
}
