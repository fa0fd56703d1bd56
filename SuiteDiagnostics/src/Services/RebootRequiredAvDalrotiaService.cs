/*
 * Wraps another reboot-required service and reports that a reboot is needed when either that
 * service says so or any of three fixed value names exists under a registry key chosen by OS
 * bitness. Initialize subscribes to change events from both the registry container and the wrapped
 * service, then computes the starting registry state. Setting the flag writes or clears those
 * registry values first and then passes the same value to the wrapped service. Dispose
 * unsubscribes from both sources and disposes the container.
 */
namespace Suite.Diagnostics.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Foundation.Annotations;
	using Foundation.Common.Data.Persistence.Registry;
	using Foundation.Composition;

	internal class RebootRequiredAvDalrotiaService : IRebootRequiredService, IInitializable, IDisposable
	{
		/// <summary>
		/// Only values with exactly these names count, so other names under the key are ignored
		/// when reading and left alone when clearing.
		/// </summary>
		private static readonly HashSet<string> DriversNames = new HashSet<string>(3)
		{
			"registryFilter",
			"fileFilter",
			"minifilter"
		};
		private readonly IRebootRequiredService decoratee;
		private readonly IRegistryDataContainer container;
		private bool decorateeValue;
		private EventHandler rebootRequiredChanged;
		
		public RebootRequiredAvDalrotiaService(IRebootRequiredService decoratee, IRegistryDataContainerFactory registryDataContainerFactory)
		{
			Check.NotNull(decoratee, nameof(decoratee));
			Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));

			this.decoratee = decoratee;
			container = registryDataContainerFactory.Open($"LocalMachine:SOFTWARE\\microsoft\\windows\\currentversion\\{(Environment.Is64BitOperatingSystem ? 64 : 32)}", false);
		}

		public event EventHandler RebootRequiredChanged
		{
			add => rebootRequiredChanged = (EventHandler)Delegate.Combine(rebootRequiredChanged, value);
			remove => rebootRequiredChanged = (EventHandler)Delegate.Remove(rebootRequiredChanged, value);
		}

		public bool RebootRequired
		{
			// Either source is enough: with no matching values but the wrapped service set to
			// true, the result is still true.
			get => decorateeValue || decoratee.RebootRequired;
			set
			{
				WriteAvirasDriverKeysToRegistry(value);
				decoratee.RebootRequired = value;
			}
		}

		public void Initialize()
		{
			container.ValueChanged += OnContainerValueChanged;
			decoratee.RebootRequiredChanged += OnDecorateeRebootRequiredChanged;
			CalculateAggregateValue();
		}

		public void Dispose()
		{
			container.ValueChanged -= OnContainerValueChanged;
			decoratee.RebootRequiredChanged -= OnDecorateeRebootRequiredChanged;
			container.Dispose();
		}

		private void OnContainerValueChanged(object sender, EventArgs e)
		{
			CalculateAggregateValue();
		}

		private void CalculateAggregateValue()
		{
			// The event is raised only when presence actually flips, so repeated registry
			// notifications with the same result stay silent.
			var value = EnumerateValues().Any();
			if (decorateeValue != value)
			{
				decorateeValue = value;
				rebootRequiredChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void WriteAvirasDriverKeysToRegistry(bool isDriverUpdated)
		{
			if (isDriverUpdated)
			{
				foreach (var driversName in DriversNames)
				{
					// The content is an empty string because reading only checks whether the name
					// exists.
					container.Write(driversName, string.Empty);
				}
			}
			else
			{
				foreach (var valueName in EnumerateValues())
				{
					// Only names that currently match are cleared, so names outside the fixed set
					// are never touched.
					container.Write(valueName, null);
				}
			}
		}
		
		private IEnumerable<string> EnumerateValues()
		{
			return container.EnumerateValues().Where(p => DriversNames.Contains(p));
		}

		private void OnDecorateeRebootRequiredChanged(object sender, EventArgs e)
		{
			// Changes in the wrapped service are forwarded without comparing old and new values.
			rebootRequiredChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
