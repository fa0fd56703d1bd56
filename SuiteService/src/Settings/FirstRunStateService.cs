/*
 * Works out whether this start is the first one after an install, update or modify by reading
 * three nullable integer markers from the data container. Initialize must run before the flags are
 * read: for each marker equal to 1 it sets the matching flag and clears the marker to null, so a
 * flag is true for that one run only. Nothing here sets a marker to 1; this class only reads and
 * clears them. The three results are then logged.
 */
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;
using NLog;
using System.ComponentModel.Composition;

namespace Suite.Service.Settings
{
    /// <summary>
    /// Defines first run state of <see cref="IApplicationService"/>.
    /// </summary>
    [Export(typeof(IFirstRunStateService))]
    internal sealed class FirstRunStateService : IFirstRunStateService, IInitializable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null means no pending marker, and only the value 1 counts; 0, 2 or any other number
        /// leaves the flag false and the marker as it is.
        /// </summary>
        private readonly Valuable<int?> _afterInstallMarker;
        private readonly Valuable<int?> _afterUpdateMarker;
        private readonly Valuable<int?> _afterModifyMarker;

        /// <summary>
        /// Results of Initialize; they default to false and stay false if Initialize is never
        /// called.
        /// </summary>
        private bool _isFirstRunAfterInstall;
        private bool _isFirstRunAfterUpdate;
        private bool _isFirstRunAfterModify;

        /// <summary>
        /// Defines first run state of <see cref="IApplicationService"/>.
        /// </summary>
        [ImportingConstructor]
        public FirstRunStateService(IDataContainer dataContainer)
        {
            Check.NotNull(dataContainer, nameof(dataContainer));

            _afterInstallMarker = dataContainer.CreateValuable<int?>("AfterInstallMarker", null);
            _afterUpdateMarker = dataContainer.CreateValuable<int?>("AfterUpdateMarker", null);
            _afterModifyMarker = dataContainer.CreateValuable<int?>("AfterModifyMarker", null);
        }

        /// <inheritdoc />
        public bool IsFirstRunAfterInstall
        {
            get
            {
                return _isFirstRunAfterInstall;
            }

            // Private, so only Initialize changes the flag and callers see a fixed value
            // afterwards.
            private set
            {
                _isFirstRunAfterInstall = value;
            }
        }

        /// <inheritdoc />
        public bool IsFirstRunAfterUpdate
        {
            get
            {
                return _isFirstRunAfterUpdate;
            }

            private set
            {
                _isFirstRunAfterUpdate = value;
            }
        }

        /// <inheritdoc />
        public bool IsFirstRunAfterModify
        {
            get
            {
                return _isFirstRunAfterModify;
            }

            private set
            {
                _isFirstRunAfterModify = value;
            }
        }

        /// <inheritdoc />
        public void Initialize()
        {
            if (_afterInstallMarker.Value == 1)
            {
                // The flag is set before the marker is cleared, so this run reports true even
                // though storage no longer does.
                IsFirstRunAfterInstall = true;
                // Clearing makes the flag one-shot: marker 1 gives true now, then the next start
                // reads null and reports false.
                _afterInstallMarker.Value = null;
            }

            if (_afterUpdateMarker.Value == 1)
            {
                IsFirstRunAfterUpdate = true;
                _afterUpdateMarker.Value = null;
            }

            if (_afterModifyMarker.Value == 1)
            {
                IsFirstRunAfterModify = true;
                _afterModifyMarker.Value = null;
            }

            // Logs all three outcomes once per Initialize, using the property names as labels.
            Logger.Info(CultureInfo.InvariantCulture, "FirstRunState: {0} = {1}, {2} = {3}, {4} = {5}",
                nameof(IsFirstRunAfterInstall),
                IsFirstRunAfterInstall,
                nameof(IsFirstRunAfterUpdate),
                IsFirstRunAfterUpdate,
                nameof(IsFirstRunAfterModify),
                IsFirstRunAfterModify);
        }
    }
}
