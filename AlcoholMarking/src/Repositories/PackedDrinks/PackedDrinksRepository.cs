/*
 * Same per-order store as the packed beer one but under the common-mark key, so both data sets
 * stay apart; reads pass Empty as the default.
 */
using System;
using AlcoholMarking.Models;
using Resto.Front.Api;

namespace AlcoholMarking.Repositories.PackedDrinks;

internal class PackedDrinksRepository : ExternalDataRepository<AlcoholMarkingPluginData>, IPackedDrinksRepository
{
    public PackedDrinksRepository(IOperationService operationService) : base(operationService)
    {
    }

    protected override string ExternalDataKey => "CommonMarkAlcoholMarkingPlugin";

    public AlcoholMarkingPluginData GetData(Guid orderId) => Get(orderId, AlcoholMarkingPluginData.Empty);
    public void SaveData(AlcoholMarkingPluginData data, Guid orderId) => Save(data, orderId);
}
