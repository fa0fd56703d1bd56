/*
 * Reports true when C:\Temp exists and holds at least one *.quirks file, checked once when the
 * instance is constructed.
 */
using System.IO;
using System.Linq;
using Foundation.Installer.Common;

namespace Foundation.Installer.Bootstrapper.Diagnostics
{
  internal sealed class QuirksCondition : IQuirksCondition
  {
    private const string TempFolder = @"C:\Temp";

    public bool Condition { get; } = Directory.Exists(TempFolder) && Directory
      .EnumerateFiles(TempFolder, "*.quirks")
      .Any();
  }
}
