/*
 * Builds implicit data templates that pair each module view with a view model type and adds them
 * to the module's resource dictionary. Initialize walks the view types from IModuleViewTypes and
 * reads the view model contract from each view's DataTemplateAttribute. It then asks each
 * IDataTemplateRegistry in turn for the type to template. The first registry that answers supplies
 * the DataType, and a template whose only content is the view is parsed from generated XAML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Sdk.Presentation.Resources;
using System.Windows;
using System.Windows.Markup;

namespace Foundation.Sdk.Presentation.Composition
{
    public sealed class DataTemplateMappingResource : PresentationModuleResource, IInitializable
    {
        #region Fields

        private readonly IEnumerable<IDataTemplateRegistry> dataTemplateRegistry;

        private readonly IModuleViewTypes moduleViewTypes;

        #endregion

        #region Constructors

        public DataTemplateMappingResource(
           IEnumerable<IDataTemplateRegistry> dataTemplateRegistry,
           IModuleViewTypes moduleViewTypes)
        {
            Check.NotNull(dataTemplateRegistry, nameof(dataTemplateRegistry));
            Check.NotNull(moduleViewTypes, nameof(moduleViewTypes));

            this.dataTemplateRegistry = dataTemplateRegistry;
            this.moduleViewTypes = moduleViewTypes;
        }

        #endregion

        #region  Methods

        public void Initialize()
        {
            // Shared across every lookup, but it is only read right after a registry returns true.
            Type dataTemplateType = null;

            foreach (var viewType in moduleViewTypes.EnumerateViews())
            {
                // Inherited attributes are ignored, views without the attribute are skipped, and
                // only the first attribute is read.
                var attributes = viewType.GetCustomAttributes(typeof(DataTemplateAttribute), false);

                if (attributes.Length > 0)
                {
                    var viewModelContract = ((DataTemplateAttribute)attributes[0]).ViewModelContract;

                    foreach (var registry in dataTemplateRegistry)
                    {
                        // The first registry that resolves the contract wins and later ones are
                        // not asked; two views that resolve to the same type produce the same
                        // DataTemplateKey.
                        if (registry.TryGetDataTemplateType(viewModelContract, ref dataTemplateType))
                        {
                            ResourceDictionary.Add(new DataTemplateKey(dataTemplateType), CreateDataTemplate(dataTemplateType, viewType));

                            break;
                        }
                    }
                }
            }
        }

        private static DataTemplate CreateDataTemplate(Type dataTemplateType, Type viewType)
        {
            // Doubled braces escape the markup extension braces; for CustomerViewModel and
            // CustomerView this yields <DataTemplate DataType="{x:Type
            // vm:CustomerViewModel}"><view:CustomerView /></DataTemplate>, with short names
            // resolved through the prefixes.
            var xaml = String.Format(CultureInfo.InvariantCulture, "<DataTemplate DataType=\"{{x:Type vm:{0}}}\"><view:{1} /></DataTemplate>", dataTemplateType.Name, viewType.Name);

            var parserContext = new ParserContext();
            parserContext.XamlTypeMapper = new XamlTypeMapper(Array.Empty<String>());
            // Each prefix maps to the CLR namespace and assembly of its type, and the
            // XmlnsDictionary entries below bind the prefixes used in the XAML to these mappings.
            parserContext.XamlTypeMapper.AddMappingProcessingInstruction("vm", dataTemplateType.Namespace, dataTemplateType.Assembly.FullName);
            parserContext.XamlTypeMapper.AddMappingProcessingInstruction("view", viewType.Namespace, viewType.Assembly.FullName);
            parserContext.XmlnsDictionary.Add(String.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            parserContext.XmlnsDictionary.Add("vm", "vm");
            parserContext.XmlnsDictionary.Add("view", "view");

            return (DataTemplate)XamlReader.Parse(xaml, parserContext);
        }

        #endregion
    }
}
