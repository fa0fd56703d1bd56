// Stand-in for the VPN user backend's data: the users it holds, the tokens it issued, its
// locations and the WireGuard sessions it runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VpnBackendServer
{
    internal sealed class BackendState
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, string> passwords;
        private readonly Dictionary<string, string> userByToken = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, WireGuardSession> sessions = new Dictionary<string, WireGuardSession>(StringComparer.Ordinal);
        private int nextClientAddress = 2;

        public BackendState(IDictionary<string, string> users, IEnumerable<string> locations)
        {
            passwords = new Dictionary<string, string>(users, StringComparer.Ordinal);
            Locations = locations.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public IReadOnlyList<string> Locations { get; }

        public bool IsKnownLocation(string code) => Locations.Contains(code, StringComparer.OrdinalIgnoreCase);

        public bool CheckPassword(string userName, string password)
        {
            lock (sync)
            {
                return userName != null && passwords.TryGetValue(userName, out var expected) && string.Equals(expected, password, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Issues a new token for a user whose password matches; null otherwise.
        /// </summary>
        public string Login(string userName, string password)
        {
            if (!CheckPassword(userName, password))
            {
                return null;
            }

            lock (sync)
            {
                var token = Guid.NewGuid().ToString("N");
                userByToken[token] = userName;
                return token;
            }
        }

        public string UserOf(string token)
        {
            lock (sync)
            {
                return token != null && userByToken.TryGetValue(token, out var user) ? user : null;
            }
        }

        public void Logout(string token)
        {
            lock (sync)
            {
                userByToken.Remove(token);
            }
        }

        public WireGuardSession OpenSession(string userName, string clientPublicKey)
        {
            lock (sync)
            {
                var session = new WireGuardSession(Guid.NewGuid().ToString(), userName, clientPublicKey, "10.7.0." + nextClientAddress++);
                sessions[session.Id] = session;
                return session;
            }
        }

        public WireGuardSession FindSession(string id)
        {
            lock (sync)
            {
                return id != null && sessions.TryGetValue(id, out var session) ? session : null;
            }
        }

        public bool CloseSession(string id)
        {
            lock (sync)
            {
                return id != null && sessions.Remove(id);
            }
        }
    }

    internal sealed class WireGuardSession
    {
        public WireGuardSession(string id, string userName, string clientPublicKey, string clientAddress)
        {
            Id = id;
            UserName = userName;
            ClientPublicKey = clientPublicKey;
            ClientAddress = clientAddress;
            ServerPublicKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
        }

        public string Id { get; }

        public string UserName { get; }

        public string ClientPublicKey { get; }

        public string ClientAddress { get; }

        public string ServerPublicKey { get; }
    }
}
