namespace Foundation.Annotations
{
	/// <summary>
	/// Categories of the code analysis rules named in suppressions.
	/// </summary>
	internal static class RuleCategories
	{
		public const string AsynchronousUsageRules = "Usage";

		public const string DesignRules = "Microsoft.Design";

		public const string MaintainabilityRules = "Microsoft.Maintainability";
	}

	/// <summary>
	/// Ids of the code analysis rules named in suppressions.
	/// </summary>
	internal static class SdkRuleIds
	{
		public const string CA1040AvoidEmptyInterfaces = "CA1040:AvoidEmptyInterfaces";
	}
}
