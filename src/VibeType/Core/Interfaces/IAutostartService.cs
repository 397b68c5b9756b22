/*
 * Exposes one read-write flag for whether the app starts automatically.
 */
namespace VibeType.Core.Interfaces
{
    public interface IAutostartService
    {
        bool IsAutostartEnabled { get; set; }
    }
}
