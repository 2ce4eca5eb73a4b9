using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FoodPairings.Models;
using WaiterCloudClient.Models;

namespace FoodPairings.DataSources.Configuration;

/// <summary>
/// The local food-pairing rules.
/// </summary>
internal interface IFoodPairingsConfigurationDataSource
{
    Task<IReadOnlyList<FoodPairing>> GetFoodPairings();
    Task AddFoodPairing(FoodPairing foodPairing);
    /// <summary>
    /// False when no rule has the pairing's id.
    /// </summary>
    Task<bool> UpdateFoodPairing(FoodPairing foodPairing);
    /// <summary>
    /// False when no rule has the id.
    /// </summary>
    Task<bool> DeleteFoodPairing(Guid id);
    /// <summary>
    /// Replaces all rules with the cloud's master list.
    /// </summary>
    Task SetConfiguration(IReadOnlyList<FoodPairingDto> foodPairings);
}
