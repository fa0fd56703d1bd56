/*
 * Exposes a diagnostic-session flag that lives in the system data container under one key, so
 * every user of that container sees the same state. StartSessionAsync and EndSessionAsync only
 * write 1 or 0 to the key. IsSessionActive is updated only by re-reading the key, once at
 * construction and again on each ValueChanged from the container. IsSessionActiveChanged fires
 * only when the value read differs from the cached one.
 */
using System;
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Sdk;
using System.Threading.Tasks;

namespace Suite.Diagnostics.Services
{
	internal sealed class DiagnosticSessionService : IDiagnosticSessionService, IDisposable
	{
		private const string DiagnosticSessionIndicator = "DiagnosticSessionIndicator";

		private readonly IDataContainer _container;
		private bool _isSessionActive;

		public DiagnosticSessionService(IDataContainerCatalog dataContainerCatalog)
		{
			_container = dataContainerCatalog.NotNull(nameof(dataContainerCatalog)).SystemDataContainer;
			_container.ValueChanged += OnValueChanged;
			// Reads the initial state. No handler can be attached yet, so this read never raises
			// IsSessionActiveChanged.
			UpdateIsSessionActive();
		}

		public event EventHandler? IsSessionActiveChanged;

		public bool IsSessionActive
		{
			get => _isSessionActive;
			private set
			{
				if (_isSessionActive == value)
				{
					return;
				}

				_isSessionActive = value;
				IsSessionActiveChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public async Task StartSessionAsync()
		{
			// Does not set IsSessionActive itself. The property changes only when a ValueChanged
			// notification leads to a re-read.
			await Task.Run(() => _container.Write(DiagnosticSessionIndicator, 1)).ConfigureAwait(false);
		}

		public async Task EndSessionAsync()
		{
			await Task.Run(() => _container.Write(DiagnosticSessionIndicator, 0)).ConfigureAwait(false);
		}

		public void Dispose()
		{
			// Detaches from the container, which is obtained from the catalog and so may outlive
			// this service.
			_container.ValueChanged -= OnValueChanged;
		}

		private void OnValueChanged(object? sender, EventArgs e)
		{
			UpdateIsSessionActive();
		}

		private void UpdateIsSessionActive()
		{
			// A missing key reads as false, which means no session.
			IsSessionActive = _container.Read(DiagnosticSessionIndicator, false);
		}
	}
}
