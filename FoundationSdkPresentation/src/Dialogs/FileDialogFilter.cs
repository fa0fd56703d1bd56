using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Dialogs
{
    ///<summary>
    /// Filters for file dialogs are based on a combination of two elements; the form must be
    /// "Description str1;str2" where str is a file extension pattern like *.ext, and multiple
    /// options have to be delimited by pipes '|'.
    ///</summary>
    public sealed record FileDialogFilter
    {
        private readonly string description;
        private readonly IReadOnlyCollection<string> fileExtensions;

        /// <summary>
        /// Every pattern must start with "*.", compared case-insensitively; a null description is
        /// accepted.
        /// </summary>
        public FileDialogFilter(IReadOnlyCollection<string> fileExtensions, string description)
        {
            var extensions = Check.NotNull(fileExtensions, nameof(fileExtensions));
            Check.Condition(() => extensions.All(extension => extension.StartsWith("*.", StringComparison.OrdinalIgnoreCase)), nameof(fileExtensions), "File extension patterns must start with an asterisk '*' wildcard, followed by a dot, like: *.jpg");

            this.description = description;
            this.fileExtensions = extensions;
        }

        public string Description => description;
        public IReadOnlyCollection<string> FileExtensions => fileExtensions;

        /// <summary>
        /// Each overload starts a new builder seeded with this one filter, so further filters can
        /// be chained.
        /// </summary>
        public static FileDialogFilterBuilder Add(string description, params string[] fileExtensions)
        {
            return new FileDialogFilterBuilder().Add(description, fileExtensions);
        }

        public static FileDialogFilterBuilder Add(params string[] fileExtensions)
        {
            return new FileDialogFilterBuilder().Add(fileExtensions);
        }
    }
}
