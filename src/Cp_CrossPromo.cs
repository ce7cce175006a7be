using UnityEngine;

// a header with the close button, and over the page below it a button that hands its input on
public class Cp_CrossPromo : MonoBehaviour
{
    public delegate void dOnClosePressed();
    public dOnClosePressed OnClosePressed;
    public EZInputDelegate OnPageInput;
    public UIButton btn_Close;
    public UIButton btn_Page;

    void Start()
    {
        btn_Close.SetInputDelegate(OnBtn_CloseInput);
        btn_Page.SetInputDelegate(OnBtn_PageInput);
    }

    // the header spans the top headerSize pixels of the screen and the page the rest, in the
    // popup's units
    public void setHeader(int headerSize)
    {
        float scale = transform.parent.localScale.y;
        btn_Close.transform.localScale = new Vector3(Screen.width / scale, headerSize / scale, 1);
        btn_Close.transform.localPosition = new Vector3(0, (Screen.height - headerSize) / 2f / scale, 0);
        btn_Page.transform.localScale = new Vector3(Screen.width / scale, (Screen.height - headerSize) / scale, 1);
        btn_Page.transform.localPosition = new Vector3(0, -headerSize / 2f / scale, 0);
    }

    void OnBtn_CloseInput(ref POINTER_INFO ptr)
    {
        if (CommonPopup.closeOnTap(ptr) && OnClosePressed != null)
        {
            OnClosePressed();
        }
    }

    void OnBtn_PageInput(ref POINTER_INFO ptr)
    {
        if (OnPageInput != null)
        {
            OnPageInput(ref ptr);
        }
    }
}
