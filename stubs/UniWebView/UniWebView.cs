// Stand-in for the UniWebView plugin and its demo script: no web view.
using UnityEngine;

public class UniWebView : MonoBehaviour
{

	public void EvaluatingJavaScript(string javaScript) { }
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
