/*
 * Declares a single operation that places a given string on the clipboard.
 */
namespace Suite.Diagnostics.Presentation.Services;

public interface IClipboardService
{
    void SetText(string text);
}
