using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using NLog;
using Suite.Client.Av;
using Aura = Suite.Client.Localization.Properties.Aura;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// Signatures card view model
    /// </summary>
    internal sealed class SignaturesCardViewModel : Foundation.Sdk.Presentation.ViewModels.ViewModel, ISignaturesCardViewModel
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        [NotNull]
        private readonly Suite.Client.Av.IAntivirusInfo avInfo;

        [NotNull]
        private readonly Suite.Client.Av.IAntivirusUpdateInfo avUpdateInfo;

        /// <summary>
        /// Signatures update service.
        /// </summary>
        [NotNull]
        private readonly Suite.Client.Av.ISignaturesUpdateService signaturesUpdateService;

        /// <summary>
        /// Command to run update manually
        /// </summary>
        [NotNull]
        private readonly IAsyncPresentationCommand updateCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignaturesCardViewModel" /> class
        /// </summary>
        /// <param name="antivirusInfo"> Anti-virus info. </param>
        /// <param name="antivirusUpdateInfo"> Anti-virus update info. </param>
        /// <param name="signaturesUpdateService"> The update service. </param>
        /// <exception cref="ArgumentNullException"> If <paramref name="signaturesUpdateService" /> is null </exception>
        /// <exception cref="ArgumentNullException"> if <paramref name="antivirusInfo" /> is null </exception>
        public SignaturesCardViewModel([NotNull] Suite.Client.Av.IAntivirusInfo antivirusInfo, [NotNull] Suite.Client.Av.IAntivirusUpdateInfo antivirusUpdateInfo, [NotNull] Suite.Client.Av.ISignaturesUpdateService signaturesUpdateService)
        {
            // antivirusUpdateInfo is not checked here; a null value shows up only when IsUpdating
            // or its binding is first read.
            Check.NotNull(antivirusInfo, nameof(antivirusInfo));
            Check.NotNull(signaturesUpdateService, nameof(signaturesUpdateService));
            this.avInfo = antivirusInfo;
            this.avUpdateInfo = antivirusUpdateInfo;
            this.signaturesUpdateService = signaturesUpdateService;

            // The command only starts the update check; the card's state changes come through the
            // bindings, not through this call.
            this.updateCommand = new AsyncCommand(this.ExecuteUpdateCommand);
        }

        /// <inheritdoc />
        public string StatusText
        {
            get
            {
                // Outdated is checked before updating, so while an update runs on outdated
                // signatures the label stays on the update prompt; the updating label shows only
                // when signatures are reported up to date.
                if (this.IsOutdated == true)
                {
                    return Aura.Resources.Dashboard_Live_Update_Button;
                }

                if (this.IsUpdating == true)
                {
                    return Aura.Resources.Dashboard_Live_Update_Updating_Label;
                }

                return Aura.Resources.Dashboard_Live_Update_UpToDate_Label;
            }
        }

        /// <inheritdoc />
        public bool IsOutdated => this.CalculateIsOutdated();

        /// <inheritdoc />
        public bool IsUpdating => this.avUpdateInfo.UpdateState != global::Calvotor.Abstractions.Update.EngineUpdateState.None;

        /// <inheritdoc />
        public DateTimeOffset? UpdateDate => this.avInfo.AvUpdatedAt;

        /// <inheritdoc />
        public IAsyncPresentationCommand UpdateCommand => this.updateCommand;

        /// <summary>
        /// Runs the signatures update.
        /// </summary>
        private async Task ExecuteUpdateCommand()
        {
            // ConfigureAwait(false) lets the continuation run off the UI thread; nothing after the
            // await touches view state.
            await this.signaturesUpdateService.CheckForUpdates().ConfigureAwait(false);
        }
        /// <inheritdoc />
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {

            // Chains AvUpdatedAt to UpdateDate, which only forwards it, so bindings to UpdateDate
            // get notified too.
            yield return this.Bind(() => this.avInfo.AvUpdatedAt, () => this.UpdateDate);
            // A change of UpdateDate raises IsOutdated and StatusText again, so the card re-reads
            // both whenever the update date moves.
            yield return Bind(() => this.UpdateDate, this.AvSignaturesReleasedAtRaised);
            yield return Bind(() => this.avInfo.IsUpToDate, this.IsUpToDateRaised);
            // IsUpdating counts any state other than None as updating, so each state transition
            // refreshes both the flag and the label.
            yield return Bind(() => this.avUpdateInfo.UpdateState, this.IsUpdatingRaised);
        }

        /// <summary>
        /// Calculates if signatures are outdated.
        /// Signatures are considered outdated if they are reported as not up to date.
        /// </summary>
        /// <returns> If anti-virus signatures are outdated. </returns>
        private bool CalculateIsOutdated()
        {
            // The delta is only written to the trace log; the result depends on IsUpToDate alone,
            // so the update date never changes the outcome.
            var delta = DateTimeOffset.Now - this.UpdateDate;
            Log.Trace($"{this.UpdateDate}, {DateTimeOffset.Now}, {delta}, {this.avInfo.IsUpToDate}");
            return !this.avInfo.IsUpToDate;
        }

        /// <summary>
        /// Signatures up to date changed callback
        /// </summary>
        private void IsUpToDateRaised()
        {
            Log.Trace(nameof(this.IsUpToDateRaised));
            // StatusText depends on IsOutdated, so it is raised alongside it to keep the label in
            // step.
            this.RaisePropertyChanged(nameof(this.IsOutdated));
            this.RaisePropertyChanged(nameof(this.StatusText));
        }

        /// <summary>
        /// Signatures release date changed callback.
        /// </summary>
        private void AvSignaturesReleasedAtRaised()
        {
            Log.Trace(nameof(this.AvSignaturesReleasedAtRaised));
            this.RaisePropertyChanged(nameof(this.IsOutdated));
            this.RaisePropertyChanged(nameof(this.StatusText));
        }

        /// <summary>
        /// Handles the event when the IsUpdating status changes.
        /// </summary>
        private void IsUpdatingRaised()
        {
            Log.Trace(nameof(this.IsUpdatingRaised));
            this.RaisePropertyChanged(nameof(this.IsUpdating));
            this.RaisePropertyChanged(nameof(this.StatusText));
        }
    }
}
