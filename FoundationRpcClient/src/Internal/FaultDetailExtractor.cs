using System;
using System.ServiceModel;

using Foundation.Annotations;

namespace Foundation.Rpc.Client.Internal
{
    internal sealed class FaultDetailExtractor : IFaultDetailExtractor
    {
        private readonly FaultDetailExceptionCatalog _exceptionCatalog;

        public FaultDetailExtractor(FaultDetailExceptionCatalog exceptionCatalog)
        {
            Check.NotNull(exceptionCatalog, nameof(exceptionCatalog));

            _exceptionCatalog = exceptionCatalog;
        }

        public bool TryExtractFault(ServiceFaultException serviceFaultException, out Fault fault)
        {
            // If the inner exception is indeed a fault exception of some sort, we can pull the fault object from it.

            if (serviceFaultException.InnerException is FaultException faultException)
            {
                // Only FaultException<GenericOperationFault> qualifies; the Detail property is
                // read by reflection because the generic argument is only known at run time.
                var faultExceptionType = faultException.GetType();

                // Check if inner exception is a generic fault exception carrying a GenericOperationFault.
                if (faultExceptionType.IsGenericType &&
                    faultExceptionType.GenericTypeArguments[0] == typeof(GenericOperationFault) &&
                    GetFaultPropertyValue(faultException) is GenericOperationFault operationFault &&
                    operationFault.Details != null)
                {
                    // Exception then contains an operation fault so we assign our fault object.
                    fault = operationFault.Details;
                    // A GenericOperationFault with null Details counts as not extracted.
                    return true;
                }
            }

            // Assign null to fault indicating we were unable to extract it.
            fault = null;
            return false;
        }

        public bool TryCreateException(Fault fault, out ServiceFaultException exception)
        {
            return _exceptionCatalog.TryCreateException(fault, out exception);
        }

        /// <summary>
        /// Returns null when the type has no public Detail property.
        /// </summary>
        private static object GetFaultPropertyValue(FaultException e) 
            => e.GetType().GetProperty("Detail")?.GetValue(e);
    }
}
