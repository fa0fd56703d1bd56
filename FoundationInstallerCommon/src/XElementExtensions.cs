using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using Foundation.Annotations;

namespace Foundation.Installer.Common
{
    /// <summary>
    /// <see cref="XElement"/> related extension methods.
    /// </summary>
    public static class XElementExtensions
    {
        /// <summary>
        /// Assigns or rebase element into new namespace.
        /// </summary>
        /// <param name="element">Element.</param>
        /// <param name="namespace">New namespace.</param>
        /// <returns>Same element that inherits new namespace.</returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid <see cref="XElement"/> instance.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Method is validating element instance.")]
        public static XElement WithNamespace([NotNull] this XElement element, XNamespace @namespace)
        {
            // Only the element itself is checked; a null namespace is not rejected here.
            Check.NotNull(element, nameof(element));

            // Only the local name is kept, so any earlier namespace is replaced. Attributes keep
            // their names.
            element.Name = @namespace + element.Name.LocalName;

            // Descendants already covers every level, and the recursive call renames each one
            // again. The result is correct, but the work grows with depth.
            foreach (XElement xElement in element.Descendants())
            {
                xElement.WithNamespace(@namespace);
            }

            return element;
        }
    }
}
