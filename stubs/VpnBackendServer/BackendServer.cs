// Stand-in for the VPN user backend: answers the user API (login, verify, logout, current,
// credentials, locations, purchase) and the WireGuard node API (connect, update, disconnect) from
// the request and BackendState. Every entitlement answer says unpaid.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VpnBackendServer
{
    internal sealed class BackendServer : IDisposable
    {
        /// <summary>Lifetime of a WireGuard session, in seconds, before the client must renew it.</summary>
        private const int SessionTtl = 600;

        private readonly BackendState state;
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;

        public BackendServer(BackendState state)
        {
            this.state = state ?? throw new ArgumentNullException(nameof(state));
        }

        public string Prefix { get; private set; }

        public void Start(int port)
        {
            Prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Prefix);
            listener.Start();
            thread = new Thread(Run) { IsBackground = true, Name = "VpnBackendServer" };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }

            listener.Close();
        }

        private void Run()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }

                var query = request.QueryString;
                var form = request.HttpMethod == "POST" && (request.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
                    ? HttpUtility.ParseQueryString(body)
                    : new NameValueCollection();
                var bearer = BearerToken(request.Headers["Authorization"]);

                var (status, answer) = Answer(request.HttpMethod, request.Url.AbsolutePath.Trim('/'), query, form, body, bearer);
                Write(context.Response, status, answer);
            }
            catch (Exception exception)
            {
                Write(context.Response, HttpStatusCode.InternalServerError, Result("ERROR", exception.Message));
            }
        }

        private (HttpStatusCode, JObject) Answer(string method, string path, NameValueCollection query, NameValueCollection form, string body, string bearer)
        {
            switch (path)
            {
                case "user/login" when method == "POST":
                    return Login(form);
                case "user/verify":
                    return state.CheckPassword(query["username"], query["password"])
                        ? (HttpStatusCode.OK, Result("OK"))
                        : (HttpStatusCode.OK, Result("NOT_AUTHORIZED", "Wrong user name or password."));
                case "user/logout":
                    return WithUser(query, bearer, (user, token) =>
                    {
                        state.Logout(token);
                        return Result("OK");
                    });
                case "user/current":
                    return WithUser(query, bearer, (user, token) =>
                    {
                        var answer = Result("OK");
                        answer["subscriber"] = Subscriber(user);
                        return answer;
                    });
                case "user/credentials":
                    return WithUser(query, bearer, (user, token) => Credentials(user, query["country"]));
                case "user/locations":
                    return WithUser(query, bearer, (user, token) => Locations());
                case "user/purchase":
                    return WithUser(query, bearer, (user, token) => Result("LICENSE_NOT_FOUND", "No purchase is held for this user."));
                case "wireguard/connect" when method == "POST":
                    return WireGuardConnect(JObject.Parse(body));
                case "wireguard/update" when method == "POST":
                    return WireGuardUpdate(JObject.Parse(body));
                case "wireguard/disconnect" when method == "POST":
                    return WireGuardDisconnect(JObject.Parse(body));
                default:
                    return (HttpStatusCode.NotFound, Result("NOT_FOUND", "Unknown resource '" + path + "'."));
            }
        }

        /// <summary>
        /// The login token is the account's NAME:PASSWORD; a wrong password is refused.
        /// </summary>
        private (HttpStatusCode, JObject) Login(NameValueCollection form)
        {
            var credential = form["access_token"] ?? string.Empty;
            var separator = credential.IndexOf(':');
            var user = separator < 0 ? credential : credential.Substring(0, separator);
            var password = separator < 0 ? null : credential.Substring(separator + 1);

            var token = state.Login(user, password);
            if (token == null)
            {
                return (HttpStatusCode.OK, Result("NOT_AUTHORIZED", "Wrong user name or password."));
            }

            var answer = Result("OK");
            answer["access_token"] = token;
            answer["subscriber"] = Subscriber(user);
            return (HttpStatusCode.OK, answer);
        }

        private JObject Credentials(string user, string country)
        {
            var location = string.IsNullOrEmpty(country) ? state.Locations.FirstOrDefault() : country;
            if (location == null || !state.IsKnownLocation(location))
            {
                return Result("NOT_FOUND", "Unknown location '" + country + "'.");
            }

            var answer = Result("OK");
            answer["ip"] = "127.0.0.1";
            answer["port"] = Port().ToString(System.Globalization.CultureInfo.InvariantCulture);
            answer["username"] = user;
            answer["password"] = Guid.NewGuid().ToString("N");
            answer["country"] = location;
            answer["name"] = location + "-node";
            return answer;
        }

        private JObject Locations()
        {
            var answer = Result("OK");
            answer["locations"] = new JArray(state.Locations.Select(code => new JObject
            {
                ["name"] = code,
                ["description"] = code,
                ["status"] = "OK",
                ["labels"] = new JObject { ["country"] = code }
            }));
            return answer;
        }

        private (HttpStatusCode, JObject) WireGuardConnect(JObject request)
        {
            var user = state.UserOf((string)request["access_token"]);
            if (user == null)
            {
                return (HttpStatusCode.Unauthorized, Result("NOT_AUTHORIZED"));
            }

            var publicKey = (string)request["client_public_key"];
            if (string.IsNullOrEmpty(publicKey))
            {
                return (HttpStatusCode.BadRequest, Result("INVALID_PARAMS", "The client public key is missing."));
            }

            var session = state.OpenSession(user, publicKey);
            return (HttpStatusCode.OK, new JObject
            {
                ["session_id"] = session.Id,
                ["server_public_key"] = session.ServerPublicKey,
                ["internal_ip"] = session.ClientAddress,
                ["internal_ip_len"] = "32",
                ["connect_ip"] = "127.0.0.1",
                ["connect_port"] = Port(),
                ["persistent_keepalive"] = 25,
                ["ttl"] = SessionTtl
            });
        }

        private (HttpStatusCode, JObject) WireGuardUpdate(JObject request)
        {
            var session = state.FindSession((string)request["session_id"]);
            return session == null
                ? (HttpStatusCode.NotFound, Result("NOT_FOUND", "Unknown session."))
                : (HttpStatusCode.OK, new JObject { ["ttl"] = SessionTtl });
        }

        private (HttpStatusCode, JObject) WireGuardDisconnect(JObject request)
        {
            return state.CloseSession((string)request["session_id"])
                ? (HttpStatusCode.OK, Result("OK"))
                : (HttpStatusCode.NotFound, Result("NOT_FOUND", "Unknown session."));
        }

        private (HttpStatusCode, JObject) WithUser(NameValueCollection query, string bearer, Func<string, string, JObject> answer)
        {
            var token = query["access_token"] ?? bearer;
            var user = state.UserOf(token);
            return user == null
                ? (HttpStatusCode.OK, Result("NOT_AUTHORIZED", "Unknown access token."))
                : (HttpStatusCode.OK, answer(user, token));
        }

        /// <summary>
        /// The user as the backend describes it: no bundle and no purchases, so nothing is paid for.
        /// </summary>
        private static JObject Subscriber(string user) => new JObject
        {
            ["id"] = Math.Abs(user.GetHashCode()),
            ["name"] = user,
            ["given_name"] = user,
            ["purchases"] = new JArray(),
            ["activated_devices"] = 1,
            ["active_sessions"] = 0
        };

        private int Port() => new Uri(Prefix).Port;

        private static JObject Result(string result, string error = null)
        {
            var answer = new JObject { ["result"] = result };
            if (error != null)
            {
                answer["error"] = error;
            }

            return answer;
        }

        private static string BearerToken(string header) =>
            header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7) : null;

        private static void Write(HttpListenerResponse response, HttpStatusCode status, JObject answer)
        {
            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            response.StatusCode = (int)status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
