/*
 * Registers an IValueConverter for a source and target type pair in a non-public converter table
 * reached by reflection. The chain reads the non-public static GuardInstance from
 * BasicDesignTimeVisibilityProvider in the assembly that holds DesignerProperties. It takes that
 * object's private _defaultConverters field and invokes its AddConverterFactory overload with the
 * four arguments. Every step depends on those member names as written.
 */
using System;
using System.Reflection;
using System.Windows.Data;

namespace Foundation.Sdk.Presentation.Composition
{
    internal static class DefaultConverterRegistrar
    {
        #region Methods

        public static void AddDefaultConverter(Type sourceType, Type targetType, Boolean targetToSource, IValueConverter value)
        {
            var designerInstance = typeof(System.ComponentModel.DesignerProperties).Assembly
                .GetType("System.ComponentModel.Design.Serialization.BasicDesignTimeVisibilityProvider")
                .GetProperty("GuardInstance", BindingFlags.Static | BindingFlags.NonPublic)
                .GetValue(null);

            var instance = designerInstance.GetType()
                .GetField("_defaultConverters", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(designerInstance);

            instance.GetType()
                .GetMethod("AddConverterFactory", new[]
                {
                    typeof(System.Type),
                    typeof(System.Type),
                    typeof(Boolean),
                    typeof(System.Windows.Data.IValueConverter),
                })
                .Invoke(instance, new Object[] { sourceType, targetType, targetToSource, value });
        }

        #endregion
    }
}
