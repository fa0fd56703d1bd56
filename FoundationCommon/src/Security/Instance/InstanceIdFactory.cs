using System;
using System.Security.Cryptography;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Data;
using Microsoft.Win32;

namespace Foundation.Common.Security.Instance
{
    /// <summary>
    /// Ids of this machine that stay the same between runs: a hash of the machine's own id and the
    /// id generation, behind a prefix.
    /// </summary>
    public static class InstanceIdFactory
    {
        /// <param name="prefix">Put before the hash.</param>
        /// <param name="versionProvider">The id generation.</param>
        /// <param name="cache">Compute the id once; otherwise again on each read.</param>
        public static IValueProvider<string> CreateValueProvider(string prefix, IInstanceIdVersionProvider versionProvider, bool cache)
        {
            Check.NotNull(prefix, nameof(prefix));
            Check.NotNull(versionProvider, nameof(versionProvider));

            return cache
                ? ValueProvider.Create(CreateId(prefix, versionProvider.Version))
                : new ComputedProvider(() => CreateId(prefix, versionProvider.Version));
        }

        private static string CreateId(string prefix, int version)
        {
            using var sha256 = SHA256.Create();
            var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(GetMachineId() + ":" + version.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            var builder = new StringBuilder(prefix, prefix.Length + 32);
            for (var i = 0; i < 16; i++)
            {
                builder.Append(hash[i].ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }

        /// <summary>
        /// The id Windows gives the installation; the machine name where there is none.
        /// </summary>
        private static string GetMachineId()
        {
            try
            {
                using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                if (key?.GetValue("MachineGuid") is string machineGuid && machineGuid.Length > 0)
                {
                    return machineGuid;
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is System.Security.SecurityException || e is System.IO.IOException)
            {
            }

            return Environment.MachineName;
        }

        private sealed class ComputedProvider : IValueProvider<string>
        {
            private readonly Func<string> _compute;

            public ComputedProvider(Func<string> compute) => _compute = compute;

            public string Value => _compute();
        }
    }
}
