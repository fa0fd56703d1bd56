// Part of the platform backend stand-in: everything it holds, in memory. Every account starts
// unpaid; only the test's own call (/test/users/{email}/subscription) changes that.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformBackendServer
{
    internal sealed class User
    {
        public string Id { get; } = Guid.NewGuid().ToString("N");

        public string Email { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        public bool SubscriptionActive { get; set; }

        public DateTimeOffset SubscriptionEnds { get; set; } = DateTimeOffset.FromUnixTimeSeconds(0);

        public JObject Entitlements { get; set; } = new JObject();

        public HashSet<string> Devices { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public bool IdentityEnrolled { get; set; }

        public bool TotalCleanerEnrolled { get; set; }

        /// <summary>Paid while the subscription is active and its term has not ended.</summary>
        public bool IsPaid => SubscriptionActive && SubscriptionEnds > DateTimeOffset.UtcNow;

        public int DeviceLimit => IsPaid ? 5 : 1;
    }

    internal sealed class Section
    {
        public string Id { get; set; } = string.Empty;

        public DateTimeOffset Timestamp { get; set; }

        public JToken Value { get; set; } = JValue.CreateNull();
    }

    internal sealed class BackendState
    {
        public const string EicarMd5 = "44d88612fea8a8f36de82e1278abb02f";

        private readonly Dictionary<string, User> _users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _accessTokens = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, DateTimeOffset> _accessTokenExpiry = new Dictionary<string, DateTimeOffset>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _refreshTokens = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, Section> _sections = new Dictionary<string, Section>(StringComparer.Ordinal);
        private readonly Dictionary<string, byte[]> _uploads = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly List<JObject> _received = new List<JObject>();
        private readonly Jwt _jwt = new Jwt();
        private readonly TimeSpan _tokenLifetime;

        public BackendState(Uri prefix, IDictionary<string, string> users, TimeSpan tokenLifetime)
        {
            Prefix = prefix;
            _tokenLifetime = tokenLifetime;

            foreach (var user in users)
            {
                _users[user.Key] = new User { Email = user.Key, Password = user.Value };
            }

            // The sections that point every platform address at this server.
            var self = new JArray(prefix.AbsoluteUri);
            SetSection("service_discovery", new JObject { ["Domains"] = self, ["deployments"] = self.DeepClone() });
            SetSection("aura_platform_config", new JObject
            {
                ["ap_domains"] = self.DeepClone(),
                ["suite_services_domains"] = self.DeepClone(),
                ["dravofen_domains"] = self.DeepClone(),
                ["device_management_domains"] = self.DeepClone(),
                ["antivirus_domains"] = self.DeepClone(),
                ["environments"] = new JArray(),
            });
            SetSection("gpr", new JObject { ["domains"] = self.DeepClone() });
        }

        public object Sync { get; } = new object();

        public Uri Prefix { get; }

        /// <summary>The VPN backend's login (NAME:PASSWORD), handed out as the VPN token; null when none.</summary>
        public string? VpnLogin { get; set; }

        public User? FindUser(string email) => _users.TryGetValue(email ?? string.Empty, out var user) ? user : null;

        public void RemoveUser(User user)
        {
            _users.Remove(user.Email);
            foreach (var table in new[] { _sessions, _accessTokens, _refreshTokens })
            {
                foreach (var key in table.Where(pair => pair.Value == user.Email).Select(pair => pair.Key).ToList())
                {
                    table.Remove(key);
                }
            }
        }

        /// <summary>A new session: an Elite token, an access token and a refresh token.</summary>
        public (string EliteToken, string AccessToken, string RefreshToken) OpenSession(User user)
        {
            var eliteToken = Guid.NewGuid().ToString("N");
            _sessions[eliteToken] = user.Email;
            var (accessToken, refreshToken) = IssueTokens(user);
            return (eliteToken, accessToken, refreshToken);
        }

        public (string AccessToken, string RefreshToken) IssueTokens(User user)
        {
            var expires = DateTimeOffset.UtcNow + _tokenLifetime;
            var accessToken = _jwt.Issue(user.Id, user.Email, expires, user.IsPaid ? (JObject)user.Entitlements.DeepClone() : new JObject());
            var refreshToken = Guid.NewGuid().ToString("N");
            _accessTokens[accessToken] = user.Email;
            _accessTokenExpiry[accessToken] = expires;
            _refreshTokens[refreshToken] = user.Email;
            return (accessToken, refreshToken);
        }

        /// <summary>Takes the refresh token out of use and gives its user; null when unknown.</summary>
        public User? RedeemRefreshToken(string refreshToken)
        {
            if (refreshToken != null && _refreshTokens.TryGetValue(refreshToken, out var email))
            {
                _refreshTokens.Remove(refreshToken);
                return FindUser(email);
            }

            return null;
        }

        public User? UserOfSession(string eliteToken) =>
            eliteToken != null && _sessions.TryGetValue(eliteToken, out var email) ? FindUser(email) : null;

        public void CloseSession(string eliteToken) => _sessions.Remove(eliteToken ?? string.Empty);

        /// <summary>The user of an access token that has not expired; null otherwise.</summary>
        public User? UserOfAccessToken(string accessToken)
        {
            if (accessToken != null
                && _accessTokens.TryGetValue(accessToken, out var email)
                && _accessTokenExpiry[accessToken] > DateTimeOffset.UtcNow)
            {
                return FindUser(email);
            }

            return null;
        }

        public void SetSection(string name, JToken value)
        {
            _sections[name] = new Section
            {
                Id = name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8),
                Timestamp = DateTimeOffset.UtcNow,
                Value = value,
            };
        }

        public Section? FindSection(string name) => _sections.TryGetValue(name, out var section) ? section : null;

        public void Receive(string method, string path, string body)
        {
            JToken content;
            try
            {
                content = string.IsNullOrWhiteSpace(body) ? JValue.CreateNull() : JToken.Parse(body);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                content = body;
            }

            _received.Add(new JObject { ["method"] = method, ["path"] = path, ["body"] = content, ["time"] = DateTimeOffset.UtcNow });
        }

        public JArray Received(string? pathPrefix) =>
            new JArray(_received.Where(item => pathPrefix == null || ((string?)item["path"] ?? string.Empty).StartsWith(pathPrefix, StringComparison.OrdinalIgnoreCase)));

        public void StoreUpload(string hash, byte[] content) => _uploads[hash] = content;

        public bool HasUpload(string hash) => _uploads.ContainsKey(hash);
    }
}
