/*
 * Base composition component for a module's views. Its static constructor runs once before the
 * type is first used and registers one PresentationCommandConverter from both presentation command
 * interfaces to ICommand. Register collects the view types, registers them as IModuleViewTypes,
 * and lets the subclass add its own registrations through OnRegister. It then appends
 * DataTemplateMappingResource, which consumes IModuleViewTypes, to the IModuleResource collection.
 */
using System.Windows;
using System.Windows.Input;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Common.Extensions;
using Foundation.Sdk.Composition.Resources;
using Foundation.Sdk.Presentation.Converters;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Foundation.Sdk.Presentation.Composition
{
    public abstract class ViewsComponent: ICompositionComponent
    {
        #region Static Constructor

        static ViewsComponent()
        {
            var converter = new PresentationCommandConverter();

            // register presentation commands as ICommand
            DefaultConverterRegistrar.AddDefaultConverter(typeof(IPresentationCommand), typeof(ICommand), false, converter);
            DefaultConverterRegistrar.AddDefaultConverter(typeof(IAsyncPresentationCommand), typeof(ICommand), false, converter);
        }

        #endregion

        #region  Methods

        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // GetType() returns the runtime subclass, so views come from the assembly that
            // declares the concrete component, not from this library.
            var views = ViewCompositionRegistrationHelper.EnumerateViewTypes(GetType().Assembly)
                .ToReadOnlyCollection();
            registrar.RegisterInstance<IModuleViewTypes>(new ModuleViewTypes(views), true);

            OnRegister(registrar);

            registrar.AppendToSingletonCollection<IModuleResource, DataTemplateMappingResource>(true, true);
        }

        protected virtual void OnRegister(ICompositionRegistrar registrar)
        {
        }

        #endregion
    }
}
