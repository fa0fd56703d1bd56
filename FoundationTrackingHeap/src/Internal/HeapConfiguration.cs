/*
 * These are the name lists for Heap. Events with these names are never sent, these top-level
 * property keys are removed, and object values under the unwrap keys are flattened.
 */
using System.Collections.Immutable;

namespace Foundation.Tracking.Heap.Internal
{
	internal static class HeapConfiguration
	{
		public static readonly ImmutableHashSet<string> BlackListedEvents = ImmutableHashSet.Create(
			"Log", "Log:Warning"
		);

		public static readonly ImmutableHashSet<string> BlackListedProps = ImmutableHashSet.Create(
			"event", "level", "message", "rolesEnabled", "gsi"
		);

		public static readonly ImmutableHashSet<string> UnwrapProps = ImmutableHashSet.Create("Diagnostic");
	}
}
