/*
 * Reads and saves an order's packed-drinks marking data, keyed by order id.
 */
using System;
using AlcoholMarking.Models;

namespace AlcoholMarking.Repositories.PackedDrinks;

internal interface IPackedDrinksRepository
{
    AlcoholMarkingPluginData GetData(Guid orderId);
    void SaveData(AlcoholMarkingPluginData data, Guid orderId);
}
