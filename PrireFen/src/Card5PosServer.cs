/*
 * Wraps calls to the POS server's HTTP endpoints: client lookup, payment limits, order payment,
 * wallet lookup, order update and forced sync. Client lookup uses the advanced server when its
 * configuration is valid. Otherwise it retries bad requests, forcing a sync before the first
 * retry. PayOrder checks fresh limits from GetPaymentLimits and then spreads the sum over the
 * given wallets in order. A JSON attribute and converter also read and write DateTime values in
 * one fixed format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Arbus.Network;
using Arbus.Network.Exceptions;
using PrireFen.Entities;
using PrireFen.Network.Context;
using PrireFen.Network.Dto;
using PrireFen.Network.Endpoints;
using PrireFen.Network.Endpoints.GetPayments;
using Microsoft.Extensions.Logging;
using Polly;
using Resto.Front.Api.Exceptions;
using Waiter.Shared.Domain;
using Waiter.Shared.Network.DTO.LegacyLoyalty;
using PrireFen.Network;
using PrireFen.Network.Endpoints.Pay;
using PrireFen.Network.Endpoints.UpdateOrder;
using Resources = Waiter.Shared.Resources.Translate;

namespace PrireFen;

using Waiter.Shared.Network;

/// <summary>
/// Applying this attribute makes the property use DateFormatConverter whatever serializer options
/// are passed.
/// </summary>
internal sealed class JsonDateTimeFormatAttribute : JsonConverterAttribute
{
    public override JsonConverter CreateConverter(Type typeToConvert) => new DateFormatConverter();
}

internal sealed class DateFormatConverter : JsonConverter<DateTime>
{
    /// <summary>
    /// Day first, then a 24-hour clock with seconds, for both reading and writing.
    /// </summary>
    private const string Format = "dd.MM.yyyy HH:mm:ss";

    public override DateTime Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
    {
        // Parses the fixed format used when writing. A null token is passed on as an empty string
        // and makes ParseExact throw.
        return DateTime.ParseExact(reader.GetString() ?? string.Empty, Format, CultureInfo.InvariantCulture);
    }

    public override void Write(System.Text.Json.Utf8JsonWriter writer, DateTime value,
        System.Text.Json.JsonSerializerOptions options)
    {
        // Invariant culture keeps the separators and digits the same on every machine locale, so
        // Read can parse what Write produced.
        writer.WriteStringValue(value.ToString(Format, CultureInfo.InvariantCulture));
    }
}

internal class Card5PosServer : ICard5PosServer
{
    private readonly ICard5PosHttpContext httpContext;
    private readonly Card5Advanced cardAdvanced;
    private readonly ILogger<Card5PosServer> _logger;
    /// <summary>
    /// Number of retries after the first attempt, so a lookup can make up to four calls.
    /// </summary>
    private const int _retryCount = 3;

    public Card5PosServer(
        ICard5PosHttpContext httpContext,
        Card5Advanced cardAdvanced,
        ILogger<Card5PosServer> logger)
    {
        this.httpContext = httpContext;
        this.cardAdvanced = cardAdvanced;
        _logger = logger;
    }

    public async Task<Card5Client> FindClient(string value)
    {
        // With a valid advanced configuration the retry policy is skipped, and errors from the
        // advanced server propagate unchanged.
        if (cardAdvanced.ConfigurationValid)
            return new Card5Client(await cardAdvanced.GuestFromAdvancedServer(value).ConfigureAwait(false));

        // Only BadRequest network errors trigger a retry; other failures end the lookup at once.
        static bool IsBadRequest(NetworkException e)
            => e.StatusCode == HttpStatusCode.BadRequest;

        Task<Card5Client> FindClient() => FindGuest(value);
        Task OnRetryAsync(DelegateResult<Card5Client> result, TimeSpan delay, int retryAttempt, Context context)
            => ForceSyncAndWait(result, retryAttempt);

        var policy = Policy<Card5Client>
            .Handle<NetworkException>(IsBadRequest)
            .WaitAndRetryAsync(_retryCount, i => TimeSpan.FromMilliseconds(1), OnRetryAsync);

        var card5Result = await policy.ExecuteAndCaptureAsync(FindClient).ConfigureAwait(false);

        // A failed outcome, whether from exhausted retries or another captured exception, is
        // reported as client not found.
        if (card5Result.Outcome == OutcomeType.Failure)
        {
            throw new Resto.Front.Api.Exceptions.PaymentActionFailedException(Resources.ClientWasNotFoundByTrackCard5);
        }

        return card5Result.Result;
    }

    private async Task ForceSyncAndWait(DelegateResult<Card5Client> result, int retryAttempt)
    {
        // Counts the attempt about to run: retryAttempt 1 logs 3 left, and retryAttempt 3 logs 1
        // left.
        _logger.LogWarning("Failed to find client. {attempts} attempts left.\n{error}", (_retryCount - retryAttempt) + 1, result.Exception.Message);

        var isFirstAttempt = retryAttempt == 1;
        // The sync is forced only once, before the first retry; later retries only wait.
        if (isFirstAttempt)
            await ForcedSync().ConfigureAwait(false);
        
        await Task.Delay(1000).ConfigureAwait(false);
    }

    private async Task<Card5Client> FindGuest(string value)
    {
        // One value is searched as a phone, a card number or a card track at the same time.
        var endpoint = new FindGuestEndpoint(new AuthDataDto(value, UserSearchScope.Phone | UserSearchScope.CardNumber | UserSearchScope.CardTrack));

        var response = await httpContext.RunEndpoint(endpoint).ConfigureAwait(false);
        return new Card5Client(response);
    }
    
    public async Task<List<CachedWallet>> GetPaymentLimits(Guid orderId)
    {
        _logger.LogInformation("Get payment limits for order on POS server.");
    
        // The first request, made without program ids, supplies the bonus programs and the ids of
        // the deposit programs.
        var endpoint = new GetPaymentsEndpoint(orderId, null);
        var response = await httpContext.RunEndpoint(endpoint).ConfigureAwait(false);

        // Bonus entries come from the first response; deposit entries come only from the second
        // request, which carries the deposit ids.
        var result = response.GetBonusPrograms().ToList();
        var depositIds = response.GetDepositPrograms().Select(x => x.Id);

        if (depositIds.Any())
        {
            var depositsEndpoint = new GetPaymentsEndpoint(orderId, depositIds.ToList());

            response = await httpContext.RunEndpoint(depositsEndpoint).ConfigureAwait(false);
            result.AddRange(response.GetDepositPrograms());
        }

        return result.Select(CachedWalletFactory.Create).ToList();
    }
    
    public async Task PayOrder(decimal paymentSum, Guid orderId, Guid transactionId, List<CachedWallet> wallets)
    {
        _logger.LogInformation("Pay order {id}. Payment amount: {amount}. Wallets: {list}", orderId, paymentSum, string.Join(", ", wallets.Select(x => x.WalletId)));
        
        // Limits are fetched again at payment time, so the check uses current server values rather
        // than the cached wallets alone.
        var limitResponse = await GetPaymentLimits(orderId).ConfigureAwait(false);

        // Only limits of the first wallet's program type are summed. For example, bonus limits of
        // 300 and 200 allow a payment of at most 500. The selected wallets must cover the sum too.
        if (limitResponse.Where(x => x.ProgramType == wallets.First().ProgramType)
            .Sum(x => x.MaxPayment) < paymentSum || wallets.Sum(x => x.MaxPayment) < paymentSum)
        {
            throw new Resto.Front.Api.Exceptions.PaymentActionFailedException(Resources.CardNonSufficientFunds);
        }

        // ToList runs GetAssignedPayments once, here, before the request is built.
        var request = new PayEndpoint(new PayEndpoint.RequestDto(orderId, transactionId, GetAssignedPayments().ToList()));
        await httpContext.RunEndpoint(request).ConfigureAwait(false);

        // Caps each wallet at what it still has to cover and changes the caller's wallet objects
        // in place. For a sum of 500 and wallets of 300, 400 and 100: the first keeps 300, leaving
        // 200; the second is cut to 200, leaving 0; the third is left out.
        IEnumerable<CachedWallet> GetAssignedPayments()
        {
            var remainingPayment = paymentSum;

            foreach (var wallet in wallets)
            {
                if (remainingPayment <= 0) break;

                if (remainingPayment <= wallet.MaxPayment)
                    wallet.MaxPayment = remainingPayment;

                remainingPayment -= wallet.MaxPayment;
                yield return wallet;
            }
        }
    }

    public async Task<List<ClientWallet>> GetWallets(string credential)
    {
        _logger.LogInformation("Get user wallets for {0}", credential);

        var endpoint = new GetUserWalletsEndpoint(new(credential, UserSearchScope.Phone | UserSearchScope.CardNumber | UserSearchScope.CardTrack));
        var response = await httpContext.RunEndpoint(endpoint).ConfigureAwait(false);

        // Returns the response's wallet list as is, without mapping.
        return response.UserWallets;
    }

    public async Task<LoyaltyResult> UpdateOrder(Guid orderId)
    {
        var endpoint = new UpdateOrderEndpoint(orderId);
        var response = await httpContext.RunEndpoint(endpoint).ConfigureAwait(false);

        return response.LoyaltyResult;
    }

    public Task ForcedSync()
    {
        _logger.LogInformation("Starting POS-BIZ forced sync.");
        // Returns the endpoint task without awaiting it; ForceSyncAndWait awaits it before its
        // delay.
        return httpContext.RunEndpoint(new SyncWithBizEndpoint());
    }
}
