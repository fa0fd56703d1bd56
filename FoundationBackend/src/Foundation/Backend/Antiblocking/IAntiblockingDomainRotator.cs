/*
 * Links API invocation failures to a domain cycler; Install returns a session that Uninstall later
 * takes back.
 */
using Foundation.Backend.Common;

namespace Foundation.Backend.Antiblocking
{
	public interface IAntiblockingDomainRotator
	{
		IAntiblockingDomainRotatorSession Install(IApiInvocationFailureObservable observable, IDomainCycler domainCycler);
		void Uninstall(IAntiblockingDomainRotatorSession session);
	}
}
