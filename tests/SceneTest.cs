/*
 * Each test's constructor resets the shared static state: it clears the popup manager, destroys
 * every object that holds a behaviour, runs one frame, and sets back the phone screen, Android
 * platform, device strings and timeScale. Input feeds a button one pointer event; Output captures
 * the console during an action.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// the engine's state is static
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test starts on an empty scene of an Android phone, with the game running
public abstract class SceneTest
{
    protected static CommonPopupManger Manager { get { return CommonPopupManger.Instance; } }

    protected SceneTest()
    {
        Manager.OnPopupClosed = null;
        Manager.closePopup();
        // FindObjectOfType skips destroyed behaviours, so the loop ends once every object holding
        // one is gone.
        for (MonoBehaviour left; (left = Object.FindObjectOfType<MonoBehaviour>()) != null;) Object.DestroyImmediate(left.gameObject);
        Engine.Step();
        Time.timeScale = 1;
        Screen.width = 1280;
        Screen.height = 720;
        Screen.dpi = 320;
        Screen.orientation = ScreenOrientation.Portrait;
        Application.platform = RuntimePlatform.Android;
        SystemInfo.deviceUniqueIdentifier = "phone-1";
        SystemInfo.graphicsDeviceVersion = "OpenGL ES 3.0 V@415.0";
        SystemInfo.operatingSystem = "Android OS 9 / API-28";
        Crosspromo.startCount = -1;
    }

    protected static void Input(UIButton button, POINTER_INFO.INPUT_EVENT evt = POINTER_INFO.INPUT_EVENT.TAP, float x = 0, float y = 0)
    {
        var ptr = new POINTER_INFO { evt = evt, devicePos = new Vector3(x, y, 0) };
        button.OnInput(ref ptr);
    }

    protected static string Output(Action act)
    {
        var saved = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { act(); }
        finally { Console.SetOut(saved); }
        return text.ToString();
    }
}
