using System;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using NLog;

namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// Reads the manufacturer and model from WMI (Win32_ComputerSystem) and the screen size from
    /// the primary screen, each once, on first use.
    /// </summary>
    public sealed class ComputerSystem : IComputerSystem
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each Lazy caches its result, including the empty strings from a failed read, so a
        /// failure is not retried.
        /// </summary>
        private readonly Lazy<(string Manufacturer, string Model)> _system = new Lazy<(string, string)>(ReadSystem);
        private readonly Lazy<string> _screenSize = new Lazy<string>(ReadScreenSize);

        public string Manufacturer => _system.Value.Manufacturer;

        public string Model => _system.Value.Model;

        public string ScreenSize => _screenSize.Value;

        private static (string Manufacturer, string Model) ReadSystem()
        {
            try
            {
                // Only the two properties used are selected.
                using var searcher = new ManagementObjectSearcher(new SelectQuery("Win32_ComputerSystem", null, new[] { "Manufacturer", "Model" }));
                using var results = searcher.Get();
                // Only the first instance is read. With none, system is null, which using accepts,
                // and both values are empty.
                var system = results.Cast<ManagementBaseObject>().FirstOrDefault();
                using (system)
                {
                    return (system?["Manufacturer"] as string ?? string.Empty, system?["Model"] as string ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "The computer system cannot be read.");
                return (string.Empty, string.Empty);
            }
        }

        private static string ReadScreenSize()
        {
            try
            {
                var bounds = Screen.PrimaryScreen?.Bounds;
                return bounds == null
                    ? string.Empty
                    : string.Format(CultureInfo.InvariantCulture, "{0}x{1}", bounds.Value.Width, bounds.Value.Height);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "The screen size cannot be read.");
                return string.Empty;
            }
        }
    }
}
