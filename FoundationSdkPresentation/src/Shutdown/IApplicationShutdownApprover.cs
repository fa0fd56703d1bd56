/*
 * Asked with the pending exit code whether shutdown may proceed; the returned bool is the answer.
 */
namespace Foundation.Sdk.Presentation.Shutdown
{
	public interface IApplicationShutdownApprover
	{
		bool ApproveShutdown(int exitCode);
	}
}
