/*
 * Streams the antivirus products reported by WMI as an async sequence. The static constructor
 * registers SecurityProduct's factory with the WMI class factory once, before the first instance
 * is created. Enumerate then runs a security-product query filtered by AntivirusProduct's filter,
 * and yields results while the consumer pulls them. The query enumerator is disposed when
 * iteration ends, and also when the consumer stops early.
 */
#region

using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Instrumentation;
using Foundation.Common.SecurityCenter;
using Foundation.Installer.Common.Logging;

#endregion

namespace Foundation.Installer.Common.SystemInfo.SecurityCenter
{
    internal sealed class WmiAntivirusSoftwareEnumerator : IAntivirusSoftwareEnumerator
    {
        static WmiAntivirusSoftwareEnumerator()
        {
            WmiClassFactory<SecurityProduct>.RegisterTypeFactory(SecurityProduct.Create);
        }

        private readonly ILogger _logger;

        public WmiAntivirusSoftwareEnumerator(ILogger logger)
        {
            Check.NotNull(logger, nameof(logger));

            _logger = logger;
        }

        public async IAsyncEnumerable<AntivirusProduct> Enumerate()
        {
            var enumerator = new WmiBasedSecurityProductEnumerator(SecurityProduct.QueryString(AntivirusProduct.FilterString));
            // The await using disposes the enumerator even when the consumer stops early or an
            // exception is thrown.
            await using (enumerator.ConfigureAwait(false))
            {
                while (await enumerator.MoveNextAsync().ConfigureAwait(false))
                {
                    // Each result is cast to AntivirusProduct, so a result of any other type
                    // throws InvalidCastException.
                    yield return (AntivirusProduct) enumerator.Current!;
                }
            }
        }
    }
}
