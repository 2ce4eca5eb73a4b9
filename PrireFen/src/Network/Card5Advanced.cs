/*
 * Looks up a guest on a separate advanced loyalty server using a scanned value. The URL and
 * authorization header come from the live CardAdvancedLoyalty options. ConfigurationValid reports
 * whether both settings are present. GuestFromAdvancedServer does not check it, so an empty Url
 * reaches the Uri constructor unless the caller checks first.
 */
using System;
using System.Threading.Tasks;
using Arbus.Network;
using PrireFen.Config;
using PrireFen.Network.Dto;
using PrireFen.Network.Endpoints;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace PrireFen.Network
{
    internal class Card5Advanced
    {
        private readonly IHttpClientContext _httpContext;
        private readonly IOptionsMonitor<CardAdvancedLoyalty> _optionsMonitor;
        private readonly ILogger<Card5Advanced> _logger;

        public Card5Advanced(
            IHttpClientContext httpContext,
            IOptionsMonitor<CardAdvancedLoyalty> optionsMonitor,
            ILogger<Card5Advanced> logger)
        {
            _httpContext = httpContext;
            _optionsMonitor = optionsMonitor;
            _logger = logger;
        }

        /// <summary>
        /// Both settings must be non-blank, and whitespace-only counts as missing. CurrentValue is
        /// read on each access, so the answer follows configuration changes.
        /// </summary>
        public bool ConfigurationValid =>
            !string.IsNullOrWhiteSpace(_optionsMonitor.CurrentValue.Url) &&
            !string.IsNullOrWhiteSpace(_optionsMonitor.CurrentValue.AuthorizationHeader);
            
        public async Task<CardAdvancedResult> GuestFromAdvancedServer(string scannedValue)
        {
            _logger.LogInformation("Trying to find client on Talnetec Advanced Server.");
            
            var getGuestEndpoint = new GetGuestFromAdvancedServerApiEndpoint(new Uri(_optionsMonitor.CurrentValue.Url + scannedValue),
                _optionsMonitor.CurrentValue.AuthorizationHeader);
            
            var result = await _httpContext.RunEndpoint(getGuestEndpoint).ConfigureAwait(false);
            
            _logger.LogInformation($"Guest '{result.FirstName} {result.LastName}', Phone='{result.Phone}'");
            return result;
        }
    }
}
