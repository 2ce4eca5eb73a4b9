using System;
using System.Threading.Tasks;
using WaiterCloudClient.Models;

namespace WaiterCloudClient.Services;

/// <summary>
/// Sends the back end's data to the cloud and reads the master food-pairing configuration.
/// </summary>
public interface IWaiterCloudService
{
    Task SendOrder(OrderDto order);
    Task SendUpsale(UpsaleDto upsale);
    Task SendFoodPairingsConfiguration(FoodPairingsConfigurationDto foodPairingsConfigurationDto);
    Task<FoodPairingsConfigurationDto?> GetMasterConfiguration(Guid restaurantDepartmentId, Guid terminalsGroupId);
    Task SendAnotherRoundOfDrinksEvent(AnotherRoundOfDrinksEventDto dto);
    Task SendMenu(string menuJsonString, Guid departmentId);
}
