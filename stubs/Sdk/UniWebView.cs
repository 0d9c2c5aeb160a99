// Stand-in for the UniWebView plug-in: a web view that loads local file:// pages (200, or 404 when the file
// is missing; there is no network here), keeps a history, and prints when it is shown or hidden.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public static class UniWebViewHelper
{
    public static string StreamingAssetURLForPath(string path)
    {
        return "file://" + Path.Combine(Application.streamingAssetsPath, path);
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageFinishedDelegate OnPageFinished;
    public event ShouldCloseDelegate OnShouldClose;

    public string urlOnStart;

    readonly List<string> history = new List<string>();
    int current = -1;
    bool showSpinner;

    public bool Visible { get; private set; }
    public string PageText { get; private set; }
    public bool CanGoBack { get { return current > 0; } }
    public bool CanGoForward { get { return current < history.Count - 1; } }

    void Start()
    {
        if (!string.IsNullOrEmpty(urlOnStart)) Load(urlOnStart);
    }

    public void Load(string url, bool skipEncoding = false)
    {
        history.RemoveRange(current + 1, history.Count - current - 1);
        history.Add(url);
        current++;
        StartCoroutine(Navigate(url));
    }

    // Host feed: the user follows a link on the shown page; a relative link resolves against it.
    public void OpenLink(string href)
    {
        Load(current >= 0 ? new Uri(new Uri(history[current]), href).ToString() : href);
    }

    public void GoBack() { if (CanGoBack) StartCoroutine(Navigate(history[--current])); }

    public void GoForward() { if (CanGoForward) StartCoroutine(Navigate(history[++current])); }

    // The page is read now and reported on the next frame, as a native view reports asynchronously.
    IEnumerator Navigate(string url)
    {
        if (showSpinner) Debug.Log("UniWebView: loading " + url);
        string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : null;
        PageText = path != null && File.Exists(path) ? File.ReadAllText(path) : null;
        yield return null;
        OnPageFinished?.Invoke(this, PageText != null ? 200 : 404, url);
    }

    public void SetShowSpinnerWhileLoading(bool show) { showSpinner = show; }

    public void Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f)
    {
        Visible = true;
        Debug.Log("UniWebView " + name + ": shown");
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f)
    {
        Visible = false;
        Debug.Log("UniWebView " + name + ": hidden");
    }

    // Host feed: the user presses the system back / close button. With no history left the view asks
    // OnShouldClose and is destroyed unless a handler answers false.
    public void PressBack()
    {
        if (CanGoBack) GoBack();
        else if (OnShouldClose == null || OnShouldClose(this)) Destroy(this);
    }
}
