/*
 * Offers a repair fix that raises the services pipe timeout to 180000 when the current value is
 * below that. Initialize must be called before use: it subscribes to the service's change event
 * and computes CanFix, which otherwise stays false. Each change event recomputes CanFix and raises
 * property change through SetProperty. Dispose removes the subscription.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Suite.Identity;

namespace Suite.Diagnostics.Services.Repair
{
    [SuppressMessage(RuleCategories.MaintainabilityRules, SdkRuleIds.CA1040AvoidEmptyInterfaces, Justification = "This is an exported interface and can't be changed")]
    internal interface IServicesPipeTimeoutFix : IRepairFix
    {
    }

    [Export(typeof(IServicesPipeTimeoutFix))]
    internal sealed class ServicesPipeTimeoutFix : NotifyPropertyChanged, IServicesPipeTimeoutFix, IInitializable, IDisposable
    {
        private readonly IServicesPipeTimeoutService _servicesPipeTimeoutService;
        private bool _canFix;

        [ImportingConstructor]
        public ServicesPipeTimeoutFix(IServicesPipeTimeoutService servicesPipeTimeoutService)
        {
            Check.NotNull(servicesPipeTimeoutService, nameof(servicesPipeTimeoutService));

            _servicesPipeTimeoutService = servicesPipeTimeoutService;
        }

        public bool CanFix
        {
            get { return _canFix; }

            private set { SetProperty(ref _canFix, value); }
        }

        public void Initialize()
        {
            _servicesPipeTimeoutService.ServicesPipeTimeoutChanged += OnServicesPipeTimeoutChanged;

            UpdateCanFix();
        }

        public void Dispose()
        {
            _servicesPipeTimeoutService.ServicesPipeTimeoutChanged -= OnServicesPipeTimeoutChanged;
        }

        /// <summary>
        /// Fix does nothing unless CanFix is true. For example, a timeout of 60000 gives CanFix
        /// true, so 180000 is written and a reboot is reported as needed. A timeout of 180000 or
        /// more returns false with no reboot.
        /// </summary>
        public bool Fix(out bool rebootRequired)
        {
            if (CanFix)
            {
                _servicesPipeTimeoutService.ServicesPipeTimeout = 180000;
                rebootRequired = true;
                return true;
            }
            rebootRequired = false;
            return false;
        }

        private void OnServicesPipeTimeoutChanged(object o, System.EventArgs e)
        {
            UpdateCanFix();
        }

        private void UpdateCanFix()
        {
            // The comparison is strict: a value of exactly 180000 counts as already fixed.
            CanFix = _servicesPipeTimeoutService.ServicesPipeTimeout < 180000;
        }
    }
}
