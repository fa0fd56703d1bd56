using Foundation.Annotations;

namespace Suite.Client.Av.Presentation.ViewModels.Dialogs
{
    /// <summary>
    /// Parameters for creating custom threat dialog.
    /// </summary>
    public record CustomThreatDetailsDialogParameters
    {
        /// <summary>
        /// Private so that Create is the only way to build the record; every value is checked for
        /// null here.
        /// </summary>
        private CustomThreatDetailsDialogParameters(string title, string type, string description, string location)
        {
            // Null is rejected, but empty strings are accepted and reach the dialog as they are.
            Check.NotNull(title);
            Check.NotNull(type);
            Check.NotNull(description);
            Check.NotNull(location);

            Title = title;
            Type = type;
            Description = description;
            Location = location;
        }

        /// <summary>
        /// Represents threat's name.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Represents threat's type.
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// Represents threat's description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Represents threat's location.
        /// </summary>
        public string Location { get; }

        /// <summary>
        /// Create instance of <see cref="CustomThreatDetailsDialogParameters"/>.
        /// </summary>
        /// <param name="title">Represents threat's name.</param>
        /// <param name="type">Represents threat's type.</param>
        /// <param name="description">Represents threat's description.</param>
        /// <param name="location">Represents threat's location.</param>
        public static CustomThreatDetailsDialogParameters Create(
            string title,
            string type,
            string description,
            string location)
        {
            // Null checks run in the constructor, so any null argument fails here and no instance
            // is returned.
            return new(title, type, description, location);
        }
    }
}
