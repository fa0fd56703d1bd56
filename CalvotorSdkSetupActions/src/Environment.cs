/*
 * Reports whether the running Windows is any server edition, using the native IsOS check.
 */
using Calvotor.Sdk.Setup.Actions.Interop;

namespace Calvotor.Sdk.Setup.Actions;

internal class Environment
{
    public static bool IsServerOs()
        => NativeMethods.IsOS(NativeMethods.OsType.AnyServer);
}
