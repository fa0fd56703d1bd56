/*
 * A markdown hook that receives a hyperlink's Uri to handle.
 */
using System;

namespace Foundation.Sdk.Presentation.Markdown
{
	public interface IHyperlinkHandler
	{
		void Handle(Uri uri);
	}
}
