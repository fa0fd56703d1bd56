using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Diagnostics;
using Foundation.Composition;

namespace Foundation.Sdk.Diagnostics
{
    /// <summary>
    /// A service that provides a logging system that's only enabled during diagnostics sessions
    /// </summary>
    public sealed class DiagnosticSessionService : IContainerScopeService, IDiagnosticSessionStateProvider
    {
        /// <summary>
        /// Occurs when <see cref="IsDiagnisticSessionEnabled"/> changes
        /// </summary>
        public event EventHandler IsDiagnisticSessionEnabledChanged;

        /// <summary>
        /// The name of the diagnostic service
        /// </summary>
        public static readonly string DiagnosticSessionServiceName = typeof(DiagnosticSessionService).FullName;

        /// <summary>
        /// The system data container holding the toggle, cached for disposal purposes
        /// </summary>
        private readonly IDataContainer _systemContainer;

        /// <summary>
        /// Caching of the expensive calculable <see cref="IsDiagnisticSessionEnabled"/>
        /// </summary>
        private bool _isDiagnisticSessionEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticSessionService"/> class.
        /// </summary>
        /// <param name="dataContainerCatalog">The catalog that tracks non-persisted data containers.</param>
        public DiagnosticSessionService(IDataContainerCatalog dataContainerCatalog)
        {
            // The container is only read and subscribed here; its lifetime stays with the catalog.
            _systemContainer = Check.NotNull(dataContainerCatalog, nameof(dataContainerCatalog)).SystemDataContainer;
        }

        /// <summary>
        /// Gets whether the Diagnostic session is enabled
        /// </summary>
        public bool IsDiagnisticSessionEnabled
        {
            get
            {
                return _isDiagnisticSessionEnabled;
            }
            private set
            {
                // Only a real change raises the event, so repeated refreshes with the same value
                // stay silent.
                if (_isDiagnisticSessionEnabled != value)
                {
                    _isDiagnisticSessionEnabled = value;

                    //Notify that the diagnostic session state has changed
                    IsDiagnisticSessionEnabledChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Execute when the service is in operation.
        /// </summary>
        public void Initialize()
        {
            // Subscribing before the first read keeps a change made between the two from being
            // lost.
            _systemContainer.ValueChanged += IsDiagnisticSessionStateChanged;
            // Sets the starting state; since the field starts as false, listeners are notified
            // only if the session is already active.
            RefreshDiagnosticState();
        }

        /// <summary>
        /// Releases the unmanaged resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing keeps the shared system container from holding this service alive and
            // calling it after disposal.
            _systemContainer.ValueChanged -= IsDiagnisticSessionStateChanged;
        }

        /// <summary>
        /// Triggered when a value of the system container changes
        /// </summary>
        private void IsDiagnisticSessionStateChanged(object sender, EventArgs e) =>
            RefreshDiagnosticState();

        /// <summary>
        /// Reads the state and update the setting
        /// </summary>
        private void RefreshDiagnosticState()
        {
            // The property is set first so the change event fires before debug logging is
            // switched.
            IsDiagnisticSessionEnabled = _systemContainer.Read<bool>(SystemKeys.DebugSession);
            // Called on every refresh, even when the state did not change, so the logging setting
            // is reapplied each time.
            Foundation.Common.Diagnostics.Logging.SetDebugLogging(DiagnosticSessionServiceName, IsDiagnisticSessionEnabled);
        }
    }
}
