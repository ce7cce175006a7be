/*
 * Tests of Crosspromo against the stub engine and web view and a promo server reached through the
 * HTTP proxy. Scene builds the component with its button and runs two frames, Registered reads its
 * private static fields by reflection, and View finds the web view; each test then taps buttons,
 * runs frames or changes focus and checks URLs, margins, inputs, timeScale and console output.
 */
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// these need the promo server stand-in, reached through http_proxy (stubs/with_server)
public class CrosspromoTests : SceneTest
{
    /// <summary>
    /// The page the tests expect on this device; its path holds the game id, device id, platform,
    /// phone type and OS version the first test checks.
    /// </summary>
    const string PromoPage = "http://crosspromo.zalderex.com/promo/show/game/1/device/617576f03f8fc6c342fb6456729d2d2e/platform/android/type/phone/os/9/version/1.5";

    // the game's scene: Crosspromo with its button on a child object, after registration
    static Crosspromo Scene()
    {
        var scene = new GameObject("Crosspromo");
        var crosspromo = scene.AddComponent<Crosspromo>();
        var button = new GameObject("btn_Crosspromo");
        button.transform.parent = scene.transform;
        button.transform.localPosition = new Vector3(100, 200, 0);
        crosspromo.btn_Crosspromo = button.AddComponent<UIButton>();
        // The first frame runs Awake and Start of the new behaviours; the second resumes any
        // coroutine they started that is due by then.
        Engine.Step();
        Engine.Step();
        return crosspromo;
    }

    static object Registered(string name)
    {
        // A name that is not a private static field gives GetField null, and GetValue then throws
        // a NullReferenceException.
        return typeof(Crosspromo).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    /// <summary>
    /// Null before a web view exists and after it is destroyed, since a destroyed object compares
    /// equal to null.
    /// </summary>
    static WebViewObject View { get { return Object.FindObjectOfType<WebViewObject>(); } }

    [Fact]
    public void RegistrationPostsTheDeviceAndTakesTheGameId()
    {
        Scene();
        Assert.Equal("617576f03f8fc6c342fb6456729d2d2e", Registered("device_id"));
        Assert.Equal("9", Registered("os_version"));
        Assert.Equal("3.0", Registered("opengl"));
        Assert.Equal("phone", Registered("platform_type"));
        Assert.Equal("1", Registered("game_id"));
        Assert.True((bool)Registered("hasCrosspromoList"));
    }

    [Fact]
    public void RegistrationOutOfReachOpensNothing()
    {
        var proxy = HttpClient.DefaultProxy;
        // A proxy on the loopback discard port makes requests fail; the old proxy is put back in
        // finally so later tests reach the server.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
        Crosspromo.startCount = 1;
        try
        {
            Assert.Contains("Error downloading: ", Output(() => Scene()));
            Engine.Run(1);
            Assert.Null(View);
            Assert.False(Manager.IsPopupOpen);
        }
        finally { HttpClient.DefaultProxy = proxy; }
    }

