/*
 * Network kinds with fixed numeric values from 0 to 3, ending with All.
 */
using JetBrains.Annotations;

namespace Backend.UserApi.Model.Network
{
    [PublicAPI]
    public enum NetworkType
    {
        Wifi = 0,
        WWan = 1,
        Lan = 2,
        All = 3
    }
}
