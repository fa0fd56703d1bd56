/*
 * Adds the quit and open tray button factories to the tray button plugin register when the
 * container scope starts, and releases those registrations on dispose. The constructor only stores
 * its dependencies. Initialize does the registering and keeps each handle that Register returns in
 * one bag, so Dispose releases them together.
 */
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Common;
using Suite.Client.Presentation.ViewModels;
using Foundation.Annotations;

namespace Suite.Client.Presentation.Services
{
  internal sealed class GenericTrayButtonAppender : IContainerScopeService
  {
    private readonly IPluginRegister<IFactory<ITrayButtonViewModel>> pluginRegister;
    private readonly IFactory<IQuitTrayButtonViewModel> quitFactory;
    private readonly IFactory<IOpenTrayButtonViewModel> openFactory;

    private readonly DisposableBag disposableBag;

    public GenericTrayButtonAppender(IPluginRegister<IFactory<ITrayButtonViewModel>> pluginRegister, IFactory<IQuitTrayButtonViewModel> quitFactory, IFactory<IOpenTrayButtonViewModel> openFactory)
    {
      Check.NotNull(pluginRegister, nameof(pluginRegister));
      Check.NotNull(quitFactory, nameof(quitFactory));
      Check.NotNull(openFactory, nameof(openFactory));

      this.pluginRegister = pluginRegister;
      this.quitFactory = quitFactory;
      this.openFactory = openFactory;

      this.disposableBag = new DisposableBag(1);
    }

    public void Initialize()
    {
      // Each Register call returns a handle that goes into the bag. Calling Initialize a second
      // time would call Register again and add two more handles.
      disposableBag.Add(pluginRegister.Register(quitFactory));
      disposableBag.Add(pluginRegister.Register(openFactory));
    }

    public void Dispose()
    {
      // Disposing the bag disposes every handle collected by Initialize. If Initialize never ran,
      // the bag is empty.
      disposableBag.Dispose();
    }
  }
}
