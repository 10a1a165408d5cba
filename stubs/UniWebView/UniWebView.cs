// Stand-in for the UniWebView plugin and its demo script: records the JavaScript sent to the page; no web view.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public List<string> evaluated = new List<string>();

	public void EvaluatingJavaScript(string javaScript) { evaluated.Add(javaScript); }
}

public class UniWebDemo : MonoBehaviour
{
	public UniWebView webView;

	public void ShowAlertInWebview(float time, bool first)
	{
		if (webView == null) webView = gameObject.AddComponent<UniWebView>();
		webView.EvaluatingJavaScript("sample(" + time + "," + first.ToString().ToLower() + ");");
	}
}
