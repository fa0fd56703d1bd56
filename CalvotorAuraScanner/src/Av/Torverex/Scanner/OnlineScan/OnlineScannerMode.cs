/*
 * Online scanner modes: on, off while emulating on, and off.
 */
namespace Calvotor.Aura.Scanner.OnlineScan
{
	internal enum OnlineScannerMode
	{
		On,
		OffEmulateOn,
		Off
	}
}
