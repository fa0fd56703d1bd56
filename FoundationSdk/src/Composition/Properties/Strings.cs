namespace Foundation.Sdk.Composition.Properties
{
    /// <summary>The messages of the modularity classes.</summary>
    internal static class Strings
    {
        /// <summary>
        /// RootModule.Name fills {0} with the root node's path; the format must keep exactly this
        /// one placeholder.
        /// </summary>
        public const string ApplicationModules_RootName_Format = "Root ({0})";

        public const string CannotRegisterInitializationRoutine = "Initialization routines cannot be registered once initialization has started.";

        public const string ModuleBehavior_LoadInternal_AlreadyLoaded = "The module is already loaded.";

        public const string ModuleBehavior_UnloadInternal_NotLoaded = "The module is not loaded.";
    }
}
