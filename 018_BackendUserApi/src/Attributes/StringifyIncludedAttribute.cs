/*
 * Marker attribute for properties; it carries no data, so only its presence on a property counts.
 */
using System;

namespace Backend.UserApi.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
	internal sealed class StringifyIncludedAttribute : Attribute
	{
	}
}
