/*
 * Exposes the ServicesPipeTimeout value under the local machine's Control key as an integer with a
 * change event. Initialize subscribes to container changes and reads the starting value, and each
 * change reads it again. When the value cannot be read, 45000 is used instead. Setting the
 * property only writes to the registry, and the exposed value follows once the container reports
 * the change.
 */
namespace Suite.Diagnostics.Services
{
	using System;
	using Foundation.Annotations;
	using Foundation.Common.Data.Persistence;
	using Foundation.Common.Data.Persistence.Registry;
	using Foundation.Composition;

	internal sealed class ServicesPipeTimeoutService : IServicesPipeTimeoutService, IInitializable, IDisposable
	{
		private const string ServicesPipeTimeoutValueName = "ServicesPipeTimeout";
		private readonly IRegistryDataContainer container;
		private int servicesPipeTimeout;
		private EventHandler servicesPipeTimeoutChanged;

		public ServicesPipeTimeoutService(IRegistryDataContainerFactory registryDataContainerFactory)
		{
			Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));

			container = registryDataContainerFactory.Open("LocalMachine:SYSTEM\\CurrentControlSet\\Control", false);
		}

		public event EventHandler ServicesPipeTimeoutChanged
		{
			add => servicesPipeTimeoutChanged = (EventHandler)Delegate.Combine(servicesPipeTimeoutChanged, value);
			remove => servicesPipeTimeoutChanged = (EventHandler)Delegate.Remove(servicesPipeTimeoutChanged, value);
		}

		public int ServicesPipeTimeout
		{
			get => servicesPipeTimeout;
			set => SetRegistryValueForTimeoutValue(value);
		}

		public void Initialize()
		{
			container.ValueChanged += OnContainerValueChanged;
			CalculateAggregateValue();
		}

		public void Dispose()
		{
			container.ValueChanged -= OnContainerValueChanged;
			container.Dispose();
		}

		private void OnContainerValueChanged(object sender, EventArgs e)
		{
			CalculateAggregateValue();
		}

		private void CalculateAggregateValue()
		{
			if(!container.TryRead(ServicesPipeTimeoutValueName, out int servicesPipeTimeoutValue))
			{
				// A missing value therefore reads as 45000 rather than 0.
				servicesPipeTimeoutValue = 45000; //default value
			}

			// Before Initialize the field is 0, so the first read raises the event unless the
			// stored value is also 0.
			if(servicesPipeTimeout != servicesPipeTimeoutValue)
			{
				servicesPipeTimeout = servicesPipeTimeoutValue;
				servicesPipeTimeoutChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void SetRegistryValueForTimeoutValue(int servicesPipeTimeoutValue)
		{
			// The value is written exactly as given, and no range check is done here.
			container.Write(ServicesPipeTimeoutValueName, servicesPipeTimeoutValue);
		}
	}
}
