// Stand-in for the OAuth web view plug-in (oAuthConnection): no web page can be shown here, so a
// sign-in page never opens. Load reports one page change to its callback: the provider's redirect
// for a sign-in the user cancelled ("error=access_denied", without code or access token).
using System;
using UnityEngine;

public class oAuthConnection : MonoBehaviour
{
	/// <summary>
	/// The web view's state as the callbacks read it.
	/// </summary>
	public class WebView
	{
		public string currentUrl = string.Empty;
	}

	[NonSerialized]
	public WebView _webView = new WebView();

	/// <summary>
	/// Opens url and calls onPageChanged on each page change of the view.
	/// </summary>
	public void Load(string url, Action<oAuthConnection> onPageChanged)
	{
		Debug.Log("oAuthConnection: no web view available, sign-in cancelled: " + url);
		_webView.currentUrl = CancelRedirect(url);
		if (onPageChanged != null)
			onPageChanged(this);
	}

	// The page an OAuth provider redirects to when the user cancels: the redirect_uri of the
	// request (or the request itself when it has none) with error=access_denied.
	private static string CancelRedirect(string url)
	{
		string target = url;
		int query = url.IndexOf('?');
		if (query >= 0)
		{
			foreach (string param in url.Substring(query + 1).Split('&'))
			{
				int eq = param.IndexOf('=');
				if (eq > 0 && param.Substring(0, eq) == "redirect_uri")
				{
					target = Uri.UnescapeDataString(param.Substring(eq + 1));
					break;
				}
			}
		}
		return target + (target.IndexOf('?') >= 0 ? "&" : "?") + "error=access_denied";
	}
}
