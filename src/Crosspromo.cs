/*
 * Registers the device with a cross-promotion server and shows that server's pages in an embedded
 * web view. Start collects device, OS, GPU and screen details into static fields, and PostIds
 * posts them. The XML reply supplies the game id and whether a promo list exists, which decides
 * whether the thanks page or the promo page opens. CreateWebView builds the view and injects
 * script that reports clicked link targets back to OpenURL. While a page is shown Time.timeScale
 * is 0, and closing it restores 1 and destroys the view; OnClickWebview turns popup pointer events
 * into mouse input for the view.
 */
using System;
using System.Text;
using System.Xml;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;

public class Crosspromo : MonoBehaviour {
	public UIButton btn_Crosspromo;
	/// <summary>
	/// Top margin in pixels kept free above the web view and also passed to the popup; Start sets
	/// 80 on screens above 200 dpi and 40 otherwise.
	/// </summary>
	public static int headerSize = 40;
	/// <summary>
	/// Only the value 1 brings up the thanks page, both in PostIds and in ShowThanksPage, which
	/// then overwrites it with the stored "StartCount" preference plus one.
	/// </summary>
	public static int startCount = -1;
	private static string crosspromoListURL = "http://crosspromo.zalderex.com/promo/add_device/xml/";
	private static string crosspromoFirstURL = "/thanks";
	/// <summary>
	/// The six placeholders are filled in this order: game id, device id, platform name, platform
	/// type, OS version and game version, in each of the three places that format it.
	/// </summary>
	private static string crosspromoURL = "http://crosspromo.zalderex.com/promo/show/game/{0}/device/{1}/platform/{2}/type/{3}/os/{4}/version/{5}";

	private WebViewObject webViewObject;
	/// <summary>
	/// Set when a promo page opens and cleared on close; OnApplicationFocus reads it to bring the
	/// view back after the app regains focus.
	/// </summary>
	private bool isCrosspromoOpen;
	private static string device_id;
	private static string platform_type;
	private static string platform_name;
	private static string os_version;
	/// <summary>
	/// Default only, replaced by the reply's "game" value after a successful post.
	/// </summary>
	private static string game_id = "25";
	private static string game_version_iPad = "1.2.2";
	private static string game_version_iPhone = "1.0.3";
	private static string game_version_andriodPhone = "1.5";
	private static string game_version_andriodTablet = "1.5";
	private static string game_name;
	/// <summary>
	/// Stays empty on platforms other than iOS and Android, and is posted that way.
	/// </summary>
	private static string game_version = "";
	private static string opengl;
	private static string device;
	private static string width;
	private static string height;
	public static bool IsPaidApp
	{
		get;
		private set;
	}
	/// <summary>
	/// True only when the reply's has_list text is exactly "1"; until then ShowCrosspromo does
	/// nothing.
	/// </summary>
	private static bool hasCrosspromoList;

	private bool visibility = true;

	readonly Vector3 scaleVector = new Vector3 (1.25f,1.25f,1.25f);
	/// <summary>
	/// For the mobile HUD the button is scaled by 1.25, its local position is multiplied by the
	/// same factor and moved down 108, e.g. y 200 becomes 200*1.25-108 = 142.
	/// </summary>
	private void Awake()
	{
		if (GfxSettings.HudMode == eHudMode.mobile)
		{
			btn_Crosspromo.transform.localScale = scaleVector;
			Vector3 currPos = btn_Crosspromo.transform.localPosition;
			btn_Crosspromo.transform.localPosition = new Vector3(currPos.x * scaleVector.x,currPos.y * scaleVector.y - 108f,currPos.z * scaleVector.z);
		}
	}
    
