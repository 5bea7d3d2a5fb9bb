/*
 * Shows a full-screen box with the logo and the download percentage of level 1, then loads level 1
 * once it can be loaded.
 */
using UnityEngine;

[System.Serializable]
public class LoaderScreen : MonoBehaviour
{
	public GUISkin skin;
	public Texture logo;

	System.Collections.IEnumerator Start()
	{
		while (!Application.CanStreamedLevelBeLoaded(1))
			yield return null;
			
		Application.LoadLevel(1);
	}
	
	void OnGUI()
	{
		GUI.skin = skin;
		// Example: progress 0.456 becomes "46%".
		var progress = (Application.GetStreamProgressForLevel(1) * 100).ToString("f0") + "%";
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), new GUIContent(progress, logo));
	}
	
	public void Main () {}
}
