/*
 * Fills an order's draught-beer data through the operation service the caller passes.
 */
using System;
using Resto.Front.Api;

namespace AlcoholMarking.Services.DraughtBeer;

public interface IDraughtBeerService
{
    void FillDraughtBeerData(Guid orderId, IOperationService operationService);
}
