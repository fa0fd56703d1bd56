using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Common;
using Suite.Client.Presentation.ViewModels;
using Foundation.Annotations;

namespace Suite.Client.Presentation.Services
{
  /// <summary>
  /// Adds the generic debug item (device hash and access token) to the debug item plugin register
  /// and keeps it there until the scope is disposed.
  /// </summary>
  internal sealed class GenericDebugItemsAppender : IContainerScopeService
  {
    private readonly IPluginRegister<IFactory<IDebugItemViewModel>> pluginRegister;
    private readonly IFactory<IGenericDebugItemViewModel> genericDebugItemFactory;

    private readonly DisposableBag disposableBag;

    public GenericDebugItemsAppender(IPluginRegister<IFactory<IDebugItemViewModel>> pluginRegister, IFactory<IGenericDebugItemViewModel> genericDebugItemFactory)
    {
      Check.NotNull(pluginRegister, nameof(pluginRegister));
      Check.NotNull(genericDebugItemFactory, nameof(genericDebugItemFactory));

      this.pluginRegister = pluginRegister;
      this.genericDebugItemFactory = genericDebugItemFactory;

      this.disposableBag = new DisposableBag(1);
    }

    public void Initialize()
    {
      disposableBag.Add(pluginRegister.Register(genericDebugItemFactory));
    }

    public void Dispose()
    {
      disposableBag.Dispose();
    }
  }
}
