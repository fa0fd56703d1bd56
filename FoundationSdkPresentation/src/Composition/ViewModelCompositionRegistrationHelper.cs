/*
 * Extension listing a type's view model contracts: the IViewModel-derived interfaces it
 * implements, other than IViewModel and IDialogViewModel, minus any that another implemented
 * interface inherits. If IOrderViewModel extends IEditViewModel, which extends IViewModel, only
 * IOrderViewModel is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Foundation.Sdk.Presentation.Composition
{
    internal static class ViewModelCompositionRegistrationHelper
    {
        #region  Methods

        public static IEnumerable<Type> GetViewModelContracts(this Type viewModelType)
        {
            Check.NotNull(viewModelType, nameof(viewModelType));

            var interfaces = viewModelType.GetInterfaces();

            return interfaces
                .Where(type => typeof(IViewModel).IsAssignableFrom(type)
                    && type != typeof(IViewModel)
                    && type != typeof(IDialogViewModel))
                .Except(interfaces.SelectMany(t => t.GetInterfaces()));
        }

        #endregion
    }
}
