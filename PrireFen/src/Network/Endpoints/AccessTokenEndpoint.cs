/*
 * Builds the GET request that asks for an access token. One form is a relative path, the other
 * targets an explicit server address with an /api prefix. Both normalize the credentials and
 * escape them into the query string.
 */
using System;
using System.Net.Http;
using Arbus.Network;

namespace PrireFen.Network.Endpoints
{
    internal class AccessTokenEndpoint : ApiEndpoint<string>
    {
        public const string OldUserName = "braratroWaiter";
        public const string OldPassword = "<OLD_PASSWORD>";

        public const string NewUserName = "Waiter";
        public const string NewPassword = "<NEW_PASSWORD>";
        
        public AccessTokenEndpoint(string userName, string password) 
            : base(HttpMethod.Get, $"v2/getAccessToken?userName={Uri.EscapeDataString(GetUserName(userName))}&password={Uri.EscapeDataString(GetPassword(password))}") { }
        
        public AccessTokenEndpoint(string address, string userName, string password) 
            : base(HttpMethod.Get, $"{address}/api/v2/getAccessToken?userName={Uri.EscapeDataString(GetUserName(userName))}&password={Uri.EscapeDataString(GetPassword(password))}") { }
        /// <summary>
        /// Null, empty or OldUserName becomes NewUserName, while whitespace or any other name
        /// passes unchanged. GetPassword applies the same rule with OldPassword and NewPassword.
        /// </summary>
        private static string GetUserName(string userName) => string.IsNullOrEmpty(userName) || userName == OldUserName ? NewUserName : userName;

        private static string GetPassword(string password) => string.IsNullOrEmpty(password) || password == OldPassword ? NewPassword : password;
    }
}
