using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using VibeType.Core.Enums;
using VibeType.Core.Interfaces;

namespace VibeType.Client.Platforms.Windows;

public class GlobalKeyboardHook : IGlobalKeyboardHook
{
    private readonly HashSet<int> _pressed = new();
    private readonly HookProc _proc;
    private readonly IntPtr _hook;
    private HotkeyCombo _combo, _secondaryCombo;
    private bool _active, _secondaryActive;

    public GlobalKeyboardHook()
    {
        _proc = OnKey;
        _hook = SetWindowsHookEx(13, _proc, GetModuleHandle(null), 0);
    }

    public event EventHandler<bool>? CtrlAltStateChanged;
    public event EventHandler<bool>? SecondaryHotkeyStateChanged;

    public void SetHotkeyCombo(HotkeyCombo combo) => _combo = combo;
    public void SetSecondaryHotkeyCombo(HotkeyCombo combo) => _secondaryCombo = combo;

    /// <summary>
    /// True when every key the combo names is held: a side-neutral key (Ctrl) takes either side,
    /// a side-specific one (LeftCtrl) only that side.
    /// </summary>
    public static bool IsComplete(HotkeyCombo combo, IReadOnlySet<int> pressed) =>
        Regex.Matches(combo.ToString(), "(Left|Right)?(Ctrl|Shift|Alt)").All(key =>
        {
            // Virtual-key codes: left Shift 0xA0, left Ctrl 0xA2, left Alt 0xA4; the right key follows each.
            var left = key.Groups[2].Value switch { "Shift" => 0xA0, "Ctrl" => 0xA2, _ => 0xA4 };
            return (key.Groups[1].Value != "Right" && pressed.Contains(left)) || (key.Groups[1].Value != "Left" && pressed.Contains(left + 1));
        });

    private IntPtr OnKey(int code, IntPtr message, IntPtr info)
    {
        if (code >= 0)
        {
            // WM_KEYDOWN and WM_SYSKEYDOWN press a key; the key-up messages release it.
            if (message is 0x100 or 0x104) _pressed.Add(Marshal.ReadInt32(info)); else _pressed.Remove(Marshal.ReadInt32(info));
            Update(IsComplete(_combo, _pressed), ref _active, CtrlAltStateChanged);
            Update(IsComplete(_secondaryCombo, _pressed), ref _secondaryActive, SecondaryHotkeyStateChanged);
        }
        return CallNextHookEx(_hook, code, message, info);
    }

    private void Update(bool complete, ref bool active, EventHandler<bool>? handler)
    {
        if (complete == active) return;
        active = complete;
        handler?.Invoke(this, complete);
    }

    public void Dispose() => UnhookWindowsHookEx(_hook);

    private delegate IntPtr HookProc(int code, IntPtr message, IntPtr info);

    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowsHookEx(int hookType, HookProc proc, IntPtr module, uint threadId);

    [DllImport("user32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hook);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr message, IntPtr info);

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetModuleHandle(string? moduleName);
}
