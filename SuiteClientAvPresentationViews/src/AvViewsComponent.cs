/*
 * Composition entry point for the module marked "Av" by its ExtensionModule attribute. During
 * registration it appends AvResources to the IModuleResource singleton collection, and only after
 * that does it hand the registrar to the base ViewsComponent.
 */
namespace Suite.Client.Av.Presentation.Views
{
    #region Directives

    using Suite.Client.Av.Presentation.Views.Themes;
    using Foundation.Composition;
    using Foundation.Sdk.Composition;
    using Foundation.Sdk.Composition.Resources;
    using Foundation.Sdk.Presentation.Composition;
    #endregion

    /// <summary>
    /// AvViewsComponent definition
    /// </summary>
    [ExtensionModule("Av")]
    public sealed class AvViewsComponent : ViewsComponent
    {
        #region Methods

        protected override void OnRegister(ICompositionRegistrar registrar)
        {
            // AvResources comes from the Themes namespace and joins the other module resources in
            // one shared singleton collection.
            registrar.AppendToSingletonCollection<IModuleResource, AvResources>(false, true);
            base.OnRegister(registrar);
        }
        #endregion
    }
}
