// Part of the platform backend stand-in: issues the signed JWTs the sign-in service hands out.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformBackendServer
{
    internal sealed class Jwt
    {
        private readonly byte[] _key;

        public Jwt()
        {
            _key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(_key);
            }
        }

        /// <summary>
        /// A token for the user: subject, e-mail, issue and expiry times, and the entitlements as a
        /// JSON object claim ("SubscriptionEntitlements").
        /// </summary>
        public string Issue(string userId, string email, DateTimeOffset expires, JObject entitlements)
        {
            var header = new JObject { ["alg"] = "HS256", ["typ"] = "JWT" };
            var payload = new JObject
            {
                ["sub"] = userId,
                ["email"] = email,
                ["jti"] = Guid.NewGuid().ToString("N"),
                ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["exp"] = expires.ToUnixTimeSeconds(),
                ["SubscriptionEntitlements"] = entitlements,
            };

            var unsigned = Encode(header) + "." + Encode(payload);
            using (var hmac = new HMACSHA256(_key))
            {
                return unsigned + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(unsigned)));
            }
        }

        private static string Encode(JObject value) => Base64Url(Encoding.UTF8.GetBytes(value.ToString(Formatting.None)));

        private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
