using System;

using Foundation.Diagnostics.LogsGatherers.Filters;

namespace Foundation.Diagnostics.LogsGatherers
{
    /// <summary>
    ///     <para>
    ///         Represents a log enumeration property.
    ///     </para>
    /// </summary>
    public sealed record LogEnumerationProperty
    {
        /// <summary>
        /// Explicit fields behind the init properties; the record's generated equality compares
        /// these four fields.
        /// </summary>
        private readonly string _path;
        private readonly String _pattern;
        private readonly ILogFilesFilter _filter;
        private readonly String _scope;

        /// <summary>
        /// Parameter names match the property names so positional construction and the Deconstruct
        /// method line up.
        /// </summary>
        public LogEnumerationProperty(string Path, 
                                      String Pattern,
                                      ILogFilesFilter Filter,
                                      String Scope)
        {
            _path = Path;
            _pattern = Pattern;
            // Null values are stored as given; nothing here checks any argument.
            _filter = Filter;
            _scope = Scope;
        }

        /// <summary>
        ///     <para>
        ///         Gets the path.
        ///     </para>
        /// </summary>
        /// <value>
        ///     <para>
        ///         The path of the property.
        ///     </para>
        /// </value>
        public string Path
        {
            get => _path;
            init => _path = value;
        }

        /// <summary>
        ///     <para>
        ///         Gets the pattern.
        ///     </para>
        /// </summary>
        /// <value>
        ///     <para>
        ///         The pattern of the property.
        ///     </para>
        /// </value>
        public String Pattern
        {
            get => _pattern;
            init => _pattern = value;
        }

        /// <summary>
        ///     <para>
        ///         Gets the filter.
        ///     </para>
        /// </summary>
        /// <value>
        ///     <para>
        ///         Gets the filter associated with this property.
        ///     </para>
        /// </value>
        public ILogFilesFilter Filter
        {
            get => _filter;
            init => _filter = value;
        }

        /// <summary>
        /// Empty for shared folders; for per-user folders, the key that the path catalog gives for
        /// that group.
        /// </summary>
        public String Scope
        {
            get => _scope;
            init => _scope = value;
        }

        /// <summary>
        /// Outputs are in constructor order, so var (path, pattern, filter, scope) = property
        /// mirrors new LogEnumerationProperty(path, pattern, filter, scope).
        /// </summary>
        public void Deconstruct(out string Path,
                                out String Pattern,
                                out ILogFilesFilter Filter,
                                out String Scope)
        {
            Path = this.Path;
            Pattern = this.Pattern;
            Filter = this.Filter;
            Scope = this.Scope;
        }
    }
}
