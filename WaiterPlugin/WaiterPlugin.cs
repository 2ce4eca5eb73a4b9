using System;
using System.IO;
using AlcoholMarking.Extensions;
using Arbus.Network;
using FoodPairings.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using PrireFen;
using PrireFen.Config;
using PrireFen.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.V7;

namespace Waiter.Plugin;

/// <summary>
/// The plug-in the POS host loads: one generic host holding the host's services, the settings of
/// appsettings.json beside this assembly (overridden by environment variables) and every part of the
/// back end. It runs until the POS host disposes it.
/// </summary>
public sealed class WaiterPlugin : IFrontPlugin
{
    private readonly IHost _host;

    public WaiterPlugin()
    {
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true });
        builder.Configuration
            .AddJsonFile(Path.Combine(Path.GetDirectoryName(typeof(WaiterPlugin).Assembly.Location)!, "appsettings.json"), optional: false)
            .AddEnvironmentVariables();
        builder.Logging
            .AddConfiguration(builder.Configuration.GetSection("Logging"))
            .AddSimpleConsole();

        builder.Services
            .AddSingleton(PluginContext.Operations)
            .AddSingleton(PluginContext.Integration)
            .AddSingleton<INativeHttpClient, NativeHttpClient>()
            .AddSingleton<IHttpClientContext, HttpClientContext>()
            .Configure<CardLoyaltySystem>(builder.Configuration.GetSection(nameof(CardLoyaltySystem)))
            .Configure<CardAdvancedLoyalty>(builder.Configuration.GetSection($"{nameof(CardLoyaltySystem)}:{nameof(CardLoyaltySystem.Advanced)}"))
            .AddTalnetec()
            .AddAlcoholMarking()
            .AddFoodPairings();

        _host = builder.Build();
        _host.Start();

        var paymentProcessor = Services.GetRequiredService<Card5PaymentProcessor>();
        paymentProcessor.RegistrationDisposable = PluginContext.Operations.RegisterPaymentSystem(paymentProcessor);
    }

    /// <summary>
    /// The back end's services, for its callers.
    /// </summary>
    public IServiceProvider Services => _host.Services;

    public void Dispose()
    {
        _host.StopAsync().GetAwaiter().GetResult();
        _host.Dispose();
    }
}
