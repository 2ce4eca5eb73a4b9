// Stand-in for the servers the back end talks to, which can't be had here: the loyalty POS server
// (/api/...), the advanced guest server (/advanced/guests/{value}) and the cloud service (/cloud/...).
// One ASP.NET Core minimal API on 127.0.0.1 (port 7001 unless given), seeded from a JSON file
// (seed.json beside it unless given). It keeps its state in memory, computes every answer from what
// it holds and what it is sent, and prints one line per request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Servers;

public static class StandInServers
{
    /// <summary>
    /// dotnet run -- [port] [seed file]
    /// </summary>
    public static void Main(string[] args) =>
        Create(args.Length > 0 ? int.Parse(args[0]) : 7001,
            args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json")).Run();

    /// <summary>
    /// Builds the servers on 127.0.0.1:port (0 takes a free port); the state is a service of the app.
    /// </summary>
    public static WebApplication Create(int port, string seedFile)
    {
        var builder = WebApplication.CreateSlimBuilder(["--hostBuilder:reloadConfigOnChange=false"]);
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton(new StandInState(
            JsonSerializer.Deserialize<SeedData>(File.ReadAllText(seedFile), JsonSerializerOptions.Web)!));
        var app = builder.Build();
        app.Urls.Add($"http://127.0.0.1:{port}");
        var state = app.Services.GetRequiredService<StandInState>();

        app.Use(async (context, next) =>
        {
            await next(context);
            Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode} {context.Items["kept"]}");
        });

        MapLoyaltyPosServer(app, state);
        MapAdvancedGuestServer(app, state);
        MapCloud(app, state);
        return app;
    }

    private static void MapLoyaltyPosServer(WebApplication app, StandInState state)
    {
        app.MapGet("/api/v2/getAccessToken", (string userName, string password) =>
        {
            if (userName != state.Data.PosUser.UserName || password != state.Data.PosUser.Password)
                return Results.Unauthorized();
            state.LastToken = Guid.NewGuid().ToString("N");
            return Results.Json(state.LastToken);
        });

        // Every other call needs the last token issued, in the AccessToken header.
        var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            state.LastToken != null && context.HttpContext.Request.Headers["AccessToken"] == state.LastToken
                ? await next(context)
                : Results.Unauthorized());

        api.MapPost("/posConfiguration/forceSynchronize", () =>
        {
            state.ForcedSyncs++;
            return Results.Ok();
        });

        api.MapPost("/authorize", (AuthorizeRequest request) =>
        {
            state.GuestLookups++;
            state.LastGuest = state.FindGuest(request.AuthData);
            return state.LastGuest is { } guest
                ? Results.Json(new { UserData = new { guest.Name, guest.LastName, guest.Phone }, guest.CardNumber })
                : BadRequest("Guest not found.");
        });

        api.MapPost("/getUserWallets", (Wrapped<AuthorizeRequest> request) =>
            (state.LastGuest = state.FindGuest(request.Request.AuthData)) is { } guest
                ? Results.Json(new { UserWallets = guest.Wallets.Select(x => new { x.Id, x.Name, x.Balance }) })
                : BadRequest("Guest not found."));

        // The programs of the guest last looked up (by /authorize or /getUserWallets): bonus programs with their limits and deposit
        // programs without; the deposit programs named in Wallets come with their limits.
        api.MapPost("/getPayments", (Wrapped<GetPaymentsRequest> request) =>
        {
            if (state.LastGuest is not { } guest)
                return BadRequest("No guest.");
            var named = request.Request.Wallets;
            var programs = guest.Wallets
                .Where(x => named == null || named.Contains(x.CampaignId))
                .Select(x => new
                {
                    Id = x.CampaignId,
                    WalletId = x.Id,
                    x.ProgramType,
                    PaymentLimit = x.ProgramType == Wallet.Bonus || named != null ? new { MinSum = 0m, MaxSum = x.Balance } : null
                });
            return Results.Json(new { ApplicableMarketingCampaignInfos = programs },
                new JsonSerializerOptions(JsonSerializerOptions.Web) { DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull });
        });

        api.MapPost("/pay", (Wrapped<PayRequest> request) =>
        {
            var payments = request.Request.Payments
                .Select(x => (x.Sum, Wallet: state.Data.Guests.SelectMany(g => g.Wallets).FirstOrDefault(w => w.Id == x.WalletId)))
                .ToList();
            if (payments.Any(x => x.Wallet == null))
                return BadRequest("Unknown wallet.");
            if (payments.Any(x => x.Sum > x.Wallet!.Balance))
                return BadRequest("Not enough money in the wallet.");
            foreach (var (sum, wallet) in payments)
                wallet!.Balance -= sum;
            state.Payments.Add(request.Request);
            return Results.Ok();
        });

