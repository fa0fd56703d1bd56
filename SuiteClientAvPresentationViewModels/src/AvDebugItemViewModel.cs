/*
 * Shows antivirus status for a debug view: it turns the two on-access driver states into text and
 * the last update time into local time, all read live from the injected antivirus info. The
 * subscriptions pair each source property with the property derived from it, while the engine
 * details collection is taken once at construction.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;
using Foundation.Common.Collections;
using Suite.Client.Av;
using Suite.Common.Communication;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class AvDebugItemViewModel : ViewModel, IAvDebugItemViewModel
    {
        public AvDebugItemViewModel(IAntivirusInfo antivirusInfo)
        {
            Check.NotNull(antivirusInfo, nameof(antivirusInfo));

            _antivirusInfo = antivirusInfo;

            // Read only here, so a later replacement of the source's collection object would not
            // be picked up.
            _engineInfoDetails = _antivirusInfo.EngineInfoDetails;
        }



        public string OnAccessMiniFilterDriverState =>
            _antivirusInfo.OnAccessMiniFilterDriverState.ToString();
        public string OnAccessSecurityEnhancementDriverState =>
            _antivirusInfo.OnAccessSecurityEnhancementDriverState.ToString();
        /// <summary>
        /// Null stays null when no update time is known; otherwise the same instant is shown in the
        /// machine's local offset.
        /// </summary>
        public DateTimeOffset? AvUpdatedAt =>
            _antivirusInfo.AvUpdatedAt?.ToLocalTime();

        public IObservableReadOnlyCollection<EngineInfoDetailsItem> EngineInfoDetails =>
            _engineInfoDetails;



        /// <summary>
        /// Each Bind links a source property to the derived property computed from it.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(
                () => _antivirusInfo.OnAccessMiniFilterDriverState,
                () => OnAccessMiniFilterDriverState);

            yield return Bind(
                () => _antivirusInfo.OnAccessSecurityEnhancementDriverState,
                () => OnAccessSecurityEnhancementDriverState);

            yield return Bind(() => _antivirusInfo.AvUpdatedAt, () => AvUpdatedAt);
        }



        private readonly IAntivirusInfo _antivirusInfo;
        private readonly IObservableReadOnlyCollection<EngineInfoDetailsItem> _engineInfoDetails;
    }
}
