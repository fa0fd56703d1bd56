/*
 * Holds process identity, version strings, the parent description and uptime; fields whose query
 * fails stay null or zero.
 */
namespace Foundation.Diagnostics.AppDetails
{
  public class ProcessDetails
  {
    public string ProcessName { get; set; }
    public string ProcessPath { get; set; }
    public string ProductVersion { get; set; }
    public string FileVersion { get; set; }
    public string AssemblyVersion { get; set; }
    public string ParentProcess { get; set; }
    public long UpTime { get; set; }
  }
}
