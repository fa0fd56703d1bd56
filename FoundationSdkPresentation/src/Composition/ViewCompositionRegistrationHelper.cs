/*
 * Finds the view types a module exposes: public concrete classes of the assembly that derive from
 * UserControl and whose name ends in "View" by case-sensitive comparison, so "OrderView" qualifies
 * but "OrderPanel" and "Orderview" do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Composition
{
    public static class ViewCompositionRegistrationHelper
    {
        #region  Methods

        public static IEnumerable<Type> EnumerateViewTypes(Assembly assembly)
        {
            Check.NotNull(assembly, nameof(assembly));

            return assembly.GetExportedTypes()
                .Where(type => typeof(UserControl).IsAssignableFrom(type)
                    && type.Name.EndsWith("View", StringComparison.Ordinal)
                    && type.IsClass
                    && !type.IsAbstract);
        }

        #endregion
    }
}
