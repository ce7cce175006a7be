// Stand-in for the native web view plugin, a renderer, not rebuilt: it fetches the page it is sent
// to, keeps what it is given and prints a line for each call.
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;

public enum InputActions { MouseDown, MouseClick, MouseMove, MouseUp }

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    public string url, html;
    public int[] margins;
    public bool visible = true;
    public readonly List<string> scripts = new List<string>(), inputs = new List<string>();
    Callback callback;

    public void Init(Callback cb) { callback = cb; Debug.Log("WebViewObject.Init"); }

    public void LoadURL(string url)
    {
        this.url = url;
        try { html = new HttpClient().GetStringAsync(url).Result; }
        catch (System.Exception e) { html = e.GetBaseException().Message; }
        Debug.Log("WebViewObject.LoadURL: " + url);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        margins = new[] { left, top, right, bottom };
        Debug.Log("WebViewObject.SetMargins: " + string.Join(",", margins));
    }

    public void SetVisibility(bool visibility) { visible = visibility; Debug.Log("WebViewObject.SetVisibility: " + visibility); }
    public void EvaluateJS(string js) { scripts.Add(js); Debug.Log("WebViewObject.EvaluateJS"); }

    // a click does what the page's injected script does: hands the page's first link to the callback
    public void SendInput(InputActions action, int x, int y)
    {
        inputs.Add(action + " " + x + "," + y);
        Debug.Log("WebViewObject.SendInput: " + inputs[inputs.Count - 1]);
        if (action == InputActions.MouseClick)
        {
            var link = Regex.Match(html ?? "", "<a [^>]*href=\"([^\"]*)\"");
            callback(link.Success ? link.Groups[1].Value : "undefined");
        }
    }
}