        // Keeps the order and answers its totals: the items' sums, and what their discounts take off.
        api.MapPost("/updateOrder", (Wrapped<UpdateOrderRequest> request) =>
        {
            var order = request.Request.Order;
            var items = order.GetProperty("items").EnumerateArray().ToList();
            var orderSum = items.Sum(x => x.GetProperty("sum").GetDecimal());
            var resultSum = items.Sum(x => x.GetProperty("sumAfterDiscount").GetDecimal());
            state.Orders[order.GetProperty("id").GetGuid()] = order.Clone();
            return Results.Json(new Dictionary<string, object>
            {
                ["loyatyResult"] = new { OrderSum = orderSum, DiscountSum = orderSum - resultSum, ResultSum = resultSum }
            });
        });
    }

    private static void MapAdvancedGuestServer(WebApplication app, StandInState state) =>
        app.MapGet("/advanced/guests/{value}", (string value, HttpRequest request) =>
        {
            if (request.Headers.Authorization != state.Data.AdvancedAuthorization)
                return Results.Unauthorized();
            return state.FindGuest(new AuthData(value, 7)) is { } guest
                ? Results.Json(new { FirstName = guest.Name, guest.LastName, guest.Phone })
                : Results.NotFound();
        });

    private static void MapCloud(WebApplication app, StandInState state)
    {
        var cloud = app.MapGroup("/cloud").AddEndpointFilter(async (context, next) =>
            string.IsNullOrEmpty(context.HttpContext.Request.Headers.Authorization)
                ? Results.Unauthorized()
                : await next(context));

        IResult Keep(HttpContext context, string kind, JsonElement body)
        {
            var kept = state.Cloud.TryGetValue(kind, out var list) ? list : state.Cloud[kind] = [];
            kept.Add(body.Clone());
            context.Items["kept"] = $"kept {kind} #{kept.Count}";
            return Results.Ok();
        }

        cloud.MapPost("/order/on-pay", (HttpContext context, JsonElement body) => Keep(context, "order", body));
        cloud.MapPost("/upsale", (HttpContext context, JsonElement body) => Keep(context, "upsale", body));
        cloud.MapPost("/drinks/another", (HttpContext context, JsonElement body) => Keep(context, "drinks", body));
        cloud.MapPost("/departments/{departmentId}/menu", (HttpContext context, Guid departmentId, JsonElement body) =>
            Keep(context, $"menu {departmentId}", body));
        cloud.MapPost("/food-pairings-config", (HttpContext context, JsonElement body) => Keep(context, "config", body));

        // The last configuration posted for the department and terminals group.
        cloud.MapGet("/food-pairings-config", (Guid departmentId, Guid terminalsGroupId) =>
            state.Cloud.GetValueOrDefault("config", [])
                .LastOrDefault(x => x.GetProperty("departmentId").GetGuid() == departmentId
                                    && x.GetProperty("terminalsGroupId").GetGuid() == terminalsGroupId) is { ValueKind: JsonValueKind.Object } config
                ? Results.Json(config)
                : Results.NotFound());
    }

    private static IResult BadRequest(string errorMessage) => Results.BadRequest(new { ErrorMessage = errorMessage });
}

public class StandInState(SeedData data)
{
    public SeedData Data { get; } = data;
    public string? LastToken { get; set; }
    public Guest? LastGuest { get; set; }
    public int GuestLookups { get; set; }
    public int ForcedSyncs { get; set; }
    public List<PayRequest> Payments { get; } = [];
    public Dictionary<Guid, JsonElement> Orders { get; } = [];
    /// <summary>
    /// What was posted to the cloud, by kind.
    /// </summary>
    public Dictionary<string, List<JsonElement>> Cloud { get; } = [];

    /// <summary>
    /// By phone (1), card number (2) or track (4), as the search scope allows.
    /// </summary>
    public Guest? FindGuest(AuthData authData) => Data.Guests.FirstOrDefault(x =>
        ((authData.SearchScope & 1) != 0 && x.Phone == authData.Credential) ||
        ((authData.SearchScope & 2) != 0 && x.CardNumber == authData.Credential) ||
        ((authData.SearchScope & 4) != 0 && x.Track == authData.Credential));
}

public record SeedData(PosUser PosUser, string AdvancedAuthorization, List<Guest> Guests);
public record PosUser(string UserName, string Password);
public record Guest(string Name, string LastName, string Phone, string CardNumber, string Track, List<Wallet> Wallets);

public class Wallet
{
    public const int Bonus = 1;
    public Guid Id { get; set; }
    public Guid CampaignId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int ProgramType { get; set; }
    public decimal Balance { get; set; }
}

/// <summary>
/// The POS server's bodies wrap their data in "request".
/// </summary>
public record Wrapped<T>(T Request);
public record AuthData(string Credential, int SearchScope);
public record AuthorizeRequest(AuthData AuthData);
public record GetPaymentsRequest(Guid OrderId, List<Guid>? Wallets);
public record WalletPayment(Guid WalletId, decimal Sum);
public record PayRequest(Guid OrderId, Guid TransactionId, List<WalletPayment> Payments);
public record UpdateOrderRequest(JsonElement Order);
