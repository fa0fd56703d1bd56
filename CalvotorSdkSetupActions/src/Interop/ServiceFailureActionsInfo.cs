/*
 * Managed description of a service's failure settings, which
 * ServiceUtility.SetServiceFailureActions converts to the native structure.
 */
using System;
using System.Collections.Generic;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    public class ServiceFailureActionsInfo
    {
        public TimeSpan ResetPeriod { get; init; }

        /// <summary>
        /// Defaults to an empty list, so Actions.Count is never read from null when the property is
        /// left unset.
        /// </summary>
        public IReadOnlyList<ServiceFailureAction> Actions { get; init; } = Array.Empty<ServiceFailureAction>();

        public string RebootMessage { get; init; }

        public string Command { get; init; }
    }
}
