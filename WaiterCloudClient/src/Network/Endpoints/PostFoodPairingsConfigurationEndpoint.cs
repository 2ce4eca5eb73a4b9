/*
 * Posts a food-pairings configuration as JSON through the base serializer; the constructor
 * argument is the entire request body.
 */
using Arbus.Network;
using System.Net.Http;
using WaiterCloudClient.Models;

namespace WaiterCloudClient.Network.Endpoints;

internal class PostFoodPairingsConfigurationEndpoint(FoodPairingsConfigurationDto foodPairingsConfigurationDto) : ApiEndpoint(HttpMethod.Post, "food-pairings-config")
{
    public override HttpContent CreateContent()
    {
        return ToJson(foodPairingsConfigurationDto);
    }
}
