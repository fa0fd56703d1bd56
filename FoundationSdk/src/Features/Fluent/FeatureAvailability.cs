/*
 * Immutable wrapper around one IFeatureCondition that gives conditions operator syntax. The &, |
 * and ! operators each build a new node over the operands' conditions and leave the inputs
 * untouched.
 */
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.Fluent
{
	public sealed class FeatureAvailability
	{
		private readonly IFeatureCondition _condition;

		public FeatureAvailability(IFeatureCondition condition)
		{
			Check.NotNull(condition, nameof(condition));

			_condition = condition;
		}

		public IFeatureCondition Condition => _condition;

		/* Composable operations */

		public static FeatureAvailability operator &(FeatureAvailability left, FeatureAvailability right)
		{
			// Each use creates a two-operand conjunction, so a & b & c nests as ((a & b) & c)
			// rather than one three-operand node. No true or false operators are defined, so &&
			// and || do not compile for this type.
			Check.NotNull(left, nameof(left));
			Check.NotNull(right, nameof(right));

			return new FeatureAvailability(new ConjunctionFeatureCondition(left.Condition, right.Condition));
		}

		public static FeatureAvailability operator |(FeatureAvailability left, FeatureAvailability right)
		{
			Check.NotNull(left, nameof(left));
			Check.NotNull(right, nameof(right));

			return new FeatureAvailability(new DisjunctionFeatureCondition(left.Condition, right.Condition));
		}

		/// <summary>
		/// The result wraps the condition in a negation node, so !!a gives two nested negations
		/// rather than a itself.
		/// </summary>
		public static FeatureAvailability operator !(FeatureAvailability availability)
		{
			Check.NotNull(availability, nameof(availability));

			return new FeatureAvailability(new NegationFeatureCondition(availability.Condition));
		}
	}
}
