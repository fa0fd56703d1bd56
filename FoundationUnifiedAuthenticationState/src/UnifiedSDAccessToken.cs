using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Foundation.UnifiedAuthentication.State
{
    /// <summary>
    /// The unified service discovery's access token and when it expires.
    /// </summary>
    public sealed record UnifiedSDAccessTokenData(string AccessToken, DateTime ExpirationTimeUtc);

    /// <summary>
    /// Turns the token into the text kept in the value catalog, and back.
    /// </summary>
    public interface IUnifiedSDAccessTokenSerializer
    {
        string Serialize(UnifiedSDAccessTokenData data);

        /// <summary>
        /// The token in the text; null when the text is null or not a token.
        /// </summary>
        UnifiedSDAccessTokenData TryDeserialize(string text);
    }

    internal sealed class UnifiedSDAccessTokenSerializer : IUnifiedSDAccessTokenSerializer
    {
        public string Serialize(UnifiedSDAccessTokenData data)
        {
            return data == null
                ? null
                : JsonConvert.SerializeObject(new Stored
                {
                    Token = data.AccessToken,
                    Expires = data.ExpirationTimeUtc.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)
                });
        }

        public UnifiedSDAccessTokenData TryDeserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            try
            {
                var stored = JsonConvert.DeserializeObject<Stored>(text);
                if (stored?.Token == null
                    || !DateTime.TryParse(stored.Expires, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var expires))
                {
                    return null;
                }

                return new UnifiedSDAccessTokenData(stored.Token, expires);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private sealed class Stored
        {
            [JsonProperty("token")]
            public string Token { get; set; }

            [JsonProperty("expires")]
            public string Expires { get; set; }
        }
    }

    /// <summary>
    /// Names of the unified service discovery values kept in the value provider catalog.
    /// </summary>
    public static class UnifiedSDPartnerValues
    {
        public const string ACCESS_TOKEN = "UnifiedSD.AccessToken";
    }
}
