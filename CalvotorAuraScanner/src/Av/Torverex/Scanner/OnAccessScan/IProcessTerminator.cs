/*
 * Ends a process by its id, and the bool reports success.
 */
namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IProcessTerminator
	{
		bool TerminateProcess(int processId);
	}
}
