using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using static Foundation.Common.SecurityCenter.SecurityCenterNativeMethods;

namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// The Security Center's product list and service.
    /// </summary>
    public static class SecurityCenterHelper
    {
        /// <summary>
        /// The Security Center service.
        /// </summary>
        public const string ServiceName = "wscsvc";

        /// <summary>
        /// Product list state codes, not the packed bits; ToPackedState maps them.
        /// </summary>
        private const uint WSC_SECURITY_PRODUCT_STATE_ON = 0;
        private const uint WSC_SECURITY_PRODUCT_STATE_SNOOZED = 2;
        private const uint WSC_SECURITY_PRODUCT_OUT_OF_DATE = 1;

        /// <summary>
        /// The registered products of the type, as the Security Center's own list gives them.
        /// </summary>
        public static IEnumerator<SecurityProduct> EnumerateSecurityProducts(SecurityProductType type)
        {
            // Runs on the first MoveNext, not on the call, so creation errors surface there.
            var listType = Type.GetTypeFromCLSID(WSCProductListClassId, true)!;
            var list = (IWSCProductList)Activator.CreateInstance(listType)!;
            // Disposing the enumerator early still runs both finally blocks and releases the COM
            // objects.
            try
            {
                list.Initialize((uint)type);
                var count = list.Count;
                for (uint i = 0; i < count; i++)
                {
                    // Released once the consumer moves on; the yielded SecurityProduct holds only
                    // copied values.
                    var product = list[i];
                    try
                    {
                        // A missing or unparsable GUID gives Guid.Empty, and missing strings give
                        // empty text.
                        yield return new SecurityProduct
                        {
                            InstanceGuid = Guid.TryParse(product.ProductGuid, out var guid) ? guid : Guid.Empty,
                            DisplayName = product.ProductName ?? string.Empty,
                            PathToSignedReportingExe = product.RemediationPath ?? string.Empty,
                            ProductState = new SecurityProductState(ToPackedState(product.ProductState, product.SignatureStatus)),
                        };
                    }
                    finally
                    {
                        Marshal.ReleaseComObject(product);
                    }
                }
            }
            finally
            {
                Marshal.ReleaseComObject(list);
            }
        }

        public static void StartSecurityCenterService()
        {
            using var service = new ServiceController(ServiceName);
            // ServiceController throws InvalidOperationException when the service cannot be
            // started or stopped.
            service.Start();
        }

        public static void StopSecurityCenterService()
        {
            using var service = new ServiceController(ServiceName);
            service.Stop();
        }

        /// <summary>
        /// The product list's state and signature status packed as the WMI product state is.
        /// </summary>
        private static uint ToPackedState(int state, int signatureStatus)
        {
            // Any state other than on or snoozed counts as off.
            uint packed = (uint)state switch
            {
                WSC_SECURITY_PRODUCT_STATE_ON => (uint)WscSecurityProviderState.WSC_SECURITY_PROVIDER_STATE_ON,
                WSC_SECURITY_PRODUCT_STATE_SNOOZED => (uint)WscSecurityProviderState.WSC_SECURITY_PROVIDER_STATE_SNOOZED,
                _ => (uint)WscSecurityProviderState.WSC_SECURITY_PROVIDER_STATE_OFF,
            };

            // Out-of-date signatures set 0x10, which SignaturesOutOfDate tests. On and out of date
            // gives 0x1010.
            return packed | ((uint)signatureStatus == WSC_SECURITY_PRODUCT_OUT_OF_DATE ? 0x10u : 0u);
        }
    }
}
