/*
 * Try-pattern lookup: when it returns false, version may be null and must not be used.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
	internal interface IPackageInfoProvider
	{
		bool TryGetVersion([MaybeNullWhen(false)] out Version version);
	}
}
