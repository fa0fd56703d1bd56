namespace Foundation.Sdk.Presentation.Dialogs
{
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;


  public sealed class FileDialogFilterHelper
  {
    /// <summary>
    /// Each filter becomes "Description (*.a;*.b)|*.a;*.b" and the filters are joined with "|".
    /// Extensions are expected to start with the wildcard and the dot, e.g. "*.txt".
    /// </summary>
    public static string BuildFilterString(IEnumerable<FileDialogFilter> filters)
    {
      var parts = filters
        .Select(
          filter => string.Format(
            CultureInfo.InvariantCulture,
            "{0} ({1})|{1}",
            filter.Description,
            string.Join(";", filter.FileExtensions)));

      return string.Join("|", parts);
    }
  }
}
