/*
 * Contract for injecting typed text and reading back a given number of preceding characters.
 */
namespace VibeType.Core.Interfaces
{
    public interface IInputInjector
    {
        Task TypeTextAsync(string text);
        Task<string> GetPreviousCharactersAsync(int count);
    }
}
