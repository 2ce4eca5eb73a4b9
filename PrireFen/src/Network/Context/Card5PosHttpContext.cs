/*
 * Sends requests to the POS API under an access token that is fetched on demand and cached on the
 * instance. Before each request the token is refreshed if invalid. A one-slot semaphore makes
 * concurrent callers fetch it only once. A 401 response triggers a new token fetch and a retry. A
 * 400 response is rethrown with the error message from its JSON body when one can be read.
 */
using Arbus.Network;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using System.Threading;
using PrireFen.Config;
using PrireFen.Network.Endpoints;
using PrireFen.Network.Dto;
using Arbus.Network.Exceptions;
using System.Net;
using Polly;
using System;
using WaiterServer.Shared;
using System.Text.Json;
using System.Net.Http.Headers;
using System.Net.Http;

namespace PrireFen.Network.Context;

internal class Card5PosHttpContext : HttpClientContext, ICard5PosHttpContext
{
	public Card5PosHttpContext(
		INativeHttpClient nativeHttpClient,
		IOptionsMonitor<CardLoyaltySystem> cardConfiguration,
		ILogger<Card5PosHttpContext> logger) : base(nativeHttpClient)
	{
		_cardConfiguration = cardConfiguration;
		_logger = logger;
		_updatingToken = new SemaphoreSlim(1, 1);
	}

	/// <summary>
	/// The token check runs before the retry policy, so a token rejected by the server despite
	/// looking valid is handled by the 401 retry instead.
	/// </summary>
	public override async Task<HttpResponseMessage> RunEndpointInternal(ApiEndpoint endpoint)
	{
		await UpdateTokenIfItInvalid().ConfigureAwait(false);

		try
		{
			_logger.LogInformation("Sending request to POS ({PosUrl})", GetBaseUri());

			// Polly's RetryAsync without a count retries once, so a second 401 comes out as the
			// NetworkException.
			return await Policy
				.Handle<NetworkException>(x => x.StatusCode == HttpStatusCode.Unauthorized)
				.RetryAsync((e, retry) => UpdateToken())
				.ExecuteAsync(() => base.RunEndpointInternal(endpoint))
				.ConfigureAwait(false);
		}
		catch (NetworkException ex) when (ex.StatusCode == HttpStatusCode.BadRequest)
		{
			_logger.LogError(ex, "Failed to send request to POS ({PosUrl})", GetBaseUri());

			// Reads the exception text as the error body; a body that is not such JSON, or has no
			// error message, rethrows the original.
			BadRequestResponseDto? badRequestResponse = null;
			try
			{
				badRequestResponse = JsonSerializer.Deserialize<BadRequestResponseDto>(ex.Message, GlobalJsonSerializerOptions.Options);
			}
			catch (JsonException)
			{
			}

			if (badRequestResponse?.ErrorMessage is not null)
				throw new NetworkException(HttpStatusCode.BadRequest, badRequestResponse.ErrorMessage);

			throw;
		}
	}

	private async Task UpdateTokenIfItInvalid()
	{
		if (_token.IsValid)
			return;

		_logger.LogInformation("Access token is not valid. Try get a new one");

		using var _ = await SemaphoreScope
			.Enter(_updatingToken)
			.ConfigureAwait(false);

		// This is checked again after entering the semaphore, so a caller that waited while
		// another refreshed sees the new token and skips the fetch.
		if (!_token.IsValid)
			await UpdateToken().ConfigureAwait(false);
	}

	private async Task UpdateToken()
	{
		_logger.LogInformation("Updating token.");

		var config = _cardConfiguration.CurrentValue;

		var accessTokenEndpoint = new AccessTokenEndpoint(config.UserName, config.UserSecret);

		// This calls the base method directly, so the token request bypasses the token check and
		// 401 retry above and cannot recurse into them.
		using var responseMessage = await base.RunEndpointInternal(accessTokenEndpoint).ConfigureAwait(false);

		var response = await accessTokenEndpoint.GetResponse(responseMessage).ConfigureAwait(false);

		// Surrounding double quotes are trimmed from the response text before it becomes the
		// token.
		_token = new AccessToken(response.Trim('"'));

		_logger.LogInformation("Token updated.");
	}

	public override Uri GetBaseUri() => new(_cardConfiguration.CurrentValue.Url + "/api/");

	protected override void AddHeaders(HttpRequestHeaders headers)
	{
		// No header is sent while the token is invalid, for example on the first token request.
		if (_token.IsValid)
			headers.Add("AccessToken", _token.Value);
	}

	/// <summary>
	/// This guards only UpdateTokenIfItInvalid; the 401 retry path calls UpdateToken without it.
	/// </summary>
	private readonly SemaphoreSlim _updatingToken;

	private AccessToken _token;

	private readonly IOptionsMonitor<CardLoyaltySystem> _cardConfiguration;
	private readonly ILogger<Card5PosHttpContext> _logger;
}
