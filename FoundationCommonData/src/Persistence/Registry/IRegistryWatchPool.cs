using System;
using System.IO;

namespace Foundation.Common.Data.Persistence.Registry;

/// <summary>
/// 		This component provides observation/notification of registry changes
/// </summary>
public interface IRegistryWatchPool
{
	/// <summary>
	/// 		Event raised on watching errors
	/// </summary>
	event ErrorEventHandler OnError;

	/// <summary>
	/// 		Subscribes to changes of a registry value
	/// </summary>
	/// <param name="registryKey">
	/// 		Watched key. If suscribing to key changes instead of values, <see cref="IRegistryKey.GetValueNames"/> can be used.
	/// </param>
	/// <param name="onValueChanged">
	/// 		Action to execute on value changes
	/// </param>
	/// <returns>
	/// 		Subscription handle
	/// </returns>
	IDisposable SubscribeToChanges( IRegistryKey registryKey, Action onValueChanged );
}
