// Stands in for the account ("Elite") client library, a native DLL that can't be had: it keeps the
// session (the Elite token) and the device hash in its data folder across runs, and sends each call
// to the platform backend at "<PlatformBackendUrl>/elite/<call>" as JSON, with the session in
// X-Elite-Token.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.AuraPlatform.Auth.Elite
{
    internal static unsafe class EliteLibrary
    {
        private const string SettingName = "PlatformBackendUrl";
        private const int Ok = 0;
        private const int Error = 1;

        private static readonly object Sync = new object();
        private static string _dataFolder = string.Empty;
        private static string _token = string.Empty;
        private static string _deviceHash = string.Empty;

        public static string DeviceHash
        {
            get
            {
                lock (Sync)
                {
                    if (_deviceHash.Length == 0)
                    {
                        _deviceHash = LoadOrCreateDeviceHash();
                    }

                    return _deviceHash;
                }
            }
        }

        public static int Init(long libraryVersion, string dataFolder)
        {
            lock (Sync)
            {
                _dataFolder = dataFolder;
                _token = ReadSession();
            }

            return Ok;
        }

        public static int SetToken(string token)
        {
            lock (Sync)
            {
                _token = token ?? string.Empty;
                KeepSessionFile();
            }

            return Ok;
        }

        public static int Logout()
        {
            var result = Call("logout", new { }, null, 0, keepSession: false);
            SetToken(string.Empty);
            return result;
        }

        public static int Clean() => SetToken(string.Empty);

        /// <summary>
        /// Posts the call; on success writes the answer, else the error text. A session answer (one
        /// carrying Tokens.EliteToken) becomes the library's session when keepSession is set.
        /// </summary>
        public static int Call(string call, object request, char* output, int size, bool keepSession)
        {
            if (!TryGetBackend(out var backend))
            {
                return Write(Error, SettingName + " is not set", output, size);
            }

            string token;
            lock (Sync)
            {
                token = _token;
            }

            var webRequest = (HttpWebRequest)WebRequest.Create(new Uri(backend, "elite/" + call));
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            webRequest.Timeout = 30000;
            webRequest.Headers["X-Elite-Token"] = token;
            webRequest.Headers["X-Device-Hash"] = DeviceHash;

            try
            {
                var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
                using (var stream = webRequest.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }

                using (var response = (HttpWebResponse)webRequest.GetResponse())
                {
                    var text = ReadBody(response);
                    if (keepSession)
                    {
                        KeepSession(text);
                    }

                    return Write(Ok, text, output, size);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
            {
                using (errorResponse)
                {
                    return Write(Error, ErrorText(ReadBody(errorResponse), errorResponse.StatusDescription), output, size);
                }
            }
            catch (WebException)
            {
                return Write(Error, "no internet connection", output, size);
            }
        }

        public static int Write(string text, char* output, int size) => Write(Ok, text, output, size);

        private static int Write(int result, string text, char* output, int size)
        {
            if (output != null && size > 0)
            {
                var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                var length = Math.Min(bytes.Length, size - 1);
                var target = (byte*)output;
                for (var i = 0; i < length; i++)
                {
                    target[i] = bytes[i];
                }

                target[length] = 0;
            }

            return result;
        }

        private static void KeepSession(string text)
        {
            try
            {
                var eliteToken = JObject.Parse(text).SelectToken("Tokens.EliteToken")?.Value<string>();
                if (!string.IsNullOrEmpty(eliteToken))
                {
                    SetToken(eliteToken);
                }
            }
            catch (JsonException)
            {
            }
        }

        private static string ErrorText(string body, string statusDescription)
        {
            try
            {
                var message = JObject.Parse(body)["message"]?.Value<string>();
                if (!string.IsNullOrEmpty(message))
                {
                    return message;
                }
            }
            catch (JsonException)
            {
            }

            return statusDescription;
        }

        private static string ReadBody(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static bool TryGetBackend(out Uri backend)
        {
            var value = ConfigurationManager.AppSettings[SettingName];
            if (string.IsNullOrWhiteSpace(value))
            {
                value = Environment.GetEnvironmentVariable(SettingName);
            }

            if (Uri.TryCreate(value?.Trim(), UriKind.Absolute, out backend))
            {
                // Relative calls are resolved under the address, whether or not it ends in '/'.
                if (!backend.AbsoluteUri.EndsWith("/", StringComparison.Ordinal))
                {
                    backend = new Uri(backend.AbsoluteUri + "/");
                }

                return true;
            }

            return false;
        }

        private static string SessionPath => string.IsNullOrEmpty(_dataFolder) ? null : Path.Combine(_dataFolder, "session");

        private static string ReadSession()
        {
            try
            {
                return SessionPath != null && File.Exists(SessionPath) ? File.ReadAllText(SessionPath).Trim() : string.Empty;
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        /// <summary>The session is kept in the data folder, so a restarted program finds it.</summary>
        private static void KeepSessionFile()
        {
            try
            {
                if (SessionPath != null)
                {
                    Directory.CreateDirectory(_dataFolder);
                    File.WriteAllText(SessionPath, _token);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// The device hash is made once and kept in the data folder, so it stays the same across runs.
        /// </summary>
        private static string LoadOrCreateDeviceHash()
        {
            var path = string.IsNullOrEmpty(_dataFolder) ? null : Path.Combine(_dataFolder, "device");
            try
            {
                if (path != null && File.Exists(path))
                {
                    var stored = File.ReadAllText(path).Trim();
                    if (stored.Length > 0)
                    {
                        return stored;
                    }
                }

                var hash = Guid.NewGuid().ToString("N");
                if (path != null)
                {
                    Directory.CreateDirectory(_dataFolder);
                    File.WriteAllText(path, hash);
                }

                return hash;
            }
            catch (IOException)
            {
                return Guid.NewGuid().ToString("N");
            }
            catch (UnauthorizedAccessException)
            {
                return Guid.NewGuid().ToString("N");
            }
        }
    }
}
