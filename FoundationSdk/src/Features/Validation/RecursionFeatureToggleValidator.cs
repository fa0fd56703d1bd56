/*
 * Checks a set of toggles for features that inherit from each other. BuildInheritanceGraph walks
 * each toggle's condition tree through Visit and collects the key of every
 * InheritedFeatureCondition into one dependency set per feature. Validate then reports a feature
 * whenever one of its dependencies lists that feature back. The result is true only when nothing
 * was reported, and details carries one line per finding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Logging;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.Validation
{
	internal sealed class RecursionFeatureToggleValidator : IFeatureToggleValidator
	{
		public bool Validate(IEnumerable<IFeatureToggle> toggles, out string details)
		{
			Check.NotNull(toggles, nameof(toggles));

			StringBuilder builder = new StringBuilder();

			IReadOnlyDictionary<FeatureKey, HashSet<FeatureKey>> graph = BuildInheritanceGraph(toggles);

			foreach ((FeatureKey featureKey, HashSet<FeatureKey> dependencies) in graph)
			{
				foreach (FeatureKey dependency in dependencies)
				{
					// Only dependencies that have their own toggle can match. For example, if A
					// inherits B and B inherits A, A is reported through B and B through A, giving
					// two lines; a feature that inherits itself is reported once.
					if (graph.TryGetValue(dependency, out HashSet<FeatureKey> dependencyDependencies) &&
						dependencyDependencies.Contains(featureKey))
					{
						builder.AppendLine(string.Format("- The feature '{0}' has a circular dependency",
														 featureKey));
					}
				}
			}

			details = builder.ToString();

			return details.Length == 0;
		}

		private static void Visit(IFeatureCondition condition,
								  FeatureKey featureKey,
								  HashSet<FeatureKey> graph)
		{
			// Negation and combination nodes are descended into; any other leaf condition adds
			// nothing to the set.
			switch (condition)
			{
				case UnaryFeatureCondition unary:
					Visit(unary.Operand, featureKey, graph);
					break;

				case MultaryFeatureCondition multary:

					foreach (IFeatureCondition operand in multary.Operands)
					{
						Visit(operand, featureKey, graph);
					}

					break;

				case InheritedFeatureCondition inherited:

					graph.Add(inherited.FeatureKey);

					break;
			}
		}

		private static IReadOnlyDictionary<FeatureKey, HashSet<FeatureKey>> BuildInheritanceGraph(IEnumerable<IFeatureToggle> toggles)
		{
			Dictionary<FeatureKey, HashSet<FeatureKey>> graph = new Dictionary<FeatureKey, HashSet<FeatureKey>>();

			foreach (IFeatureToggle toggle in toggles)
			{
				HashSet<FeatureKey> dependencies = new HashSet<FeatureKey>();

				Visit(toggle.Condition, toggle.FeatureKey, dependencies);

				// A later toggle with the same key replaces the dependency set of the earlier one.
				graph[toggle.FeatureKey] = dependencies;
			}

			return graph;
		}
	}
}
