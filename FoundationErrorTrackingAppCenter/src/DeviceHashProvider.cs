using Foundation.Annotations;
using Foundation.Sdk;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// The product instance's device hash, read on each use.
    /// </summary>
    internal sealed class DeviceHashProvider : IDeviceHashProvider
    {
        private readonly IProductInstance _productInstance;

        public DeviceHashProvider(IProductInstance productInstance)
        {
            _productInstance = Check.NotNull(productInstance, nameof(productInstance));
        }

        public string Value => _productInstance.DeviceHash.Value;
    }
}
