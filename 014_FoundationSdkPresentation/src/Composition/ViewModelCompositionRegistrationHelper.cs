/*
 * Finds the most specific view model interfaces a type implements, and ViewModelsComponent uses
 * them as that type's registration and template contracts.
 */
using Foundation.Annotations;
using System;
using SG9KiyIbtdgGDf12qr;
using System.Collections.Generic;
using System.Linq;
using j3AmrhgkCleVTGdEwA;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Dialogs;

namespace Foundation.Sdk.Presentation.Composition
{
    internal sealed class ViewModelCompositionRegistrationHelper
    {
        public ViewModelCompositionRegistrationHelper()
        {
            TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
        }

        public static IEnumerable<Type> GetViewModelContracts(Type viewModelType)
        {
            Check.NotNull(viewModelType, z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1283449206 >> 6 ^ -20051770));

            // GetInterfaces returns every interface the type implements, including ones reached
            // only through other interfaces.
            var allInterfaces = viewModelType.GetInterfaces();

            // Keeps IViewModel-derived interfaces other than the two base ones, then drops any
            // interface that another implemented interface extends. For example, with
            // IFooViewModel : IBarViewModel : IViewModel, only IFooViewModel remains.
            return allInterfaces
                .Where(type => typeof(IViewModel).IsAssignableFrom(type) &&
                    type != typeof(IViewModel) &&
                    type != typeof(IDialogViewModel))
                .Except(
                    allInterfaces.SelectMany(t => t.GetInterfaces()));
        }
    }
}
