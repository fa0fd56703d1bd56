/*
 * Runs a function under a given timeout and returns a value of T. The guard itself is disposable.
 */
using System;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
	interface IThreadFreezeGuard<T>: IDisposable
	{
		T Execute(Func<T> action, TimeSpan timeout);
	}
}
