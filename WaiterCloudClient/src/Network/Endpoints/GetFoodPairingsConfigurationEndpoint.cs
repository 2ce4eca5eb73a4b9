/*
 * Fetches the food-pairings configuration for one department and terminals group, passed as query
 * parameters; an absent configuration yields null.
 */
using Arbus.Network;
using Arbus.Network.Exceptions;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WaiterCloudClient.Models;

namespace WaiterCloudClient.Network.Endpoints;

internal class GetFoodPairingsConfigurationEndpoint(Guid departmentId, Guid terminalsGroupId) : ApiEndpoint<FoodPairingsConfigurationDto>(HttpMethod.Get, $"food-pairings-config?departmentId={departmentId}&terminalsGroupId={terminalsGroupId}")
{
    /// <summary>
    /// Both 204 and 404 yield null without reading the body; other statuses go to the base
    /// deserialization.
    /// </summary>
    public override async ValueTask<FoodPairingsConfigurationDto?> GetResponse(HttpResponseMessage responseMessage)
    {
        return responseMessage.StatusCode switch
        {
            HttpStatusCode.NoContent or HttpStatusCode.NotFound => null,
            _ => await base.GetResponse(responseMessage)
        };
    }

    /// <summary>
    /// Skipping base validation for 404 is what lets GetResponse return null for it.
    /// </summary>
    public override Task ValidateResponse(HttpResponseMessage responseMessage)
    {
        return responseMessage.StatusCode switch
        {
            HttpStatusCode.NotFound => Task.CompletedTask,
            _ => base.ValidateResponse(responseMessage)
        };
    }
}
