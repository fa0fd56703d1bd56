/*
 * Selects one of three time formats, Full, Middle or Short, for a converter.
 */
namespace Foundation.Sdk.Presentation.Converters
{
	public enum TimeConverterFormat
	{
		Full,
		Middle,
		Short
	}
}
