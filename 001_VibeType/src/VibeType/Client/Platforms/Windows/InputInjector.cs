using System.Runtime.InteropServices;
using VibeType.Core.Interfaces;

namespace VibeType.Client.Platforms.Windows;

public class InputInjector : IInputInjector
{
    private const uint KeyUp = 0x2, Unicode = 0x4;

    public Task TypeTextAsync(string text)
    {
        var inputs = text.SelectMany(c => new[] { Key(c, Unicode), Key(c, Unicode | KeyUp) }).ToArray();
        SendInput((uint)inputs.Length, inputs, Marshal.SizeOf<Input>());
        return Task.CompletedTask;
    }

    // No job reads the text before the cursor.
    public Task<string> GetPreviousCharactersAsync(int count) => throw new NotSupportedException();

    private static Input Key(char c, uint flags) => new() { Type = 1, Keyboard = new() { Scan = c, Flags = flags } };

    [StructLayout(LayoutKind.Sequential)]
    private struct KeyboardInput
    {
        public ushort VirtualKey, Scan;
        public uint Flags, Time;
        public IntPtr ExtraInfo;
    }

    // INPUT: the union is as large as MOUSEINPUT, eight bytes more than KEYBDINPUT.
    [StructLayout(LayoutKind.Sequential)]
    private struct Input
    {
        public uint Type;
        public KeyboardInput Keyboard;
        public long Padding;
    }

    [DllImport("user32.dll")]
    private static extern uint SendInput(uint count, Input[] inputs, int size);
}
