/*
 * Tracks whether a pending reboot marker for the current product exists in a registry container
 * opened on the Session Manager path, and exposes this as a flag with a change event. Initialize
 * subscribes to container changes and computes the starting value, and each later change
 * recomputes it. Setting the flag only writes the marker or clears the matching values. The stored
 * flag changes only when the container reports the change back.
 */
namespace Suite.Diagnostics.Services
{
	using System;
	using System.Linq;
	using Foundation.Annotations;
	using Foundation.Common.Data.Persistence.Registry;
	using Foundation.Composition;
	using Foundation.Sdk;

	internal class RebootRequiredService : IRebootRequiredService, IInitializable, IDisposable
	{
		private readonly IRegistryDataContainer container;
		private readonly string drvstoreValueName;
		private bool rebootRequired;
		private EventHandler rebootRequiredChanged;

		public RebootRequiredService(IRegistryDataContainerFactory registryDataContainerFactory, IProductInstance productInstance)
		{
			Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));
			Check.NotNull(productInstance, nameof(productInstance));

			container = registryDataContainerFactory.Open("LocalMachine:SYSTEM\\CurrentControlSet\\Control\\Session Manager\\PendingFileRenameOperations", false);
			// For example, a canonical name X gives the value name \??\X.
			drvstoreValueName = "\\??\\" + productInstance.PrimaryCanonicalName;
        }

		public event EventHandler RebootRequiredChanged
		{
			add => rebootRequiredChanged = (EventHandler)Delegate.Combine(rebootRequiredChanged, value);
			remove => rebootRequiredChanged = (EventHandler)Delegate.Remove(rebootRequiredChanged, value);
		}

		public bool RebootRequired
		{
			get => rebootRequired;
			// The setter does not update the field itself, so a read right after a set returns the
			// old value until the change event arrives.
			set => WriteDrvstoreKeyToRegistry(value);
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
			var rebootRequiredValue = EnumerateValues().Any();
			// The event is raised only when presence differs from the stored flag.
			if(rebootRequired != rebootRequiredValue)
			{
				rebootRequired = rebootRequiredValue;
				rebootRequiredChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void WriteDrvstoreKeyToRegistry(bool isDriverUpdated)
		{
			if(isDriverUpdated)
			{
				// drvstoreValueName already carries the prefix.
				container.Write(drvstoreValueName, string.Empty);
			}
			else
			{
				foreach(var valueName in EnumerateValues())
				{
					container.Write(valueName, null);
				}
			}
		}

		private System.Collections.Generic.IEnumerable<string> EnumerateValues()
		{
			// Leading * and ! characters are stripped before the comparison, so *\??\X and !\??\X
			// also match. The comparison is ordinal and case-sensitive.
			return container.EnumerateValues().Where(c => c.TrimStart('*', '!') == drvstoreValueName);
		}
	}
}
