/*
 * Draws three localized labels with GUILayout each GUI pass, but only after Localization reports
 * it has loaded.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationTest : MonoBehaviour
{

	public void OnGUI()
	{
		// Nothing is drawn until loading finishes, so the strings lookups wait.
		if(!Localization.loaded) return;

		int number = 12345;
		UnityScript.Lang.UnityRuntimeServices.Invoke(typeof(GUILayout), "Label", new object[]{	Localization.strings["test"]}, typeof(MonoBehaviour));
		UnityScript.Lang.UnityRuntimeServices.Invoke(typeof(GUILayout), "Label", new object[]{	Localization.strings["multiplelines"]}, typeof(MonoBehaviour));
		// The "score" entry is used as a format pattern, so {0} becomes 12345.
		GUILayout.Label(string.Format((string) Boo.Lang.Runtime.RuntimeServices.Coerce(Localization.strings["score"], typeof(string)), 	number));
	}

}
