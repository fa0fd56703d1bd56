// Stands in for the antivirus engine's and drivers' MSI packages: what Windows Installer leaves in
// the registry for an installed product, which the service's MSI detection reads (the product code
// under its upgrade code, and the product's install properties), and the versions the engine keeps
// under its own key, which the service shows as engine info. The engine's libraries themselves are
// the stand-ins of stubs/AvEngine, beside the program.
using System;
using System.Globalization;
using System.Text;
using Microsoft.Win32;

namespace AvEngineSetup
{
    public static class EngineSetup
    {
        private const string InstallerKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer";
        private const string ProductsKey = InstallerKey + @"\UserData\S-1-5-18\Products";
        private const string EngineKey = @"SOFTWARE\Dalrotia\Scanner\CORE";

        /// <summary>
        /// The version of the engine stand-in's one signature set (the EICAR test file), which no
        /// update changes.
        /// </summary>
        public const string SignaturesVersion = "1.0.0";

        /// <summary>
        /// The engine package; its major version is the engine contract version the service runs with.
        /// </summary>
        public static readonly Product Engine = new Product(
            "Antivirus Engine", new Guid("E43F2902-B5C4-44B1-85D3-98BB206FE98A"), new Guid("6D5C7B1E-2F0A-4E8B-9C3D-5A1B2C3D4E5F"), "17.0.0");

        /// <summary>
        /// The drivers package.
        /// </summary>
        public static readonly Product Drivers = new Product(
            "Antivirus Drivers", new Guid("59468A1F-56A7-4CE1-B525-2099A91C13C3"), new Guid("8A7B6C5D-4E3F-4A2B-8C1D-0E9F8A7B6C5D"), "17.0.0");

        public static void Install()
        {
            // The engine's key is there before the service sees the engine installed and reads it.
            using (var engine = Registry.LocalMachine.CreateSubKey(EngineKey))
            {
                engine.SetValue("product_version", Engine.Version);
                foreach (var name in new[] { "virus_version", "database_version", "update_version", "yr_scan_version", "mlearn_version" })
                {
                    engine.SetValue(name, SignaturesVersion);
                }
            }

            Register(Engine);
            Register(Drivers);
        }

        public static void Uninstall()
        {
            Unregister(Engine);
            Unregister(Drivers);
            Registry.LocalMachine.DeleteSubKeyTree(EngineKey, false);
        }

        public static int Main(string[] args)
        {
            switch (args.Length == 1 ? args[0] : null)
            {
                case "install":
                    Install();
                    return 0;
                case "uninstall":
                    Uninstall();
                    return 0;
                default:
                    Console.Error.WriteLine("AvEngineSetup install | uninstall");
                    return 1;
            }
        }

        private static void Register(Product product)
        {
            using (var upgradeCode = Registry.LocalMachine.CreateSubKey($@"{InstallerKey}\UpgradeCodes\{Pack(product.UpgradeCode)}"))
            {
                upgradeCode.SetValue(Pack(product.ProductCode), string.Empty);
            }

            using (var properties = Registry.LocalMachine.CreateSubKey($@"{ProductsKey}\{Pack(product.ProductCode)}\InstallProperties"))
            {
                properties.SetValue("DisplayName", product.Name);
                properties.SetValue("DisplayVersion", product.Version);
                properties.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            }
        }

        private static void Unregister(Product product)
        {
            Registry.LocalMachine.DeleteSubKeyTree($@"{InstallerKey}\UpgradeCodes\{Pack(product.UpgradeCode)}", false);
            Registry.LocalMachine.DeleteSubKeyTree($@"{ProductsKey}\{Pack(product.ProductCode)}", false);
        }

        /// <summary>
        /// The packed form Windows Installer names its keys by: the first three groups reversed,
        /// every later byte with its two hex digits swapped.
        /// </summary>
        private static string Pack(Guid guid)
        {
            var text = guid.ToString("N").ToUpperInvariant();
            var packed = new StringBuilder(32);
            foreach (var (start, count) in new[] { (0, 8), (8, 4), (12, 4) })
            {
                for (var i = start + count - 1; i >= start; i--)
                {
                    packed.Append(text[i]);
                }
            }

            for (var i = 16; i < 32; i += 2)
            {
                packed.Append(text[i + 1]).Append(text[i]);
            }

            return packed.ToString();
        }

        public sealed class Product
        {
            public Product(string name, Guid upgradeCode, Guid productCode, string version)
            {
                Name = name;
                UpgradeCode = upgradeCode;
                ProductCode = productCode;
                Version = version;
            }

            public string Name { get; }

            public Guid UpgradeCode { get; }

            public Guid ProductCode { get; }

            public string Version { get; }
        }
    }
}
