using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace Foundation.Common.Debugging
{
    /// <summary>
    /// Quirks are debug overrides read from *.quirks files (JSON objects) in C:\Temp, the same
    /// marker files that switch on the installer's extra tracing. Without such a file quirks are
    /// disabled and every value reads as its type's default.
    /// </summary>
    public static class Quirks
    {
        private const string QuirksFolder = @"C:\Temp";
        private const string QuirksFilePattern = "*.quirks";

        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private static readonly Lazy<QuirkContainer> s_instance = new Lazy<QuirkContainer>(Load);

        /// <summary>
        /// The root container, loaded once on first use.
        /// </summary>
        public static QuirkContainer Instance => s_instance.Value;

        /// <summary>
        /// Keys of quirks read straight from the root container.
        /// </summary>
        public static class Key
        {
            public const string AnimationDesiredFramerate = nameof(AnimationDesiredFramerate);
        }

        /// <summary>
        /// Files are merged in name order, so a later file overrides the keys of an earlier one.
        /// A file that cannot be read or parsed is logged and skipped.
        /// </summary>
        private static QuirkContainer Load()
        {
            var root = new JObject();
            var enabled = false;

            try
            {
                if (Directory.Exists(QuirksFolder))
                {
                    foreach (var file in Directory.EnumerateFiles(QuirksFolder, QuirksFilePattern).OrderBy(p => p, StringComparer.OrdinalIgnoreCase))
                    {
                        enabled = true;
                        try
                        {
                            root.Merge(JObject.Parse(File.ReadAllText(file)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                        }
                        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
                        {
                            Log.Warn(ex, "Quirks file {0} is skipped.", file);
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Log.Warn(ex, "Quirks folder {0} cannot be read.", QuirksFolder);
            }

            return new QuirkContainer(root, enabled);
        }
    }
}
