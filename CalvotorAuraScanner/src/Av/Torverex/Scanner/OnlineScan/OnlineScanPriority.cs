/*
 * Online scan priorities in ascending value: Normal, High, Realtime.
 */
namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal enum OnlineScanPriority
	{
		Normal,
		High,
		Realtime
	}
}
