/*
 * Keeps the food-pairing rules as JSON in a single file. Every change goes through Change, which
 * reads the whole file, lets a callback edit the deserialized storage and rewrites the file only
 * when the callback returns true. The semaphore belongs to the instance, so separate instances do
 * not exclude each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using FoodPairings.Models;
using Resto.Front.Api;
using WaiterCloudClient.Models;
using WaiterServer.Shared;

namespace FoodPairings.DataSources.Configuration;

/// <summary>
/// Keeps the rules as one JSON file in the plugin data directory; one semaphore guards reads and
/// writes.
/// </summary>
internal class FoodPairingsConfigurationDataSource(IPluginIntegrationService integrationService)
    : IFoodPairingsConfigurationDataSource
{
    /// <summary>
    /// SemaphoreSlim is not reentrant, so code holding it must not call a method that enters it
    /// again; this is why Change calls ReadStorage directly and not GetFoodPairings.
    /// </summary>
    private readonly SemaphoreSlim _fileSemaphore = new(1, 1);

    public async Task<IReadOnlyList<FoodPairing>> GetFoodPairings()
    {
        using (await SemaphoreScope.Enter(_fileSemaphore).ConfigureAwait(false))
        {
            return ReadStorage().FoodPairings;
        }
    }

    public Task AddFoodPairing(FoodPairing foodPairing) =>
        Change(storage =>
        {
            storage.FoodPairings.Add(foodPairing);
            return true;
        });

    public Task<bool> UpdateFoodPairing(FoodPairing foodPairing) =>
        Change(storage =>
        {
            var index = storage.FoodPairings.FindIndex(x => x.Id == foodPairing.Id);
            if (index < 0)
                return false;
            storage.FoodPairings[index] = foodPairing;
            return true;
        });

    public Task<bool> DeleteFoodPairing(Guid id) =>
        Change(storage => storage.FoodPairings.RemoveAll(x => x.Id == id) > 0);

    /// <summary>
    /// The products of all suggested groups of a master rule become its suggested products.
    /// </summary>
    public Task SetConfiguration(IReadOnlyList<FoodPairingDto> foodPairings) =>
        Change(storage =>
        {
            // A master rule with triggers A and B and suggested groups {C, D} and {D} becomes
            // triggers [A, B] and suggested [C, D, D]: groups are flattened in order and repeats
            // are kept.
            storage.FoodPairings = foodPairings
                .Select(x => new FoodPairing(
                    x.Id,
                    x.TriggerProducts.Select(p => p.Id).ToList(),
                    x.SuggestedGroups.SelectMany(g => g.SuggestedProducts).Select(p => p.Id).ToList()))
                .ToList();
            return true;
        });

    /// <summary>
    /// Writes the storage back only when the change reports that it changed something.
    /// </summary>
    private async Task<bool> Change(Func<FoodPairingsStorage, bool> change)
    {
        using (await SemaphoreScope.Enter(_fileSemaphore).ConfigureAwait(false))
        {
            var storage = ReadStorage();
            // An exception from the callback also skips the write, and the using block still
            // releases the semaphore.
            if (!change(storage))
                return false;
            File.WriteAllText(GetFilePath(), JsonSerializer.Serialize(storage));
            return true;
        }
    }

    private FoodPairingsStorage ReadStorage() =>
        File.Exists(GetFilePath())
            ? JsonSerializer.Deserialize<FoodPairingsStorage>(File.ReadAllText(GetFilePath())) ?? new FoodPairingsStorage()
            : new FoodPairingsStorage();

    private string GetFilePath() => Path.Combine(integrationService.GetDataStorageDirectoryPath(), "food-pairings-configuration");
}
