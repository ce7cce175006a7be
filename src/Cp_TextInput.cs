/*
 * Text entry popup: setMode turns password masking on or off, and a tap on OK or Cancel closes the
 * popup through CommonPopup.closeOnTap before calling the matching callback, OK with the field's
 * text.
 */
using UnityEngine;

public class Cp_TextInput : MonoBehaviour
{
    public enum eMode { text, password }
    public delegate void dOnOkPressed(string text);
    public delegate void dOnCancelPressed();
    public dOnOkPressed OnOkPressed;
    public dOnCancelPressed OnCancelPressed;
    public UITextField txt_Input;
    public UIButton btn_Ok;
    public UIButton btn_Cancel;

    void Start()
    {
        btn_Ok.SetInputDelegate(OnBtn_OkInput);
        btn_Cancel.SetInputDelegate(OnBtn_CancelInput);
    }

    public void setMode(eMode mode)
    {
        // Any mode but password clears the flag, so text mode also undoes an earlier password
        // setting.
        txt_Input.password = mode == eMode.password;
    }

    void OnBtn_OkInput(ref POINTER_INFO ptr)
    {
        if (CommonPopup.closeOnTap(ptr) && OnOkPressed != null)
        {
            // The text is read when the tap arrives, after closePopup has returned.
            OnOkPressed(txt_Input.Text);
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
