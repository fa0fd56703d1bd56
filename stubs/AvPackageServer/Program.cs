// Stand-in for the antivirus update server: on 127.0.0.1, until standard input closes,
//   GET  /config.json       the package list: one entry (Name, Version, Link) per archive
//                           "<Name>-<Version>.zip" of the folder;
//   HEAD /packages/<file>   the archive's length;
//   GET  /packages/<file>   the archive, from the offset of a "Range: bytes=N-" header on.
// The service reads the list from the address the setting AvPackageConfigUrl gives.
// Usage: AvPackageServer --port N --folder DIR
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;

namespace AvPackageServer
{
    internal static class Program
    {
        private const string Usage = "Usage: AvPackageServer --port N --folder DIR";

        private static int Main(string[] args)
        {
            int? port = null;
            string folder = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                        break;
                    case "--folder":
                        folder = Path.GetFullPath(args[i + 1]);
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            if (port == null || folder == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var prefix = string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", port.Value);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                new Thread(() => Serve(listener, prefix, folder)) { IsBackground = true }.Start();
                Console.WriteLine("Serving {0} on {1}", folder, prefix);
                Console.In.ReadToEnd();
            }

            return 0;
        }

        private static void Serve(HttpListener listener, string prefix, string folder)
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

                try
                {
                    Answer(context, prefix, folder);
                }
                catch (Exception e) when (e is IOException || e is HttpListenerException)
                {
                    Console.Error.WriteLine(e.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private static void Answer(HttpListenerContext context, string prefix, string folder)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.Url.AbsolutePath;

            if (path == "/config.json" && request.HttpMethod == "GET")
            {
                var packages = Directory.EnumerateFiles(folder, "*.zip")
                    .Select(file => Path.GetFileNameWithoutExtension(file))
                    .Select(name => new { Name = name.Substring(0, Math.Max(0, name.LastIndexOf('-'))), Version = name.Substring(name.LastIndexOf('-') + 1), File = name + ".zip" })
                    .Where(p => p.Name.Length > 0 && Version.TryParse(p.Version, out _))
                    .Select(p => new { p.Name, p.Version, Link = prefix + "packages/" + Uri.EscapeDataString(p.File) })
                    .ToArray();
                Write(response, "application/json", System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(packages)));
                return;
            }

            var file = path.StartsWith("/packages/", StringComparison.Ordinal)
                ? Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(path.Substring("/packages/".Length))))
                : null;
            if (file == null || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }

            var length = new FileInfo(file).Length;
            if (request.HttpMethod == "HEAD")
            {
                response.ContentLength64 = length;
                return;
            }

            var offset = 0L;
            var range = request.Headers["Range"];
            // Only the open form "bytes=N-" is honoured. A range with an end, or a suffix range,
            // gets the whole file with 200, which HTTP allows a server to do for any Range it
            // declines.
            if (range != null && range.StartsWith("bytes=", StringComparison.Ordinal) && range.EndsWith("-", StringComparison.Ordinal))
            {
                offset = long.Parse(range.Substring(6, range.Length - 7), CultureInfo.InvariantCulture);
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format(CultureInfo.InvariantCulture, "bytes {0}-{1}/{2}", offset, length - 1, length));
            }

            using (var stream = File.OpenRead(file))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                response.ContentType = "application/zip";
                response.ContentLength64 = length - offset;
                stream.CopyTo(response.OutputStream);
            }
        }

        private static void Write(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
