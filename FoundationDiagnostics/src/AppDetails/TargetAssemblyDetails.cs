/*
 * Carries the source, location, presence and version of an exception's assembly.
 */
namespace Foundation.Diagnostics.AppDetails
{
  public class TargetAssemblyDetails
  {
    public string FileVersion { get; set; }
    public string HandledFrom { get; set; }
    public string AssemblyLocation { get; set; }
    public bool AssemblyFound { get; set; }
  }
}
