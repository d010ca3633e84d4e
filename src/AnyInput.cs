/*
 * Turns the keyboard into one button and a pause key for the other scripts. Each property read
 * recomputes at most once per frame, whether the first caller is Update or another script, so
 * ButtonDown and ButtonUp last one frame and MorsePause is true only on the frame Escape goes
 * down.
 */
using UnityEngine;

public class AnyInput : MonoBehaviour
{
    [SerializeField] private float HoldTime = 0.3f;

    private int frame = -1;
    private bool pressed;
    private bool escape;
    private float pressTime;
    private bool buttonDown, buttonUp, holding, wasHolding, morsePause;

    public bool ButtonDown { get { Refresh(); return buttonDown; } }
    public bool ButtonUp { get { Refresh(); return buttonUp; } }
    public bool Holding { get { Refresh(); return holding; } }
    public bool WasHolding { get { Refresh(); return wasHolding; } }
    public bool MorsePause { get { Refresh(); return morsePause; } }

    private void Update()
    {
        Refresh();
    }

    // The one button is any key but Escape; it is read once a frame, so every script sees the same values
    private void Refresh()
    {
        if (frame == Time.frameCount)
            return;
        frame = Time.frameCount;

        bool button = Input.anyKey && !Input.GetKey(KeyCode.Escape);
        buttonDown = button && !pressed;
        buttonUp = !button && pressed;
        pressed = button;
        if (buttonDown)
            pressTime = 0;
        else if (pressed)
            pressTime += Time.unscaledDeltaTime;
        // Holding starts once more than 0.3 s has been added after the press frame, about the 20th
        // frame at 60 per second. A 6-frame tap stays short of it.
        holding = pressed && pressTime > HoldTime;
        wasHolding = buttonUp && pressTime > HoldTime;

        morsePause = Input.GetKey(KeyCode.Escape) && !escape;
        escape = Input.GetKey(KeyCode.Escape);
    }
}
