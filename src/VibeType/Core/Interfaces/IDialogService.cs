/*
 * Contract for showing alerts, two-button confirmations and action sheets asynchronously.
 */
namespace VibeType.Core.Interfaces
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string title, string message, string cancel);
        Task<bool> ShowConfirmAsync(string title, string message, string accept, string cancel);
        /// <summary>
        /// The result is nullable, which leaves room for no button being chosen.
        /// </summary>
        Task<string?> ShowActionSheetAsync(string title, string cancel, string destruction, params string[] buttons);
    }
}
