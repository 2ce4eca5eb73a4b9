/*
 * Reads and saves an order's draught-beer data and lists the companion plugin's keg taps. Saving
 * takes the operation service to write through; reading does not.
 */
namespace AlcoholMarking.Repositories.DraughtBeer;

using System;
using System.Collections.Generic;
using AlcoholMarking.Models;
using Resto.Front.Api;

internal interface IDraughtBeerRepository
{
    DraughtBeerExternalData GetDraughtBeerExternalData(Guid orderId);
    void SaveDraughtBeerExternalData(DraughtBeerExternalData beerData, Guid orderId, IOperationService localOperationService);
    IReadOnlyList<TapKegEntityItem> GetAllKegTaps();
}
