using System;
using System.Globalization;
using System.Management;
using Foundation.Annotations;

namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// A security product registered with the Security Center.
    /// </summary>
    public class SecurityProduct
    {
        public Guid InstanceGuid { get; set; }

        public string DisplayName { get; set; } = string.Empty;

        public string PathToSignedProductExe { get; set; } = string.Empty;

        public string PathToSignedReportingExe { get; set; } = string.Empty;

        public SecurityProductState ProductState { get; set; }

        /// <summary>
        /// The WQL query of the Security Center class (<c>root\SecurityCenter2</c>) of the given name.
        /// </summary>
        public static string QueryString(string className)
        {
            Check.NotEmpty(className, nameof(className));

            return "SELECT * FROM " + className;
        }

        /// <summary>
        /// A product from a Security Center WMI object.
        /// </summary>
        public static SecurityProduct Create(ManagementBaseObject raw)
        {
            Check.NotNull(raw, nameof(raw));

            return new SecurityProduct
            {
                InstanceGuid = Guid.TryParse(raw["instanceGuid"] as string, out var guid) ? guid : Guid.Empty,
                DisplayName = raw["displayName"] as string ?? string.Empty,
                PathToSignedProductExe = raw["pathToSignedProductExe"] as string ?? string.Empty,
                PathToSignedReportingExe = raw["pathToSignedReportingExe"] as string ?? string.Empty,
                ProductState = new SecurityProductState(Convert.ToUInt32(raw["productState"] ?? 0u, CultureInfo.InvariantCulture)),
            };
        }
    }
}
