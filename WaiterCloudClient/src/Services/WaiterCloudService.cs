/*
 * Sends orders, upsales, food-pairing configurations, drinks-round events and menus to the waiter
 * cloud, and reads the food-pairings configuration back. Each method builds one endpoint object
 * and runs it through the shared HTTP client context, which supplies the base address and
 * Authorization header. Every call is wrapped so that any exception is logged and swallowed;
 * callers never see a failure, and the send methods return nothing that tells success from
 * failure.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WaiterCloudClient.Models;
using WaiterCloudClient.Network.Endpoints;
using WaiterCloudClient.Network.HttpContexts;

namespace WaiterCloudClient.Services;

internal class WaiterCloudService : IWaiterCloudService
{
    private readonly WaiterCloudHttpClientContext _waiterCloudHttpClientContext;
    /// <summary>
    /// Typed logger; every failure path writes an error here with the caught exception attached.
    /// </summary>
    private readonly ILogger<WaiterCloudService> _logger;

    public WaiterCloudService(
        WaiterCloudHttpClientContext waiterCloudHttpClientContext,
        ILogger<WaiterCloudService> logger)
    {
        _waiterCloudHttpClientContext = waiterCloudHttpClientContext;
        _logger = logger;
    }
    public async Task SendOrder(OrderDto order)
    {
        try
        {
            // ConfigureAwait(false) resumes off the caller's synchronization context; the success
            // log only runs if RunEndpoint completed without throwing.
            await _waiterCloudHttpClientContext.RunEndpoint(new PostOrderEndpoint(order)).ConfigureAwait(continueOnCapturedContext: false);
            _logger.LogInformation("Order sent successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Order sent failed");
        }
    }

    public async Task SendUpsale(UpsaleDto upsale)
    {
        try
        {
            await _waiterCloudHttpClientContext.RunEndpoint(new PostUpsaleEndpoint(upsale)).ConfigureAwait(continueOnCapturedContext: false);
            _logger.LogInformation("Upsale sent successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Upsale sent failed");
        }
    }

    public async Task SendFoodPairingsConfiguration(FoodPairingsConfigurationDto foodPairingsConfigurationDto)
    {
        try
        {
            await _waiterCloudHttpClientContext.RunEndpoint(new PostFoodPairingsConfigurationEndpoint(foodPairingsConfigurationDto)).ConfigureAwait(continueOnCapturedContext: false);
            _logger.LogInformation("Food pairing configuration sent successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Food pairing configuration sent failed");
        }
    }

    /// <summary>
    /// Returns null both when the server reports no configuration (204 or 404) and when the request
    /// fails, so callers cannot tell these apart.
    /// </summary>
    public async Task<FoodPairingsConfigurationDto?> GetMasterConfiguration(Guid restaurantDepartmentId, Guid terminalsGroupId)
    {
        try
        {
            return await _waiterCloudHttpClientContext.RunEndpoint(new GetFoodPairingsConfigurationEndpoint(restaurantDepartmentId, terminalsGroupId)).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to retrieve master configuration");
            return null;
        }
    }

    public async Task SendAnotherRoundOfDrinksEvent(AnotherRoundOfDrinksEventDto dto)
    {
        try
        {
            await _waiterCloudHttpClientContext.RunEndpoint(new PostAnotherRoundOfDrinksEndpoint(dto)).ConfigureAwait(continueOnCapturedContext: false);
            _logger.LogInformation("Another round of drinks event sent successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Another round of drinks event sent failed");
        }
    }

    /// <summary>
    /// Arguments arrive in (json, department) order but the endpoint takes (department, json);
    /// unlike the other sends, success is not logged.
    /// </summary>
    public async Task SendMenu(string menuJsonString, Guid departmentId)
    {
        try
        {
            await _waiterCloudHttpClientContext.RunEndpoint(new PostMenuEndpoint(departmentId, menuJsonString)).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to send menu");
        }
    }
}
