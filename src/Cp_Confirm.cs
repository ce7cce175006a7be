/*
 * Confirm popup content: setDesc writes the question text, and Start hooks both buttons so that a
 * tap first closes the open popup through CommonPopup.closeOnTap and then calls OnOkPressed or
 * OnCancelPressed.
 */
using UnityEngine;

public class Cp_Confirm : MonoBehaviour
{
    public delegate void dOnOkPressed();
    public delegate void dOnCancelPressed();
    public dOnOkPressed OnOkPressed;
    public dOnCancelPressed OnCancelPressed;
    public SpriteText txt_Desc;
    public UIButton btn_Ok;
    public UIButton btn_Cancel;

    void Start()
    {
        btn_Ok.SetInputDelegate(OnBtn_OkInput);
        btn_Cancel.SetInputDelegate(OnBtn_CancelInput);
    }

    public void setDesc(string desc)
    {
        txt_Desc.Text = desc;
    }

    void OnBtn_OkInput(ref POINTER_INFO ptr)
    {
        // The && runs the callback only after closeOnTap has closed the popup; a press or drag
        // closes nothing, and a null callback still closes.
        if (CommonPopup.closeOnTap(ptr) && OnOkPressed != null)
        {
            OnOkPressed();
        }
    }

    void OnBtn_CancelInput(ref POINTER_INFO ptr)
    {
        if (CommonPopup.closeOnTap(ptr) && OnCancelPressed != null)
        {
            OnCancelPressed();
        }
    }
}
