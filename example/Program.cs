// The start: plays the host for the game's scene on an Android phone, as the engine would.
using UnityEngine;

Screen.width = 1280;
Screen.height = 720;
// At 320 dpi the 1280x720 diagonal is about 1469 / 320 ≈ 4.6 inches, under GfxSettings' 7-inch
// limit, so the game counts this as a phone.
Screen.dpi = 320;
Application.platform = RuntimePlatform.Android;
SystemInfo.deviceUniqueIdentifier = "example-phone";
SystemInfo.graphicsDeviceVersion = "OpenGL ES 3.0 V@415.0";
SystemInfo.operatingSystem = "Android OS 9 / API-28";

// the scene: Crosspromo, with its button on a child object; the game's first start
var scene = new GameObject("Crosspromo");
var crosspromo = scene.AddComponent<Crosspromo>();
var button = new GameObject("btn_Crosspromo");
button.transform.parent = scene.transform;
crosspromo.btn_Crosspromo = button.AddComponent<UIButton>();
Crosspromo.startCount = 1;

// Hands the button a TAP straight through the stub's OnInput, with no hit test; x 640 is the
// middle of the 1280-pixel screen.
void Tap(UIButton target)
{
    var ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, devicePos = new Vector3(640, 300, 0) };
    target.OnInput(ref ptr);
}

Debug.Log("-- start: registration and the thanks page");
Engine.Run(1);
Debug.Log("-- close the thanks page");
Tap(Object.FindObjectOfType<Cp_CrossPromo>().btn_Close);
Engine.Run(4);
Debug.Log("-- tap the cross-promotion button, then the page's link");
Tap(crosspromo.btn_Crosspromo);
// One frame lets the new popup's Start set its buttons' input delegates; a tap before that would
// reach no delegate and do nothing.
Engine.Step();
Tap(Object.FindObjectOfType<Cp_CrossPromo>().btn_Page);
Debug.Log("-- out of focus and back");
Engine.Focus(false);
Engine.Focus(true);
Engine.Step();
Debug.Log("-- close the popup");
Tap(Object.FindObjectOfType<Cp_CrossPromo>().btn_Close);
Engine.Step();

Debug.Log("-- a confirm popup, and OK");
// The cancel callback comes before the OK one.
CommonPopupManger.Instance.throwConfirmPopup("Quit the game?", () => Debug.Log("cancelled"), () => Debug.Log("confirmed"));
Engine.Step();
Tap(Object.FindObjectOfType<Cp_Confirm>().btn_Ok);
// closeOnTap has already closed the popup by the time the OK callback runs.
Debug.Log("popup open: " + CommonPopupManger.Instance.IsPopupOpen);
