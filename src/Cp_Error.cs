/*
 * Error popup content: setDesc writes the message, and a tap on its single OK button closes the
 * popup through CommonPopup.closeOnTap, then calls OnOkPressed if set.
 */
using UnityEngine;

public class Cp_Error : MonoBehaviour
{
    public delegate void dOnOkPressed();
    public dOnOkPressed OnOkPressed;
    public SpriteText txt_Desc;
    public UIButton btn_Ok;

    void Start()
    {
        btn_Ok.SetInputDelegate(OnBtn_OkInput);
    }

    public void setDesc(string desc)
    {
        txt_Desc.Text = desc;
    }

    void OnBtn_OkInput(ref POINTER_INFO ptr)
    {
        if (CommonPopup.closeOnTap(ptr) && OnOkPressed != null)
        {
            OnOkPressed();
        }
    }
}
