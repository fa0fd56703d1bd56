/*
 * Turns the on-access scan manager's state into a tray status: any state other than Enabled counts
 * as an error and carries a fixed message, while Indicator stays false and Priority stays 1. Both
 * derived properties read the manager on each access, and the subscriptions pair each of them with
 * ScanState.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class AvTrayStateViewModel : ViewModel, IAvTrayStateViewModel
    {
        private readonly IOnAccessScanManager TrayOnAccessScanManager;

        public AvTrayStateViewModel(IOnAccessScanManager onAccessScanManager)
        {
            Check.NotNull(onAccessScanManager, nameof(onAccessScanManager));

            TrayOnAccessScanManager = onAccessScanManager;
        }

        public bool IsError => TrayOnAccessScanManager.ScanState != AvOnAccessScanState.Enabled;

        /// <summary>
        /// Null whenever IsError is false, so the message and the flag always agree.
        /// </summary>
        public string ErrorMessage => IsError ? "Toast" : null;

        public bool Indicator => false;

        public int Priority => 1;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(
                () => TrayOnAccessScanManager.ScanState,
                () => IsError);

            yield return Bind(
                () => TrayOnAccessScanManager.ScanState,
                () => ErrorMessage);
        }
    }
}
