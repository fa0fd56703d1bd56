/*
 * Builds the global properties attached to tracked events. UpdateProperties applies them to a
 * payload, and UpdateTimestamp applies only a Unix timestamp. Initialize registers stage handlers
 * and adds fixed environment and product values. Later, the startup stages add the upgrade flag
 * and mode, and the Processing stage adds the mode again once planning is done. Every value is
 * stored as a factory; constants are wrapped in a lambda that returns the captured value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Extensions;
using Foundation.Installer.Common.Tracking;

namespace Foundation.Installer.Bootstrapper.Tracking
{
    internal sealed class GlobalProperties: IGlobalPropertiesService, IInitializable
    {
        private readonly IInstallerStageActions _installerStageActions;
        private readonly IProductInstance _productInstance;
        private readonly IEnvironmentInfoProvider _environmentInfoProvider;
        private readonly LaunchParameters _launchParameters;
        private readonly IDetectResult _detectResult;
        private readonly IPlanInfo _planInfo;
        /// <summary>
        /// Collects the key and value factories added through AddGlobalProperty. UpdateProperties
        /// applies them to a payload.
        /// </summary>
        private readonly GlobalPropertiesEventBuilder _globalPropertiesEventBuilder;
        /// <summary>
        /// Used only by UpdateTimestamp, kept separate from the global property builder.
        /// </summary>
        private readonly IEventBuilder _unixTimestampEventBuilder;
        private readonly DisposableBag _disposableBag;

        public GlobalProperties(IInstallerStageActions installerStageActions, IProductInstance productInstance, 
            IEnvironmentInfoProvider environmentInfoProvider, LaunchParameters launchParameters, 
            IDetectResult detectResult, IPlanInfo planInfo)
        {
            Check.NotNull(installerStageActions, nameof(installerStageActions));
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(environmentInfoProvider, nameof(environmentInfoProvider));
            Check.NotNull(launchParameters, nameof(launchParameters));
            Check.NotNull(detectResult, nameof(detectResult));
            Check.NotNull(planInfo, nameof(planInfo));

            _installerStageActions = installerStageActions;
            _productInstance = productInstance;
            _environmentInfoProvider = environmentInfoProvider;
            _launchParameters = launchParameters;
            _detectResult = detectResult;
            _planInfo = planInfo;

            _globalPropertiesEventBuilder = new GlobalPropertiesEventBuilder();
            _unixTimestampEventBuilder = new UnixTimestampEventBuilder();
            _disposableBag = new DisposableBag(1);
        }

        /// <summary>
        /// Stage handlers are registered before the fixed values are added. Constants are read once
        /// here, while time is passed as a factory, so DateTime.UtcNow is read each time the
        /// factory runs instead of being frozen at initialization.
        /// </summary>
        public void Initialize()
        {
            _disposableBag.Add(_installerStageActions.RegisterAction(HandleDetectComplete, InstallerStage.StartupNotPresent,
                InstallerStage.StartupPresent, InstallerStage.StartupUpgrade));

            _disposableBag.Add(_installerStageActions.RegisterAction(HandlePlanComplete, InstallerStage.Processing));

            AddGlobalProperty("platform", "windows");
            AddGlobalProperty("os", _environmentInfoProvider.Os);
            AddGlobalProperty("os_version", _environmentInfoProvider.OsVersion);
            AddGlobalProperty("fx_version", _environmentInfoProvider.FxVersion);
            AddGlobalProperty("culture", CultureInfo.CurrentCulture.Name);
            AddGlobalProperty("time", () => DateTime.UtcNow.ToUnixTimeMilliseconds());
            AddGlobalProperty("sd_source", "reporting_domains");

            AddGlobalProperty("device_hash", _productInstance.DeviceHash);
            AddGlobalProperty("app_name", _productInstance.AlternativeCanonicalName + ".windows");
            AddGlobalProperty("app_version", _productInstance.Version.ToString(3));
            AddGlobalProperty("app_release", _productInstance.Release.ToString(CultureInfo.InvariantCulture));
            AddGlobalProperty("dist_channel", _productInstance.Tag);
            // is_silent inverts IsInteractive: an interactive launch gives 0, any other gives 1.
            AddGlobalProperty("is_silent", _launchParameters.IsInteractive ? 0 : 1);
        }

        public void Dispose()
        {
            _disposableBag.Dispose();
        }

        public void AddGlobalProperty(string key, Func<object> valueFactory) =>
            _globalPropertiesEventBuilder.AddGlobalProperty(key, valueFactory);

        /// <summary>
        /// Wraps the fixed value in a closure that returns the same captured object on every call.
        /// </summary>
        public void AddGlobalProperty(string key, object value) => AddGlobalProperty(key, () => value);

        public IReadOnlyDictionary<string, object> UpdateProperties(IReadOnlyDictionary<string, object> payload)
        {
            return payload.UpdateProperties(_globalPropertiesEventBuilder);
        }

        /// <summary>
        /// Applies only the Unix timestamp builder, not the global properties.
        /// </summary>
        public IReadOnlyDictionary<string, object> UpdateTimestamp(IReadOnlyDictionary<string, object> data)
        {
            return data.UpdateProperties(_unixTimestampEventBuilder);
        }

        /// <summary>
        /// Runs at any of the three startup stages. The mode is added again in HandlePlanComplete
        /// at the Processing stage, after the plan action may have changed.
        /// </summary>
        private void HandleDetectComplete(object obj)
        {
            AddGlobalProperty("is_upgrade", _detectResult.IsUpgradeDetected ? 1 : 0);
            AddGlobalProperty("mode", _planInfo.Action.ToString());
        }

        private void HandlePlanComplete(object obj)
        {
            AddGlobalProperty("mode", _planInfo.Action.ToString());
        }
    }
}
