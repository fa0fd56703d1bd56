/*
 * Exposes a set of services, with each entry pairing an unnamed bool and a string.
 */
using System.Collections.Generic;

namespace Foundation.Diagnostics.AppDiagnostics;

public interface IServiceNameProvider
{
    ISet<(bool, string)> Services { get; }
}
