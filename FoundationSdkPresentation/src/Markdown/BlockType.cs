/*
 * The kinds of inline markdown block: plain, bold, italic, strikethrough, hyperlink or colored
 * text.
 */
namespace Foundation.Sdk.Presentation.Markdown
{
	public enum BlockType
	{
		Normal,
		Bold,
		Italic,
		Strikethrough,
		Hyperlink,
		Color
	}
}
