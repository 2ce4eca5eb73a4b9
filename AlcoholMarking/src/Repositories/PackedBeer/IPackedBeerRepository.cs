/*
 * Reads and saves an order's packed-beer marking data, keyed by order id.
 */
using System;
using AlcoholMarking.Models;

namespace AlcoholMarking.Repositories.PackedBeer;

internal interface IPackedBeerRepository
{
    AlcoholMarkingPluginData GetData(Guid orderId);
    void SaveData(AlcoholMarkingPluginData data, Guid orderId);
}
