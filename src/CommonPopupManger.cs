using UnityEngine;

public class CommonPopupManger
{
    // singleton
    static CommonPopupManger instance;

    // statics
    Vector3 popupPos = new Vector3(0f, 0f, 3f);

    // prefabs
    GameObject pCommonPopup;
    GameObject pCp_TextInput;
    GameObject pCp_SingleText;
    GameObject pCp_Error;
    GameObject pCp_Confirm;
    GameObject pCp_CrossPromo;

    // register this with an event that want to open the common popup
    public delegate void dOnPopupClosed();

    // ptr to the copy
    GameObject actualBasePopup;
    GameObject content;

    bool isPopupOpen;

    // constructor
    public CommonPopupManger()
    {
        // load up all the pre-fabs!
        pCommonPopup = Resources.Load("CommonPopup") as GameObject;
        // Resources.Load returns null when no asset of that name sits under a Resources folder.
        // The checks below turn a missing prefab into an exception when the manager is first
        // built, not later when a popup is thrown.
        pCp_TextInput = Resources.Load("Cp_TextInput") as GameObject;
        pCp_SingleText = Resources.Load("Cp_SingleText") as GameObject;
        pCp_Error = Resources.Load("Cp_Error") as GameObject;
        pCp_Confirm = Resources.Load("Cp_Confirm") as GameObject;
        pCp_CrossPromo = Resources.Load("Cp_CrossPromo") as GameObject;

        // An exception here escapes the Instance getter before assignment, so instance stays null
        // and the next access tries to load everything again.
        if (pCommonPopup == null)
        {
            throw new System.NullReferenceException("pCommonPopup == null");
        }

        if (pCp_TextInput == null)
        {
            throw new System.NullReferenceException("pCp_TextInput == null");
        }

        if (pCp_SingleText == null)
        {
            throw new System.NullReferenceException("pCp_SingleText == null");
        }

        if (pCp_Error == null)
        {
            throw new System.NullReferenceException("pCp_Error == null");
        }

        if (pCp_Confirm == null)
        {
            throw new System.NullReferenceException("pCp_ConfirmError == null");
        }

        if (pCp_CrossPromo == null)
        {
            throw new System.NullReferenceException("pCp_CrossPromo == null");
        }
    }

    // external interface with all events!
    public dOnPopupClosed OnPopupClosed;

    // get instance
    public static CommonPopupManger Instance
    {
        get
        {
            // Created on first access, which is also when all prefabs get loaded.
            if (instance == null)
            {
                instance = new CommonPopupManger();
            }
            return instance;
        }
    }

    // external events
    public bool IsPopupOpen
    {
        get { return isPopupOpen; }
    }

    /// <summary>
    /// throw up a TextInput&Done Popup
    /// </summary>
    /// <param name="mode">The mode of the text input popup</param>
    /// <param name="cancelCb">The function you want to run after you click the Cancel button</param>
    /// <param name="okCb">The function you want to run after you click the Done button</param>
    public void throwTextInputPopup(Cp_TextInput.eMode mode, Cp_TextInput.dOnCancelPressed cancelCb, Cp_TextInput.dOnOkPressed okCb)
    {
        // remove existing Popup
        if (actualBasePopup != null)
        {
            // Destroy takes effect at the end of the frame, so the old popup stays visible this
            // frame while the new one is built. Only the newest popup is tracked.
            GameObject.Destroy(actualBasePopup);
        }

        // create the popup!
        actualBasePopup = GameObject.Instantiate(pCommonPopup) as GameObject;
        actualBasePopup.transform.localPosition = popupPos;
        // The mobile HUD doubles width and height. Z stays 1, so the popup's depth is not scaled.
        if (GfxSettings.HudMode == eHudMode.mobile)
        {
            actualBasePopup.transform.localScale = new Vector3(2, 2, 1);
        }

        // insert the actual popup!
        content = GameObject.Instantiate(pCp_TextInput) as GameObject;
        // Setting the parent keeps the world position, so the local position is reset afterwards
        // to centre the content on the base popup.
        content.transform.parent = actualBasePopup.transform;
        content.transform.localPosition = Vector3.zero;

        // set the mode and the callbacks
        Cp_TextInput x = content.GetComponent<Cp_TextInput>();
        x.setMode(mode);
        x.OnOkPressed = okCb;
        x.OnCancelPressed = cancelCb;
        isPopupOpen = true;
    }


    /// <summary>
    /// throw up a single text popup
    /// </summary>
    /// <param name="desc">Description you want!</param>
    /// <param name="lifetime">The lifetime of the pop up. (this will make the popup go away after lifetime seconds)</param>
    public void throwSingleTextPopup(string desc, float lifetime)
    {
        // remove existing Popup
        if (actualBasePopup != null)
        {
            GameObject.Destroy(actualBasePopup);
        }

        // create the popup!
        actualBasePopup = GameObject.Instantiate(pCommonPopup) as GameObject;
        actualBasePopup.transform.localPosition = popupPos;
        if (GfxSettings.HudMode == eHudMode.mobile)
        {
            actualBasePopup.transform.localScale = new Vector3(2, 2, 1);
        }

        // insert the actual popup!
        content = GameObject.Instantiate(pCp_SingleText) as GameObject;
        content.transform.parent = actualBasePopup.transform;
        content.transform.localPosition = Vector3.zero;

        // set the mode and the callbacks
        Cp_SingleText x = content.GetComponent<Cp_SingleText>();
        x.setDesc(desc);
        // Wired before StartLife, so expiry runs closePopup, which clears the open flag and fires
        // OnPopupClosed.
        x.OnGotOld = closePopup;
        isPopupOpen = true;
        x.StartLife(lifetime);
    }


