/*
 * Pushes the antivirus engine's up-to-date flag and engine details to callback clients whenever
 * either source changes. The constructor registers a factory that builds an AvEngineInfoCallback
 * from the two providers' current values. Initialize then subscribes to their change events, and
 * each handler only asks the registration to send. Dispose removes the subscriptions before
 * disposing the registration, so call Initialize once after construction and Dispose at shutdown.
 */
using System;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Suite.Common.Communication;
using Suite.Common.Communication.Callbacks;
using ISecurityProductStateProvider = Calvotor.Abstractions.Update.ISecurityProductStateProvider;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
	internal sealed class AvEngineInfoCallbackService : ICallbackService
	{
		private readonly IAvEngineInfoProvider _engineInfoProvider;
		private readonly ISecurityProductStateProvider _securityProductStateProvider;
		private readonly ICallbackRegistration _callbackRegistration;

		public AvEngineInfoCallbackService([NotNull] IAvEngineInfoProvider engineInfoProvider, [NotNull] ISecurityProductStateProvider securityProductStateProvider, [NotNull] ICallbackRegistrar callbackRegistrar)
		{
			Check.NotNull(engineInfoProvider, nameof(engineInfoProvider));
			Check.NotNull(securityProductStateProvider, nameof(securityProductStateProvider));
			Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
			_engineInfoProvider = engineInfoProvider;
			_securityProductStateProvider = securityProductStateProvider;
			// The lambda reads the providers each time it runs, not at construction. ToArray
			// copies Details, so a sent callback does not follow later changes to that sequence.
			_callbackRegistration = callbackRegistrar.Register<AvEngineInfoCallback>(() => new AvEngineInfoCallback
			{
				IsUpToDate = _securityProductStateProvider.IsUpToDate,
				UpdatedAt = _engineInfoProvider.UpdatedAt,
				Details = _engineInfoProvider.Details.ToArray()
			});
		}

		public void Dispose()
		{
			_engineInfoProvider.InfoChanged -= OnInfoChanged;
			_securityProductStateProvider.IsUpToDateChanged -= OnIsUpToDateChanged;
			_callbackRegistration.Dispose();
		}

		public void Initialize()
		{
			_engineInfoProvider.InfoChanged += OnInfoChanged;
			_securityProductStateProvider.IsUpToDateChanged += OnIsUpToDateChanged;
		}

		/// <summary>
		/// Both handlers ignore their event arguments, because the factory reads the new values
		/// again when it builds the callback.
		/// </summary>
		private void OnIsUpToDateChanged(object sender, Foundation.Common.ValueEventArgs<bool> e)
		{
			_callbackRegistration.Send();
		}

		private void OnInfoChanged(object sender, EventArgs e)
		{
			_callbackRegistration.Send();
		}
	}
}
