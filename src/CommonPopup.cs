using UnityEngine;

// the root of every popup, with a button behind the content
public class CommonPopup : MonoBehaviour
{
    public delegate void dOnTapInputEaten();
    public dOnTapInputEaten OnTapInputEaten;
    public UIButton btn_Background;

    void Start()
    {
        btn_Background.SetInputDelegate(OnBtn_BackgroundInput);
    }

    void OnBtn_BackgroundInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && OnTapInputEaten != null)
        {
            OnTapInputEaten();
        }
    }

    // for the content's buttons: a tap closes the popup, and tells the button to run its callback
    public static bool closeOnTap(POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
        {
            return false;
        }
        CommonPopupManger.Instance.closePopup();
        return true;
    }
}