    /// <summary>
    /// throw up a error popup
    /// </summary>
    /// <param name="desc">Description that you want!</param>
    /// <param name="okCb">Function to run after you click the OK button</param>
    public void throwErrorPopup(string desc, Cp_Error.dOnOkPressed okCb)
    {
        // remove existing Popup
        if (actualBasePopup != null)
        {
            GameObject.Destroy(actualBasePopup);
        }

        // create the popup!
        actualBasePopup = GameObject.Instantiate(pCommonPopup) as GameObject;
        actualBasePopup.transform.localPosition = popupPos;
        if (GfxSettings.HudMode == eHudMode.mobile)
        {
            actualBasePopup.transform.localScale = new Vector3(2, 2, 1);
        }

        // insert the actual popup!
        content = GameObject.Instantiate(pCp_Error) as GameObject;
        content.transform.parent = actualBasePopup.transform;
        content.transform.localPosition = Vector3.zero;

        // set the mode and the callbacks
        Cp_Error x = content.GetComponent<Cp_Error>();
        x.setDesc(desc);
        x.OnOkPressed = okCb;
        isPopupOpen = true;
    }


    /// <summary>
    /// throw up a confirm popup.
    /// </summary>
    /// <param name="desc">Description you want!</param>
    /// <param name="okCb">Function to run after you click the Ok Button</param>
    /// <param name="cancelCb">Function to run after you click the Cancel button</param>
    public void throwConfirmPopup(string desc, Cp_Confirm.dOnCancelPressed cancelCb, Cp_Confirm.dOnOkPressed okCb)
    {
        // remove existing Popup
        if (actualBasePopup != null)
        {
            GameObject.Destroy(actualBasePopup);
        }

        // create the popup!
        actualBasePopup = GameObject.Instantiate(pCommonPopup) as GameObject;
        actualBasePopup.transform.localPosition = popupPos;
        if (GfxSettings.HudMode == eHudMode.mobile)
        {
            actualBasePopup.transform.localScale = new Vector3(2, 2, 1);
        }

        // insert the actual popup!
        content = GameObject.Instantiate(pCp_Confirm) as GameObject;
        content.transform.parent = actualBasePopup.transform;
        content.transform.localPosition = Vector3.zero;

        // set the mode and the callbacks
        Cp_Confirm x = content.GetComponent<Cp_Confirm>();
        x.setDesc(desc);
        x.OnOkPressed = okCb;
        x.OnCancelPressed = cancelCb;
        isPopupOpen = true;
    }


    /// <summary>
    /// throw up a cross promotion popup, a header with a close button over a web view's page.
    /// </summary>
    /// <param name="headerSize">Height of the header in pixels, the web view's top margin</param>
    /// <param name="closeCb">Function to run after you click the Close button</param>
    /// <param name="inputCb">Function that gets every input on the page</param>
    public void throwCrossPromo(int headerSize, Cp_CrossPromo.dOnClosePressed closeCb, EZInputDelegate inputCb)
    {
        // remove existing Popup
        if (actualBasePopup != null)
        {
            GameObject.Destroy(actualBasePopup);
        }

        // create the popup!
        actualBasePopup = GameObject.Instantiate(pCommonPopup) as GameObject;
        actualBasePopup.transform.localPosition = popupPos;
        if (GfxSettings.HudMode == eHudMode.mobile)
        {
            actualBasePopup.transform.localScale = new Vector3(2, 2, 1);
        }

        // insert the actual popup!
        content = GameObject.Instantiate(pCp_CrossPromo) as GameObject;
        content.transform.parent = actualBasePopup.transform;
        content.transform.localPosition = Vector3.zero;

        // set the header and the callbacks
        Cp_CrossPromo x = content.GetComponent<Cp_CrossPromo>();
        x.setHeader(headerSize);
        x.OnClosePressed = closeCb;
        x.OnPageInput = inputCb;
        isPopupOpen = true;
    }


    // close the popup after a certain amount of timez
    System.Collections.IEnumerator WaitAndClose(float time)
    {
        yield return new WaitForSeconds(time);
        closePopup();
    }

    /// <summary>
    /// close the popup
    /// </summary>
    public void closePopup()
    {
        // The flag is cleared and OnPopupClosed fires even when no popup exists, so listeners also
        // run on a repeated close.
        isPopupOpen = false;
        if (actualBasePopup != null)
        {
            GameObject.Destroy(actualBasePopup);
        }

        // trigger events!
        if (OnPopupClosed != null)
        {
            OnPopupClosed();
        }
    }

    /// <summary>
    /// Add a Background Watcher on the common popup so that we can do callbacks when you click the background
    /// </summary>
    /// <param name="eaterCb">The function you want to run when you click the background</param>
    public bool addBackgroundTapWatcher(CommonPopup.dOnTapInputEaten eaterCb)
    {
        // A destroyed popup compares equal to null only once Destroy has completed at the end of
        // the frame. In the same frame as closePopup this check still passes.
        if (actualBasePopup == null)
            return false;

        // This replaces any watcher set earlier. Each throw call builds a fresh base popup with no
        // watcher, so the watcher must be added after throwing.
        actualBasePopup.GetComponent<CommonPopup>().OnTapInputEaten = eaterCb;
        return true;

    }
}