	// Use this for initialization
	void Start () 
	{
		headerSize = (Screen.dpi>200)? 80 : 40;

		// Lowercase hex MD5 of Unity's device identifier, always 32 characters.
		device_id = GetMD5Hash(SystemInfo.deviceUniqueIdentifier); 
		platform_type = GfxSettings.IsMobile ? "phone" : "tablet";
		platform_name = Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : Application.platform == RuntimePlatform.Android ? "android" : "unknown";		
		os_version = GetOSVersion();
		game_name = "Greed Corp";
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			game_version = GfxSettings.IsMobile ? game_version_iPhone : game_version_iPad;
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			game_version = GfxSettings.IsMobile ? game_version_andriodPhone : game_version_andriodTablet;
		}
		opengl = GetOpenGLVersion(); 
		device = GetDeviceName(); 
		width = Screen.width.ToString();
		height = Screen.height.ToString();
		// With this true, PostIds and ShowThanksPage skip the automatic promo, but a tap on the
		// button still opens it because ShowCrosspromo checks only the list flag.
		IsPaidApp = true;
		// Started last because the form reads every field set above.
		StartCoroutine(PostIds());
		
		if(btn_Crosspromo != null)
		{
			btn_Crosspromo.SetInputDelegate(OnBtn_GetMoreInput);
		}
    }
	
	private IEnumerator PostIds () 
	{
        WWWForm form = new WWWForm();
        form.AddField("device_id", device_id);
		form.AddField("platform_type", platform_type);
		form.AddField("platform_name", platform_name);
		form.AddField("os_version", os_version);
		form.AddField("game_name", game_name);
		form.AddField("game_version", game_version);
		form.AddField("opengl", opengl);
		form.AddField("width", width);
		form.AddField("height", height);
		form.AddField("device", device);
		
		WWW wwwResult = new WWW(crosspromoListURL, form);

		Debug.Log(form);

		// Suspends the coroutine until the post finishes.
		yield return wwwResult;
		
		// Any non-empty error ends here, so game_id and hasCrosspromoList keep their previous
		// values.
		if(wwwResult.error != null && wwwResult.error != string.Empty)
		{
			print("Error downloading: " + wwwResult.error);
		}
		else
		{
			Debug.Log(wwwResult.text);
			XmlDocument doc = new XmlDocument();
			// Malformed text makes LoadXml throw, and a missing "success", "game" or "has_list"
			// element makes the indexer return null so InnerText throws.
			doc.LoadXml(wwwResult.text);

            game_id = doc["success"]["game"].InnerText;
            hasCrosspromoList = doc["success"]["has_list"].InnerText == "1";
			
			// The thanks page takes priority; ShowThanksPage itself chains to the promo under the
			// same paid and list check, so it is not started twice here.
			if(startCount == 1)
			{
				StartCoroutine(ShowThanksPage());
			}
			else if(!IsPaidApp && hasCrosspromoList)
			{
				StartCoroutine(ShowCrosspromo());
			}
		}
		
	}

	/// <summary>
	/// Each call adds a new GameObject. The callback receives messages from page script, and
	/// "undefined" is skipped because the click script sends that when the clicked element has no
	/// enclosing link.
	/// </summary>
	public void CreateWebView(string Url)
	{
		webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
		
		webViewObject.Init(
			(string msg) => {
				Debug.Log(string.Format("CallFromJS[{0}]", msg));
				if(msg != "undefined")
				{
					OpenURL(msg);
				}
			});
		
		webViewObject.LoadURL(Url);
		webViewObject.SetMargins(0, headerSize, 0, 0);
		
		switch (Application.platform)
		{
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
		{
			// On Apple platforms defines Unity.call, which passes a message by briefly attaching
			// an iframe whose src is "unity:" followed by the message.
			webViewObject.EvaluateJS("window.addEventListener('load', function() {"+
			                         "	window.Unity = {"+
			                         "		call:function(msg) {"+
			                         "			var iframe = document.createElement('IFRAME');"+
			                         "			iframe.setAttribute('src', 'unity:' + msg);"+
			                         "			document.documentElement.appendChild(iframe);"+
			                         "			iframe.parentNode.removeChild(iframe);"+
			                         "			iframe = null;"+
			                         "		}"+
			                         "	}}, false);");
		}
			break;
		}
		
		// On every platform, sends the href of the clicked anchor, or of its nearest anchor
		// ancestor, through Unity.call; this needs jQuery and Unity to exist in the page.
		webViewObject.EvaluateJS("window.addEventListener('load', function() {"+
		"	window.addEventListener('click', function(event) {"+
		"		Unity.call(jQuery(event.target).is('a') ? jQuery(event.target).attr('href') : jQuery(event.target).parents('a:first').attr('href'));"+
		"	}, false);"+
		"}, false);");
	}
	
	public IEnumerator ShowThanksPage () 
	{
	
		string url = string.Format(crosspromoURL, game_id, device_id, platform_name, platform_type, os_version, game_version);
		Debug.Log(url);
		
		if(startCount == 1)
		{
			startCount = PlayerPrefs.GetInt("StartCount",0) + 1;
			CommonPopupManger.Instance.throwCrossPromo(headerSize, OnCloseWebview, OnClickWebview);
			CreateWebView(url + crosspromoFirstURL);
			// This wait is scaled and runs before time is paused.
			yield return new WaitForSeconds(0.5f);
			webViewObject.SetVisibility(true);
			Time.timeScale = 0;
		
			// Realtime wait is needed because Time.timeScale is 0 here, which would stall a scaled
			// wait.
			yield return new WaitForSecondsRealtime(3);
			webViewObject.SetVisibility(false);
			Time.timeScale = 1;
		}

		if(!IsPaidApp && hasCrosspromoList)
		{
			StartCoroutine(ShowCrosspromo());
		}
	}

	/// <summary>
	/// Opens the popup and the view, sets the open flag and pauses the game; a tap before a reply
	/// with a list arrives does nothing.
	/// </summary>
	public IEnumerator ShowCrosspromo()
	{
		if(hasCrosspromoList)
		{
			CommonPopupManger.Instance.throwCrossPromo(headerSize, OnCloseWebview, OnClickWebview);

			string url = string.Format(crosspromoURL, game_id, device_id, platform_name, platform_type, os_version, game_version);
			Debug.Log(url);
			CreateWebView(url);
			isCrosspromoOpen = true;
			Time.timeScale = 0;
			yield return null;
		}
	}
	
	public void OpenURL(string url)
	{
		Debug.Log("URL: " + url);
		// Links on the promo host load inside the view; every other link, market links included,
		// goes to the system URL handler.
		if(IsCrosspromoPage(url))
		{
			webViewObject.LoadURL(url);
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	/// <summary>
	/// Relative or unparseable URLs give false, as does any scheme other than http or https; the
	/// host comparison ignores case.
	/// </summary>
	private static bool IsCrosspromoPage(string url)
	{
		Uri uri;
		if(!Uri.TryCreate(url, UriKind.Absolute, out uri))
		{
			return false;
		}
		return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
			&& string.Equals(uri.Host, "crosspromo.zalderex.com", StringComparison.OrdinalIgnoreCase);
	}
	
	/// <summary>
	/// Hides the view, closes the popup and resumes time, then waits one frame before destroying
	/// the view and five scaled seconds before opening the link.
	/// </summary>
	public IEnumerator OpenBrowser(string url)
	{
		Debug.Log("DESTROY!!!");
		isCrosspromoOpen = true;
		webViewObject.SetVisibility(false);
		CommonPopupManger.Instance.closePopup();
		Time.timeScale = 1;
		yield return null;
		Destroy(webViewObject.gameObject);
		webViewObject = null;
		yield return new WaitForSeconds(5.0f);
		Application.OpenURL(url);
		Debug.Log("Open");
	}
	
	public void OpenMarket(string url)
	{
		Debug.Log("OpenMarket: " + url);
		Application.OpenURL(url);
	}

	/// <summary>
	/// Y is flipped against Screen.height, e.g. y 100 on a 1080-pixel screen becomes 980. A tap
	/// sends MouseDown then MouseClick, and events not listed fall back to MouseDown.
	/// </summary>
	void OnClickWebview(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE)
		{
			return;
		}
		InputActions inputAction = InputActions.MouseDown;
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			webViewObject.SendInput(InputActions.MouseDown, (int)ptr.devicePos.x, Screen.height - (int)ptr.devicePos.y);
			
			inputAction = InputActions.MouseClick;
			break;
		case POINTER_INFO.INPUT_EVENT.PRESS:
			inputAction = InputActions.MouseDown;
			break;
		
		case POINTER_INFO.INPUT_EVENT.MOVE:
		case POINTER_INFO.INPUT_EVENT.DRAG:
			inputAction = InputActions.MouseMove;break;
		
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			inputAction = InputActions.MouseUp;break;
		}
		webViewObject.SendInput(inputAction,  (int)ptr.devicePos.x , Screen.height - (int)ptr.devicePos.y);
	}

	/// <summary>
	/// Restores landscape orientation and destroys the view at once before resuming time.
	/// </summary>
	void OnCloseWebview()
	{
		PlayerCommon.DisplayTokenCounter ();

		Debug.Log("Webview closed!");
		CommonPopupManger.Instance.closePopup();
		webViewObject.SetVisibility(false);
		isCrosspromoOpen = false;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		DestroyImmediate(webViewObject.gameObject);

		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Unity runs this as a coroutine. On regaining focus while open, a missing view is rebuilt and
	/// shown after three seconds; an existing one is hidden and shown again one frame later.
	/// </summary>
	public IEnumerator OnApplicationFocus(bool focus) 
	{
		Debug.Log("Sleep: " + !focus);
		if(focus && isCrosspromoOpen)
		{
			if(webViewObject == null)
			{
				string url = string.Format(crosspromoURL, game_id, device_id, platform_name, platform_type, os_version, game_version);
				Debug.Log(url);
				CreateWebView(url);
				yield return new WaitForSeconds(3);
				webViewObject.SetVisibility(true);
				Time.timeScale = 0;
			}
			else
			{
				webViewObject.SetVisibility(false);
				yield return null;
				webViewObject.SetVisibility(true);
			}
		}
	}
	
	public void OnApplicationPause(bool pause) 
	{
	}

	/// <summary>
	/// Only a tap opens the promo; other pointer events are ignored.
	/// </summary>
	private void OnBtn_GetMoreInput(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
			{
				StartCoroutine(ShowCrosspromo());
				Debug.Log("Open Crosspromo");
				break;
			}
		}
	}

	/// <summary>
	/// Produces 32 hex characters; the "x2" format is already lowercase, so ToLower leaves them
	/// unchanged.
	/// </summary>
	public static string GetMD5Hash(string input)
	{
		MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
		
		//transform the input string into array of bytes
		byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
		
		//input the above array into the hashing class
		bs = x.ComputeHash(bs);
		
		//we will use string builder to speed up the process
		//as we concatenate the individual bytes
		StringBuilder s = new StringBuilder();
		
		//for every byte in the loop
		foreach (byte b in bs)
		{
			//convert the byte to a string in base-16(hex)
			//and put in lower case
			s.Append(b.ToString("x2").ToLower());
		}

		return s.ToString();
	}
	
	/// <summary>
	/// E.g. "OpenGL ES 3.0 V@..." is lowercased, loses its prefix and is cut at the first space,
	/// giving "3.0"; non-ES graphics give an empty string.
	/// </summary>
	private string GetOpenGLVersion()
	{
		string graphicsVersion = SystemInfo.graphicsDeviceVersion.ToLower();
		if(graphicsVersion.StartsWith("opengl es "))
		{
			graphicsVersion = graphicsVersion.Replace("opengl es ", string.Empty);
			int space = graphicsVersion.IndexOf(" ");
			if(space > 0)
			{
				graphicsVersion = graphicsVersion.Substring(0, space);
			}
			return graphicsVersion;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// E.g. "Android OS 10 / API-29" becomes "10"; with no known prefix, the first word of the
	/// whole string is returned.
	/// </summary>
	public static string GetOSVersion()
	{
		string os = SystemInfo.operatingSystem.ToLower();
		os = os.Replace("android os ", string.Empty);
		os = os.Replace("iphone os ", string.Empty);
		os = os.Replace("mac os x ", string.Empty);
		
		int space = os.IndexOf(" ");
		if(space > 0)
		{
			os = os.Substring(0, space);
		}

		Debug.Log(os);
		return os;
	}
	
	/// <summary>
	/// Always empty, so the posted device field is empty.
	/// </summary>
	public static string GetDeviceName()
	{
		return string.Empty;
	}
}
