/*
 * Contract for putting text on the clipboard asynchronously.
 */
namespace VibeType.Core.Interfaces
{
    public interface IClipboardService
    {
        Task SetTextAsync(string text);
    }
}
