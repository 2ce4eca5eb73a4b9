/*
 * Holds an access token together with the UTC moment it stops being usable, fixed at 14 minutes
 * after construction. Value throws instead of returning an expired or blank token.
 */
using System;

namespace PrireFen.Network.Dto
{
    internal struct AccessToken
    {
        private const int TokenExpiredMinutes = 14;

        private readonly DateTime _expireTime;
        private readonly string _value;

        internal string Value
        {
            get
            {
                if (!IsValid)
                    throw new InvalidOperationException("An attempt to get invalid token.");
                return _value;
            }
        }

        /// <summary>
        /// A default-constructed struct has the minimal DateTime and a null value, so it is invalid
        /// and Value throws.
        /// </summary>
        internal bool IsValid => _expireTime > DateTime.UtcNow && !string.IsNullOrWhiteSpace(_value);

        internal AccessToken(string token)
        {
            _expireTime = DateTime.UtcNow.Add(TimeSpan.FromMinutes(TokenExpiredMinutes));
            _value = token;
        }
    }
}
