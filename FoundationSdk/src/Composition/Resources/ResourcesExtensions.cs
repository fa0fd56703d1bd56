namespace Foundation.Sdk.Composition.Resources
{
    /// <summary>Well-known keys in the module resource tree.</summary>
    public static class ResourcesExtensions
    {
        /// <summary>The key of a module's service-locator node, under the module's own node.</summary>
        public const string Locator = "Locator";
    }
}