    [Fact]
    public void ButtonOpensThePromoPageAndPausesTheGame()
    {
        Input(Scene().btn_Crosspromo);
        Assert.True(Manager.IsPopupOpen);
        Assert.Equal(PromoPage, View.url);
        // margins are left, top, right, bottom, so index 1 is the top.
        Assert.Equal(80, View.margins[1]);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ButtonOpensNothingWithoutAList()
    {
        Application.platform = RuntimePlatform.LinuxPlayer;
        Input(Scene().btn_Crosspromo);
        Assert.Null(View);
        Assert.False(Manager.IsPopupOpen);
    }

    [Fact]
    public void FirstStartShowsTheThanksPage()
    {
        Crosspromo.startCount = 1;
        Scene();
        Engine.Run(0.6f);
        Assert.Equal(PromoPage + "/thanks", View.url);
        Assert.True(View.visible);
        Assert.Equal(0, Time.timeScale);
        // While timeScale is 0 the stub's scaled clock stands still, so only a realtime wait can
        // come due in these 3 s.
        Engine.Run(3);
        Assert.False(View.visible);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PageInputReachesTheWebViewAndItsStoreLinkOpensOutside()
    {
        Input(Scene().btn_Crosspromo);
        Engine.Step();
        var page = Object.FindObjectOfType<Cp_CrossPromo>().btn_Page;
        string output = Output(() =>
        {
            Input(page, POINTER_INFO.INPUT_EVENT.NO_CHANGE, 10, 700);
            Input(page, POINTER_INFO.INPUT_EVENT.DRAG, 10, 700);
            Input(page, POINTER_INFO.INPUT_EVENT.RELEASE, 10, 700);
            Input(page, POINTER_INFO.INPUT_EVENT.TAP, 10, 700);
        });
        // y is flipped against the 720-pixel screen: 720 − 700 = 20.
        Assert.Equal(new[] { "MouseMove 10,20", "MouseUp 10,20", "MouseDown 10,20", "MouseClick 10,20" }, View.inputs);
        Assert.Contains("Application.OpenURL: market://details?id=1", output);
    }

    [Fact]
    public void PromoLinksLoadInTheWebViewAndUndefinedIsIgnored()
    {
        Crosspromo.startCount = 1;
        var crosspromo = Scene();
        Engine.Run(0.6f);
        // The stub's click hands the callback the page's first link, or "undefined" without one;
        // no OpenURL may follow.
        Assert.DoesNotContain("OpenURL", Output(() => Input(Object.FindObjectOfType<Cp_CrossPromo>().btn_Page)));
        crosspromo.OpenURL(PromoPage);
        Assert.Equal(PromoPage, View.url);
        Assert.Contains("market://", View.html);
    }

    [Fact]
    public void CloseShowsTokensDestroysTheWebViewAndResumes()
    {
        Input(Scene().btn_Crosspromo);
        Engine.Step();
        PlayerPrefs.SetInt("Tokens", 7);
        var view = View;
        Assert.Contains("Tokens: 7", Output(() => Input(Object.FindObjectOfType<Cp_CrossPromo>().btn_Close)));
        Assert.False(Manager.IsPopupOpen);
        // Assert.Null would see the saved reference, which stays set; the == overload counts a
        // destroyed object as null.
        Assert.True(view == null);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
    }

    [Fact]
    public void FocusRefreshesTheWebViewOrBuildsItAnew()
    {
        var crosspromo = Scene();
        Input(crosspromo.btn_Crosspromo);
        var view = View;
        // Focus starts OnApplicationFocus as a coroutine when it returns one: its first part runs
        // now, the rest on the next frame.
        Engine.Focus(true);
        Assert.False(view.visible);
        Engine.Step();
        Assert.True(view.visible);

        crosspromo.StartCoroutine(crosspromo.OpenBrowser("http://example.com/"));
        Engine.Step();
        Engine.Focus(true);
        Assert.Equal(PromoPage, View.url);
    }

    [Fact]
    public void MarketAndBrowserOpenOutside()
    {
        var crosspromo = Scene();
        Input(crosspromo.btn_Crosspromo);
        string output = Output(() =>
        {
            crosspromo.OpenMarket("market://details?id=7");
            crosspromo.StartCoroutine(crosspromo.OpenBrowser("http://example.com/"));
            Engine.Run(5.1f);
        });
        Assert.Contains("Application.OpenURL: market://details?id=7", output);
        Assert.Contains("Application.OpenURL: http://example.com/", output);
        Assert.False(Manager.IsPopupOpen);
    }

    [Theory]
    [InlineData(320, 1.25f, 125f, 142f)]
    [InlineData(132, 1f, 100f, 200f)]
    public void AwakeScalesAndMovesTheButtonOnAPhone(float dpi, float scale, float x, float y)
    {
        Screen.dpi = dpi;
        // At 132 dpi the 1280x720 diagonal is about 11.1 inches, not a phone, so the button keeps
        // scale 1 and Scene's (100, 200).
        var button = Scene().btn_Crosspromo.transform;
        Assert.Equal(new Vector3(scale, scale, scale), button.localScale);
        Assert.Equal(new Vector3(x, y, 0), button.localPosition);
    }
}
