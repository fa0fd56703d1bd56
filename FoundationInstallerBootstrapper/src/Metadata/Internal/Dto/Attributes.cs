/*
 * Flag values that combine bitwise. FavorLocal is zero, meaning no bit set. For example,
 * FavorSource | DisallowAdvertise equals 9.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal.Dto;

[Flags]
internal enum Attributes
{
	FavorLocal = 0,
	FavorSource = 1,
	FollowParent = 2,
	FavorAdvertise = 4,
	DisallowAdvertise = 8,
	UIDisallowAbsent = 0x10,
	NoUnsupportedAdvertise = 0x20
}
