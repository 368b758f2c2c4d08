// Stand-in for the on-screen touch pad store asset: the PAD layout's joystick reads the engine's
// "Horizontal" and "Vertical" axes while the layout is passed input.
using UnityEngine;

public enum LayoutID { PAD }

public enum InputID { Joystick }

public static class TouchInputManager
{
    static bool passing;

    // Nothing is drawn here: there is no renderer.
    public static void RenderLayout(LayoutID layout, bool render = true) { }

    public static void PassInputToLayout(LayoutID layout, bool pass = true) => passing = pass;

    public static Vector2 GetJoystick(InputID input) =>
        passing ? new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) : new Vector2(0, 0);
}
