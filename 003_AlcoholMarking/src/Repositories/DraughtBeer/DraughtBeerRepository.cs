namespace AlcoholMarking.Repositories.DraughtBeer;

using System;
using System.Collections.Generic;
using AlcoholMarking.Models;
using Resto.Front.Api;

internal class DraughtBeerRepository : IDraughtBeerRepository
{
    public DraughtBeerExternalData GetDraughtBeerExternalData(Guid orderId)
    {
        // An empty item list is what the draught beer service reads as not yet filled.
        return new DraughtBeerExternalData(new List<DraughtBeerItem>());
    }

    public void SaveDraughtBeerExternalData(DraughtBeerExternalData beerData, Guid orderId,
        IOperationService localOperationService)
    {
    }

    public IReadOnlyList<TapKegEntityItem> GetAllKegTaps() => [];
}
