/*
 * Marks an exception class with the fault detail type it stands for; the constructor rejects a
 * null type and DetailType returns it unchanged.
 */
using System;
using Check = Foundation.Annotations.Check;

namespace Foundation.Rpc.Client.Faults
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class FaultExceptionAttribute : Attribute
	{
		private readonly Type _detailType;


		public FaultExceptionAttribute(Type detailType)
		{
			Check.NotNull(detailType, nameof(detailType));

			_detailType = detailType;
		}


		public Type DetailType => _detailType;
	}
}
