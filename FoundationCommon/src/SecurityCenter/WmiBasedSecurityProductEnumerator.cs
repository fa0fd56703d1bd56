using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Instrumentation;

namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// Lists the Security Center products a WQL query selects.
    /// </summary>
    public sealed class WmiBasedSecurityProductEnumerator : IAsyncEnumerator<SecurityProduct>
    {
        private const string SecurityCenterNamespace = @"root\SecurityCenter2";

        private readonly AsyncManagementObjectSearcher _searcher;
        private readonly IAsyncEnumerator<ManagementBaseObject> _objects;

        public WmiBasedSecurityProductEnumerator(string query)
        {
            Check.NotEmpty(query, nameof(query));

            _searcher = new AsyncManagementObjectSearcher(new ManagementScope(SecurityCenterNamespace), new ObjectQuery(query));
            _objects = _searcher.Get().GetAsyncEnumerator();
        }

        public SecurityProduct? Current { get; private set; }

        public async ValueTask<bool> MoveNextAsync()
        {
            if (!await _objects.MoveNextAsync().ConfigureAwait(false))
            {
                // Null once the end is reached, so Current holds a product only after a true
                // result.
                Current = null;
                return false;
            }

            // Missing properties become defaults rather than errors.
            Current = SecurityProduct.Create(_objects.Current);
            return true;
        }

        public async ValueTask DisposeAsync()
        {
            // Enumerator first, then the searcher it reads from.
            await _objects.DisposeAsync().ConfigureAwait(false);
            await _searcher.DisposeAsync().ConfigureAwait(false);
        }
    }
}
