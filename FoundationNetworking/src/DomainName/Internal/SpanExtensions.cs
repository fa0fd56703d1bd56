using System;
using System.Text;

namespace Foundation.Networking.DomainName.Internal;

internal static class SpanExtensions
{
	/// <summary>
	/// Decodes the bytes as ASCII; bytes above 0x7F become '?'.
	/// </summary>
	public static string ToAscii(this ReadOnlySpan<byte> data)
	{
		return Encoding.ASCII.GetString(data.ToArray());
	}
}
