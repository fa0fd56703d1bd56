// Part of the platform backend stand-in: the HTTP side. Each request is answered from its body and
// the server's state; anything posted that no route knows (events, error reports) is stored.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformBackendServer
{
    internal sealed class BackendServer : IDisposable
    {
        private readonly BackendState _state;
        private readonly HttpListener _listener = new HttpListener();
        private Thread? _thread;

        public BackendServer(BackendState state)
        {
            _state = state;
            _listener.Prefixes.Add(state.Prefix.AbsoluteUri);
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = nameof(BackendServer) };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/');
            byte[] raw;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                raw = memory.ToArray();
            }

            var body = Encoding.UTF8.GetString(raw);
            Reply reply;
            try
            {
                lock (_state.Sync)
                {
                    reply = Route(request, path, body, raw);
                }
            }
            catch (JsonException e)
            {
                reply = Error(400, "Malformed request: " + e.Message);
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(reply.Body.ToString(Formatting.None));
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
            }
        }

        private Reply Route(HttpListenerRequest request, string path, string body, byte[] raw)
        {
            var method = request.HttpMethod.ToUpperInvariant();

            if (method == "GET" && path == "test/received")
            {
                return Ok(_state.Received(request.QueryString["path"]));
            }

            if (method == "PUT" && path.StartsWith("test/sections/", StringComparison.Ordinal))
            {
                _state.SetSection(path.Substring("test/sections/".Length), JToken.Parse(body));
                return Ok(new JObject());
            }

            if (method == "PUT" && path.StartsWith("upload/", StringComparison.Ordinal))
            {
                _state.StoreUpload(path.Substring("upload/".Length), raw);
                return Ok(new JObject());
            }

            // The public address lookup (the path the service's lookup asks): the caller's address
            // as this server sees it; where that address is, this server can't tell.
            if (method == "GET" && path == "addresslookup.example")
            {
                return Ok(new JObject { ["ip"] = request.RemoteEndPoint.Address.ToString(), ["isp"] = string.Empty, ["country_code"] = string.Empty, ["country_name"] = string.Empty, ["city"] = string.Empty });
            }

            if (method != "POST")
            {
                return Error(404, "Not found");
            }

            if (path.StartsWith("test/users/", StringComparison.Ordinal) && path.EndsWith("/subscription", StringComparison.Ordinal))
            {
                return SetSubscription(path.Substring("test/users/".Length, path.Length - "test/users/".Length - "/subscription".Length), JObject.Parse(body));
            }

            switch (path)
            {
                case "api/query":
                case "api/query/v2":
                    return QuerySections(JObject.Parse(body));
                case "v1/AuraReauth/Reauth":
                    return SignIn(request, JObject.Parse(body));
                case "v1/Aura/Auth/SignOut":
                    return SignOut(request, JObject.Parse(body));
                case "v1/Aura/Auth/RefreshTokens":
                    return RefreshTokens(request, JObject.Parse(body));
                case "Multiverse/Auth/Dependents":
                case "dependent-list-path":
                    return WithUser(request.Headers["X-Auth-Token"], _ => Ok(new JArray()));
                case "Multiverse/Auth/Masquerade":
                    return WithUser(request.Headers["X-Auth-Token"], _ => Error(404, "Dependent not found"));
                case "v1/AuraWeb/Family":
                case "v1/AuraWeb/MasqueradeToken":
                    return WithUser(request.Headers["X-Auth-Token"], _ => Error(404, "Not a family member"));
                case "v1/Aura/Billing/GetSubscriptions":
                    return WithUser(request.Headers["X-Auth-Token"], Subscriptions);
                case "v1/Aura/Billing/GetPlanId":
                    return WithUser(request.Headers["X-Auth-Token"], user => Plan(JObject.Parse(body)));
                case "v1/Aura/Registry/Device/Register":
                    return WithUser(AccessToken(request), user => RegisterDevice(user, JObject.Parse(body)));
                case "v1/Aura/Registry/Device/Unregister":
                    return WithUser(AccessToken(request), user => UnregisterDevice(user, JObject.Parse(body)));
                case "api/v2/hash/search":
                    return WithUser(AccessToken(request), _ => HashSearch(JArray.Parse(body)));
                case "api/v2/document/multiprocess/upload":
                    return WithUser(AccessToken(request), _ => UploadUrls(JArray.Parse(body)));
                case "subscription/status":
                    return SubscriptionStatus(_state.UserOfAccessToken(AccessToken(request)));
                case "vpn/authentication":
                    return VpnAuthentication(_state.UserOfAccessToken(AccessToken(request)));
            }

            if (path.StartsWith("elite/", StringComparison.Ordinal))
            {
                return Elite(path.Substring("elite/".Length), request.Headers["X-Elite-Token"], JObject.Parse(body));
            }

            // Error reports sent as Sentry envelopes are kept read, when they carry their key.
            if (path.EndsWith("/envelope", StringComparison.Ordinal))
            {
                // Only the X-Sentry-Auth header is read here; Sentry also takes sentry_key from
                // the query string, which this stub refuses with 401.
                if ((request.Headers["X-Sentry-Auth"] ?? string.Empty).IndexOf("sentry_key=", StringComparison.Ordinal) < 0)
                {
                    return Error(401, "The sentry_key is missing");
                }

                var envelope = SentryEnvelope.Read(raw);
                _state.Receive(method, "/" + path, envelope.ToString());
                return Ok(new JObject { ["id"] = envelope["event_id"] });
            }

            // Events, error reports and anything else posted are kept for the test to read.
            _state.Receive(method, "/" + path, body);
            return Ok(new JObject());
        }

        // ── Configuration service ────────────────────────────────────────────────────────────

        /// <summary>
        /// Answers each section asked for that the server holds; one whose metadata the client
        /// already has comes back without its value. Sections it doesn't hold are left out.
        /// </summary>
        private Reply QuerySections(JObject query)
        {
            var sections = new JObject();
            foreach (var property in query.Properties())
            {
                var section = _state.FindSection(property.Name);
                if (section == null)
                {
                    continue;
                }

                var metadata = new JObject { ["Id"] = section.Id, ["Timestamp"] = section.Timestamp };
                var answer = new JObject { ["metadata"] = metadata };
                if ((string?)property.Value["Id"] != section.Id)
                {
                    answer["value"] = section.Value.DeepClone();
                }

                sections[property.Name] = answer;
            }

            return Ok(new JObject { ["refreshAfterSec"] = 900, ["section"] = sections });
        }

        // ── Sign-in service ──────────────────────────────────────────────────────────────────

        private Reply SignIn(HttpListenerRequest request, JObject body)
        {
            if (string.IsNullOrEmpty(request.Headers["X-API-KEY"]))
            {
                return Error(401, "API key missing");
            }

            var user = _state.FindUser((string?)body["alias"] ?? string.Empty);
            if (user == null || user.Password != (string?)body["password"])
            {
                return Error(401, "Invalid credentials");
            }

            var (accessToken, refreshToken) = _state.IssueTokens(user);
            return Ok(new JObject { ["access_token"] = accessToken, ["refresh_token"] = refreshToken });
        }

        private Reply SignOut(HttpListenerRequest request, JObject body)
        {
            if (string.IsNullOrEmpty(request.Headers["X-API-KEY"]))
            {
                return Error(401, "API key missing");
            }

            return _state.RedeemRefreshToken((string?)body["refresh_token"] ?? string.Empty) == null
                ? Error(401, "Invalid refresh token")
                : Ok(new JObject());
        }

        private Reply RefreshTokens(HttpListenerRequest request, JObject body)
        {
            if (string.IsNullOrEmpty(request.Headers["X-API-KEY"]))
            {
                return Error(401, "API key missing");
            }

            var user = _state.RedeemRefreshToken((string?)body["refresh_token"] ?? string.Empty);
            if (user == null)
            {
                return Error(401, "Invalid refresh token");
            }

            var (accessToken, refreshToken) = _state.IssueTokens(user);
            return Ok(new JObject { ["access_token"] = accessToken, ["refresh_token"] = refreshToken });
        }

        // ── Account library's server ─────────────────────────────────────────────────────────

        private Reply Elite(string call, string eliteToken, JObject body)
        {
            switch (call)
            {
                case "login":
                {
                    var user = _state.FindUser((string?)body["email"] ?? string.Empty);
                    if (user == null || user.Password != (string?)body["password"])
                    {
                        return Error(401, "Invalid email or password");
                    }

                    var (session, accessToken, refreshToken) = _state.OpenSession(user);
                    return Ok(EliteStatus(user, session, accessToken, refreshToken));
                }

                case "refresh":
                case "phase1_migration":
                {
                    var user = _state.RedeemRefreshToken((string?)body["refresh_token"] ?? string.Empty);
                    if (user == null)
                    {
                        return Error(401, "Invalid refresh token");
                    }

                    _state.CloseSession(eliteToken);
                    var (session, accessToken, refreshToken) = _state.OpenSession(user);
                    return Ok(EliteStatus(user, session, accessToken, refreshToken));
                }

                case "confirm_email":
                    return Error(404, "Unknown confirmation code");

                case "activate":
                {
                    var user = _state.FindUser((string?)body["email"] ?? string.Empty);
                    var password = (string?)body["password"];
                    return user == null || (password != null && user.Password != password)
                        ? Error(401, "Invalid email or password")
                        : Ok(new JObject());
                }

                case "logout":
                    _state.CloseSession(eliteToken);
                    return Ok(new JObject());
            }

            var sessionUser = _state.UserOfSession(eliteToken);
            if (sessionUser == null)
            {
                return Error(401, "Not signed in");
            }

            switch (call)
            {
                case "status":
                {
                    var (accessToken, refreshToken) = _state.IssueTokens(sessionUser);
                    return Ok(EliteStatus(sessionUser, eliteToken, accessToken, refreshToken));
                }

                case "identity/enroll":
                    sessionUser.IdentityEnrolled = true;
                    return Ok(new JObject { ["status"] = "enrolled" });
                case "identity/status":
                    return Ok(new JObject { ["status"] = sessionUser.IdentityEnrolled ? "enrolled" : "not_enrolled" });
                case "total_cleaner/enroll":
                    sessionUser.TotalCleanerEnrolled = true;
                    return Ok(new JObject { ["status"] = "enrolled" });
                case "total_cleaner/status":
                    return Ok(new JObject { ["status"] = sessionUser.TotalCleanerEnrolled ? "enrolled" : "not_enrolled" });
                case "account/remove":
                    _state.RemoveUser(sessionUser);
                    return Ok(new JObject { ["Login"] = string.Empty, ["IsAnonymous"] = true });
            }

            return Error(404, "Unknown call");
        }

        /// <summary>The account library's status, in its field names.</summary>
        private static JObject EliteStatus(User user, string session, string accessToken, string refreshToken)
        {
            return new JObject
            {
                ["Tokens"] = new JObject { ["EliteToken"] = session, ["JWT"] = accessToken, ["JWTRefresh"] = refreshToken },
                ["Subscription"] = new JObject
                {
                    ["ExpTime"] = Math.Max(0, user.SubscriptionEnds.ToUnixTimeSeconds()),
                    ["IsActive"] = user.IsPaid,
                },
                ["Cohorts"] = new JObject { ["KL"] = false, ["Tornetor"] = false, ["OneTime"] = false },
                ["Login"] = user.Email,
                ["DevMax"] = user.DeviceLimit,
                ["DevMaxPremium"] = 5,
                ["DevMaxUsed"] = user.Devices.Count,
                ["IsAnonymous"] = false,
            };
        }

        // ── Billing ──────────────────────────────────────────────────────────────────────────

        private static Reply Subscriptions(User user)
        {
            var list = new JArray();
            if (user.IsPaid)
            {
                list.Add(new JObject
                {
                    ["user_id"] = user.Id,
                    ["name"] = "Premium",
                    ["class"] = "paid",
                    ["category_key"] = "premium",
                    ["status"] = "active",
                    ["term_start"] = DateTime.UtcNow.Date,
                    ["term_end"] = user.SubscriptionEnds.UtcDateTime,
                    ["term_renews"] = false,
                    ["plan_code"] = "premium",
                });
            }

            return Ok(list);
        }

        private static Reply Plan(JObject body)
        {
            var code = (string?)body["plan_code"] ?? string.Empty;
            return code.Length == 0
                ? Error(404, "Unknown plan")
                : Ok(new JObject { ["category_key"] = body["category_key"], ["plan_code"] = code, ["title"] = code });
        }

        /// <summary>The only way an account becomes paid: a call of the test's own.</summary>
        private Reply SetSubscription(string email, JObject body)
        {
            var user = _state.FindUser(Uri.UnescapeDataString(email));
            if (user == null)
            {
                return Error(404, "Unknown user");
            }

            user.SubscriptionActive = (bool?)body["active"] ?? false;
            user.SubscriptionEnds = DateTimeOffset.FromUnixTimeSeconds((long?)body["expires"] ?? 0);
            user.Entitlements = body["entitlements"] as JObject ?? new JObject();
            return Ok(new JObject());
        }

        /// <summary>
        /// The unified API's subscription: the bearer token's account as billing holds it; without
        /// a signed-in account, anonymous and unpaid.
        /// </summary>
        private static Reply SubscriptionStatus(User? user) => Ok(new JObject
        {
            ["is_anonymous"] = user == null,
            ["is_premium"] = user?.IsPaid ?? false,
            ["email"] = user?.Email,
            ["expires"] = user?.IsPaid == true ? user.SubscriptionEnds.UtcDateTime : (DateTime?)null,
        });

        /// <summary>
        /// The unified API's VPN token: the VPN backend's login, for the bearer's account while
        /// billing holds it paid. An anonymous or unpaid account is refused with the API's error
        /// code 3 (unauthorized), which the service's VPN sign-in ends on without signing out.
        /// </summary>
        private Reply VpnAuthentication(User? user)
        {
            if (user?.IsPaid != true)
            {
                return new Reply(403, new JObject { ["code"] = 3, ["message"] = "No paid subscription" });
            }

            return _state.VpnLogin == null
                ? Error(404, "No VPN account")
                : Ok(new JObject { ["jwt"] = _state.VpnLogin, ["authentication_method"] = "OAuth" });
        }

        // ── Device registry ──────────────────────────────────────────────────────────────────

        private static Reply RegisterDevice(User user, JObject body)
        {
            var deviceId = (string?)body["device_id"] ?? string.Empty;
            if (!user.Devices.Contains(deviceId) && user.Devices.Count >= user.DeviceLimit)
            {
                return Error(403, "Device limit reached");
            }

            user.Devices.Add(deviceId);
            return Ok(new JObject());
        }

        private static Reply UnregisterDevice(User user, JObject body)
        {
            return user.Devices.Remove((string?)body["device_id"] ?? string.Empty) ? Ok(new JObject()) : Error(404, "Unknown device");
        }

        // ── Cloud file check ─────────────────────────────────────────────────────────────────

        /// <summary>
        /// The verdict of each file by the MD5 hash it is sent: the EICAR test file is known
        /// malware (malware_status 1), everything else clean (0).
        /// </summary>
        private static Reply HashSearch(JArray requests)
        {
            var results = new JArray(requests.OfType<JObject>().Select(item =>
            {
                var md5 = ((string?)item["md5"] ?? string.Empty).ToLowerInvariant();
                var threat = md5 == BackendState.EicarMd5;
                return new JObject
                {
                    ["md5"] = item["md5"],
                    ["file_signature"] = item["file_signature"],
                    ["date"] = DateTime.UtcNow.ToString("o"),
                    ["threat_name"] = threat ? "EICAR-Test-File" : string.Empty,
                    ["malware_status"] = threat ? 1 : 0,
                };
            }));

            return Ok(results);
        }

        private Reply UploadUrls(JArray files)
        {
            var urls = new JObject();
            foreach (var file in files.OfType<JObject>())
            {
                var hash = (string?)file["hash"] ?? string.Empty;
                if (hash.Length > 0 && !_state.HasUpload(hash))
                {
                    urls[hash] = new Uri(_state.Prefix, "upload/" + Uri.EscapeDataString(hash)).AbsoluteUri;
                }
            }

            return Ok(urls);
        }

        // ── Helpers ──────────────────────────────────────────────────────────────────────────

        /// <summary>
        /// The access token of a request: the Authorization header (with or without "Bearer "), or
        /// the header named "Bearer".
        /// </summary>
        private static string AccessToken(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"] ?? request.Headers["Bearer"] ?? string.Empty;
            return authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : authorization.Trim();
        }

        private Reply WithUser(string accessToken, Func<User, Reply> answer)
        {
            var user = _state.UserOfAccessToken(accessToken);
            return user == null ? Error(401, "Invalid or expired access token") : answer(user);
        }

        private static Reply Ok(JToken body) => new Reply(200, body);

        private static Reply Error(int status, string message) => new Reply(status, new JObject { ["message"] = message });

        private sealed class Reply
        {
            public Reply(int status, JToken body)
            {
                Status = status;
                Body = body;
            }

            public int Status { get; }

            public JToken Body { get; }
        }
    }
}
