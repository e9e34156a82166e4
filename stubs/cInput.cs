// Stand-in for cInput, an outside input-mapping package (a device), not rebuilt: the host presses a
// named button with PressButton and it is down during the next frame.
using UnityEngine;

public static class cInput
{
    internal static framePresses _buttons = new framePresses();

    public static bool GetButtonDown(string button) => _buttons.isDown(button);

    public static void PressButton(string button) => _buttons.press(button);
}
