/*
 * A two-value choice, Inside or Outside, for where an adorner is placed.
 */
namespace Foundation.Sdk.Presentation.Controls
{
	public enum AdornerPlacement
	{
		Inside,
		Outside
	}
}
