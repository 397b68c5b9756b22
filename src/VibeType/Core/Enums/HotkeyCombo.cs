/*
 * Enumerates two-modifier hotkey combinations that can be chosen, grouped by how many of the two
 * keys name a side.
 */
namespace VibeType.Core.Enums
{
    public enum HotkeyCombo
    {
        /// <summary>
        /// The first three pairs name no side for either key.
        /// </summary>
        CtrlAlt,
        CtrlShift,
        ShiftAlt,

        /// <summary>
        /// In these, only the first key of the pair names a side.
        /// </summary>
        LeftCtrlAlt,
        RightCtrlAlt,
        LeftCtrlShift,
        RightCtrlShift,
        LeftShiftAlt,
        RightShiftAlt,

        /// <summary>
        /// In these, both keys name a side.
        /// </summary>
        LeftCtrlLeftShift,
        LeftCtrlRightShift,
        RightCtrlLeftShift,
        RightCtrlRightShift,
        LeftCtrlLeftAlt,
        LeftCtrlRightAlt,
        RightCtrlLeftAlt,
        RightCtrlRightAlt,
        LeftShiftLeftAlt,
        LeftShiftRightAlt,
        RightShiftLeftAlt,
        RightShiftRightAlt
    }
}
