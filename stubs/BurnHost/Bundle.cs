// Stand-in for the bundle's manifest inside a Burn bundle: the bundle's identity and its chain of
// packages, read from the BootstrapperApplicationData.xml the host is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BurnHost
{
    internal sealed class Bundle
    {
        private static readonly XNamespace DataNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        private Bundle(Guid id, string displayName, IReadOnlyList<Package> packages)
        {
            Id = id;
            DisplayName = displayName;
            Packages = packages;
        }

        public Guid Id { get; }

        public string DisplayName { get; }

        /// <summary>
        /// The chain in install order; uninstall runs it backwards.
        /// </summary>
        public IReadOnlyList<Package> Packages { get; }

        public static Bundle Load(string path)
        {
            var root = XDocument.Load(path).Root ?? throw new InvalidDataException($"{path} is empty.");
            var properties = root.Element(DataNamespace + "WixBundleProperties")
                             ?? throw new InvalidDataException($"{path} has no WixBundleProperties.");
            var packages = root.Elements(DataNamespace + "WixPackageProperties")
                               .Select(element => new Package(
                                   (string)element.Attribute("Package"),
                                   string.Equals((string)element.Attribute("Permanent"), "yes", StringComparison.OrdinalIgnoreCase)))
                               .ToList();
            return new Bundle(Guid.Parse((string)properties.Attribute("Id")), (string)properties.Attribute("DisplayName") ?? string.Empty, packages);
        }
    }

    internal sealed class Package
    {
        public Package(string id, bool permanent)
        {
            Id = id;
            Permanent = permanent;
        }

        public string Id { get; }

        /// <summary>
        /// A permanent package stays when the bundle is uninstalled.
        /// </summary>
        public bool Permanent { get; }
    }

    /// <summary>
    /// Stand-in for the bundle's registration (the machine's Add/Remove Programs entry and the
    /// packages' installed state): a file per bundle listing the packages it installed.
    /// </summary>
    internal sealed class Registration
    {
        private readonly string _path;

        public Registration(string folder, Guid bundleId)
        {
            _path = Path.Combine(folder, bundleId.ToString("B") + ".registration");
        }

        public bool IsRegistered => File.Exists(_path);

        public ISet<string> ReadInstalledPackages() =>
            new HashSet<string>(IsRegistered ? File.ReadAllLines(_path) : Array.Empty<string>(), StringComparer.Ordinal);

        public void Write(IEnumerable<string> installedPackages)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllLines(_path, installedPackages);
        }

        public void Remove() => File.Delete(_path);
    }
}
