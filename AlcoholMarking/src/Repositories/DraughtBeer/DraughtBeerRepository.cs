/*
 * Stores and loads each order's draught beer data under one fixed external-data key, and fetches
 * all keg taps through an external operation call. Reads go through the injected operation
 * service, while saving uses whichever operation service the caller passes in.
 */
namespace AlcoholMarking.Repositories.DraughtBeer;

using System;
using System.Collections.Generic;
using AlcoholMarking.Extensions;
using AlcoholMarking.Infrastructure;
using AlcoholMarking.Models;
using Resto.Front.Api;

internal class DraughtBeerRepository(IOperationService operationService) : IDraughtBeerRepository
{
    /// <summary>
    /// Reads and writes share this key, so data saved here is what GetDraughtBeerExternalData
    /// finds.
    /// </summary>
    private const string ExternalDataKey = "DraughtBeerAlcoholMarkingPlugin";

    public DraughtBeerExternalData GetDraughtBeerExternalData(Guid orderId)
    {
        // An empty item list is what the draught beer service reads as not yet filled.
        return operationService.GetExternalData<DraughtBeerExternalData>(orderId, ExternalDataKey)
               ?? new DraughtBeerExternalData(new List<DraughtBeerItem>());
    }

    public void SaveDraughtBeerExternalData(DraughtBeerExternalData beerData, Guid orderId,
        IOperationService localOperationService)
    {
        localOperationService.SaveExternalData(orderId, ExternalDataKey, beerData);
    }

    /// <summary>
    /// A null result from the call becomes an empty list.
    /// </summary>
    public IReadOnlyList<TapKegEntityItem> GetAllKegTaps() =>
        operationService.ExecuteExternalOperation<byte[], List<TapKegEntityItem>>(
            21059501,
            "AlcoholMarkingPlugin",
            "GetAllKegTaps",
            [],
            new AlcoholMarkingPluginTypesBinder()) ?? [];
}
