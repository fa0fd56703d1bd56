/*
 * A two-value choice of whether trimmed text block content is handled as Text or as a Path.
 */
namespace Foundation.Sdk.Presentation.Controls
{
	public enum TrimTextBlockContentType
	{
		Text,
		Path
	}
}
