using UnityEngine;
using System.Collections;

/// <summary>
/// Browser cookies for the web player. There the page is asked for its cookies and answers with
/// OnCookiesRead; elsewhere there are none and it is loaded at once.
/// </summary>
[System.Serializable]
public class CookieManager : MonoBehaviour
{
	public static bool loaded = false;
	private static Hashtable cookies = new Hashtable();

	public void Start()
	{
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
			Application.ExternalEval("GetUnity().SendMessage('" + gameObject.name + "', 'OnCookiesRead', document.cookie);");
		else
			loaded = true;
	}

	/// <summary>
	/// The page's answer: "name=value; other=value", values escaped.
	/// </summary>
	public void OnCookiesRead(string cookieString)
	{
		cookies.Clear();
		foreach (string cookie in cookieString.Split(';')) {
			int equals = cookie.IndexOf('=');
			if (equals > 0)
				cookies[cookie.Substring(0, equals).Trim()] = System.Uri.UnescapeDataString(cookie.Substring(equals + 1).Replace('+', ' '));
		}
		loaded = true;
	}

	public static object GetCookie(string name)
	{
		return cookies[name];
	}

	public static void SetCookie(string name, string value, int days)
	{
		cookies[name] = value;
		Application.ExternalEval("var d = new Date(); d.setTime(d.getTime() + " + days + " * 86400000); document.cookie = '" +
			name + "=" + WWW.EscapeURL(value) + "; expires=' + d.toUTCString() + '; path=/';");
	}

	public void OnApplicationQuit()
	{
		loaded = false;
	}
}
