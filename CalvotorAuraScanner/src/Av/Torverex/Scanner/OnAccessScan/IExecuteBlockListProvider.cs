/*
 * Answers whether a given path is on an execute block list.
 */
namespace Calvotor.Aura.Scanner.OnAccessScan
{
	internal interface IExecuteBlockListProvider
	{
		bool Contains(string path);
	}
}
