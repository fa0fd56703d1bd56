/*
 * Base for conditions over a non-empty collection of operands, kept in the order given. The params
 * arrays from the conjunction and disjunction subclasses arrive here as read-only collections.
 */
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Sdk.Features.Toggling.Conditions
{
	public abstract class MultaryFeatureCondition : IFeatureCondition
	{
		private readonly IReadOnlyCollection<IFeatureCondition> _operands;

		protected MultaryFeatureCondition(IReadOnlyCollection<IFeatureCondition> operands)
		{
			Check.NotEmpty(operands, nameof(operands));

			_operands = operands;
		}

		public IReadOnlyCollection<IFeatureCondition> Operands => _operands;
	}
}
