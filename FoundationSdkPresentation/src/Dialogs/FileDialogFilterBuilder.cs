/*
 * Collects FileDialogFilter entries in insertion order through chainable Add calls. Result exposes
 * the live list rather than a copy, so later Add calls show up in it. The extension-only Add
 * passes a null description.
 */
namespace Foundation.Sdk.Presentation.Dialogs
{
  using System.Collections.Generic;


  public sealed class FileDialogFilterBuilder
  {
    readonly List<FileDialogFilter> m_Result;


    public FileDialogFilterBuilder()
    {
      this.m_Result = new List<FileDialogFilter>();
    }


    public IReadOnlyCollection<FileDialogFilter> Result => this.m_Result;


    public FileDialogFilterBuilder Add(params string[] fileExtensions)
    {
      this.m_Result.Add(new FileDialogFilter(fileExtensions, null));

      return this;
    }


    public FileDialogFilterBuilder Add(string description, params string[] fileExtensions)
    {
      this.m_Result.Add(new FileDialogFilter(fileExtensions, description));

      return this;
    }
  }
}
