using System;

namespace AlcoholMarking.Services.CommonMarking;

internal class CommonMarkingService : ICommonMarkingService
{
    public void SetGtinForItem(Guid orderId, Guid itemId, string gtin)
    {
        
    }

    public void EnsureGtinsAreFilled(Guid orderId)
    {
        
    }
}
