/*
 * Reads the plugin's settings and its menu-item product infos by running an external operation of
 * the plugin through the front operation service, with results deserialized by the plugin's types
 * binder. Each read is a fresh call, and a null result becomes an all-false config or an empty
 * list, so callers never receive null.
 */
using System.Collections.Generic;
using AlcoholMarking.Extensions;
using AlcoholMarking.Infrastructure;
using AlcoholMarking.Models;
using Resto.Front.Api;

namespace AlcoholMarking.Repositories.AlcoholMarkingPlugin;

internal class AlcoholMarkingPluginRepository(IOperationService operationService) : IAlcoholMarkingPluginRepository
{
    private readonly IOperationService operationService = operationService;

    public AlcoholMarkingPluginConfig GetAlcoholMarkingPluginConfig()
    {
        // The numeric id and the two names pick the target operation; an empty byte array is sent
        // as the request.
        var config = operationService.ExecuteExternalOperation<byte[], AlcoholMarkingPluginConfig>(
            21059501,
            "AlcoholMarkingPlugin",
            "GetConfig",
            [],
            new AlcoholMarkingPluginTypesBinder());
        return config ?? new AlcoholMarkingPluginConfig(false, false, false);
    }

    public IReadOnlyList<MenuItemProductInfoEntityItem> GetAllMenuItemProductInfos()
    {
        return operationService.ExecuteExternalOperation<byte[], List<MenuItemProductInfoEntityItem>>(
            21059501,
            "AlcoholMarkingPlugin",
            "GetAllMenuItemProductInfos",
            [],
            new AlcoholMarkingPluginTypesBinder()) ?? [];
    }
}
