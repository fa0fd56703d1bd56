/*
 * Marks a class with a part name, read back through PartName; the constructor rejects empty names.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Composition
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExtensionModuleAttribute : Attribute
	{
		private readonly string _partName;

		public ExtensionModuleAttribute(string partName)
		{
			Check.NotEmpty(partName, nameof(partName));

			_partName = partName;
		}

		public string PartName => _partName;
	}
}
