/*
 * Registers the POS server, payment processor, connection checker and advanced card service for
 * dependency injection. The HTTP context is a singleton, so one cached access token serves every
 * user of it.
 */
using PrireFen.Network;
using PrireFen.Network.Context;
using Microsoft.Extensions.DependencyInjection;

namespace PrireFen.Extensions;

public static class ServiceCollectionExtensions
{
	public static IServiceCollection AddTalnetec(this IServiceCollection services)
	{
		return services
			.AddTransient<Card5Advanced>()
			.AddTransient<ICard5PosServer, Card5PosServer>()
			.AddSingleton<Card5PaymentProcessor>()
			.AddSingleton<ICard5PosHttpContext, Card5PosHttpContext>()
			.AddTransient<Card5PosConnectionChecker>();
	}
}
