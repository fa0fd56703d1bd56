namespace Microsoft.CodeAnalysis;

/// <summary>
/// <para>
/// An attribute that is embedded into projects to explicitly mark APIs which are not normally available without
/// additional SDK or Language upgrades.
/// </para>
/// <para>
/// This attribute should not be referenced by code outside this assembly.
/// </para>
/// </summary>
internal sealed class EmbeddedAttribute : System.Attribute
{
	/// <summary>
	/// Marks local copies of compiler attributes so they stay internal to this assembly.
	/// </summary>
	public EmbeddedAttribute() { }
}
