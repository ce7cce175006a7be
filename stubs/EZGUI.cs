// Stand-in for the EZGUI UI kit, outside code: what the game's scripts call, and OnInput, through
// which a host feeds a button its input.
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }
    public INPUT_EVENT evt;
    public Vector3 devicePos;
}

public class UIButton : MonoBehaviour
{
    EZInputDelegate inputDelegate;
    public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
    public void OnInput(ref POINTER_INFO ptr) { if (inputDelegate != null) inputDelegate(ref ptr); }
}

public class SpriteText : MonoBehaviour { public string Text; }

public class UITextField : MonoBehaviour { public string Text; public bool password; }
