/*
 * Registers a key with modifier flags and raises HotkeyPressed; Unregister takes no arguments.
 */
namespace VibeType.Core.Interfaces
{
    public interface IHotkeyManager
    {
        event EventHandler HotkeyPressed;
        void Register(int key, int modifiers);
        void Unregister();
    }
}
