/*
 * Registers, checks and unregisters the current machine with a device-management API, and the
 * product instance's device hash identifies the machine. Registration builds a DeviceInfo from the
 * token's premium entitlement keys and from hardware, environment and product details, then sends
 * it with the token. The registered check does not call the API: it reads each premium
 * entitlement's "<key>.Devices" list from the token and looks for the hash there.
 * ShouldSkipDeviceRegister lets callers decide beforehand whether to register at all.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.AuraPlatform.DeviceManagement;
using Foundation.Auth;
using Foundation.Common.Debugging;
using Foundation.Common.Diagnostics;
using Foundation.Sdk;
using Suite.Common.EnvironmentInfo;
using System.Linq;
using System;
using Foundation.Common;

namespace Suite.Service.Account;

internal sealed class DeviceService : IDeviceService
{
    public DeviceService(
        IDeviceManagementApi deviceManagementApi,
        IProductInstance productInstance,
        IComputerSystem computerSystem,
        IEnvironmentInfoProvider environmentInfoProvider,
        IAuthTokenDetailsProvider tokenDetailsProvider)
    {
        Check.NotNull(deviceManagementApi, nameof(deviceManagementApi));
        Check.NotNull(productInstance, nameof(productInstance));
        Check.NotNull(computerSystem, nameof(computerSystem));
        Check.NotNull(environmentInfoProvider, nameof(environmentInfoProvider));
        Check.NotNull(tokenDetailsProvider, nameof(tokenDetailsProvider));
        this.deviceManagementApi = deviceManagementApi;
        this.productInstance = productInstance;
        this.computerSystem = computerSystem;
        this.environmentInfoProvider = environmentInfoProvider;
        this.tokenDetailsProvider = tokenDetailsProvider;
    }

    /// <summary>
    /// The device description is built from the token first, so the features sent are the premium
    /// entitlement keys that this token carries at call time.
    /// </summary>
    public async Task RegisterDeviceAsync(IAuthToken accessToken)
    {
        var deviceInfo = GetDeviceInfo(accessToken);
        await this.deviceManagementApi.RegisterDeviceAsync(accessToken, deviceInfo).ConfigureAwait(false);
    }

    /// <summary>
    /// Answers from the token's entitlement data alone. For each premium key, such as "Pro", it
    /// reads the string array under "Pro.Devices" and returns true at the first array that contains
    /// the device hash, compared case-insensitively. With no keys, or only null arrays, the result
    /// is false.
    /// </summary>
    public bool IsDeviceRegistered(IAuthToken accessToken)
    {
        var hash = productInstance.DeviceHash.Value;
        var pNames = tokenDetailsProvider.GetPremiumEntitlementsKeys(accessToken).ToArray();
        foreach (var premiumName in pNames)
        {
            var deviceValueName = $"{premiumName}.Devices";
            var deviceValues = tokenDetailsProvider.GetEntitlementValue<string[]>(accessToken, deviceValueName);
            // The null-conditional check plus == true makes a missing Devices value count as no
            // match instead of throwing.
            if (deviceValues?.Contains(hash, StringComparer.OrdinalIgnoreCase) == true)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The API is given only the hash to identify the device, the same value sent as Hash when
    /// registering.
    /// </summary>
    public async Task UnregisterDeviceAsync(IAuthToken accessToken)
    {
        var hash = productInstance.DeviceHash.Value;
        await this.deviceManagementApi.UnregisterDeviceAsync(accessToken, hash).ConfigureAwait(false);
    }

    public bool ShouldSkipDeviceRegister()
    {
        // On pre-generated installers we need to not register the current machine
        // until an user activates the trial/paid account, to prevent the creation
        // of garbage machines in the Admin Console
        var preGeneratedShouldNotRegister = Quirks.Instance.Get<Bool>("device.registration.preGeneratedShouldNotRegister").Value ?? false;
        // Skips only when the quirk is on and this is not a test build; a missing quirk counts as off.
        return preGeneratedShouldNotRegister && !productInstance.IsTestBuild;
    }

    private DeviceInfo GetDeviceInfo(IAuthToken accessToken)
    {
        var features = tokenDetailsProvider.GetPremiumEntitlementsKeys(accessToken).ToArray();

        return new DeviceInfo
        {
            Features = features,
            Hash = productInstance.DeviceHash.Value,
            Manufacturer = computerSystem.Manufacturer,
            Model = computerSystem.Model,
            Name = environmentInfoProvider.MachineName,
            Platform = environmentInfoProvider.Platform.ToString(),
            DeviceType = environmentInfoProvider.DeviceType.ToString(),
            Os = environmentInfoProvider.OperatingSystem.ToString(),
            OsVersion = environmentInfoProvider.OsVersion,
            AppName = productInstance.DisplayName,
            AppVersion = productInstance.Version.ToString(3)
        };
    }

    /// <summary>
    /// These are set once in the constructor and shared by every call; the service holds no other
    /// state.
    /// </summary>
    private readonly IDeviceManagementApi deviceManagementApi;
    private readonly IProductInstance productInstance;
    private readonly IComputerSystem computerSystem;
    private readonly IEnvironmentInfoProvider environmentInfoProvider;
    private readonly IAuthTokenDetailsProvider tokenDetailsProvider;
}
