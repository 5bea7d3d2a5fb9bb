/*
 * A screen transition. The Create coroutine grows an empty GUI window from 0.01 to wipeSize over
 * wipeSpeed seconds. It then raises trigger for one frame and fades the window's alpha out over
 * fadeSpeed seconds. OnGUI draws only while on is set, and Instance finds the scene's Wipe on
 * first use.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class Wipe : MonoBehaviour {
	public GUISkin skin;
	public float wipeSpeed = 0.5f;
	public float fadeSpeed = 0.3f;
	public System.Single wipeSize = 5.5f;
	
	[HideInInspector]
	public bool on = false;
	[HideInInspector]
	public bool trigger = false;
	
	private Vector3 guiScale = Vector3.one;
	private float alpha = 1.0f;
	private Int32 windowID = 9234;
	
	public static Wipe _instance;
	
	public void OnGUI() {
		if (!on) return;
		GUI.skin = skin;		
		GUI.color = new Color(1, 1, 1, alpha);
		
		// Fits the 560 by 380 layout to the screen. For example, a 1120 by 760 screen gives 2 by
		// 2.
		var targetSize = new Vector3(Screen.width / 560.0f, Screen.height / 380.0f, 1.0f);
		// The scale combines the wipe's current growth with the screen fit.
		GUI.matrix = Matrix4x4x.ScaleAtOrigin(new Vector3(Screen.width/2, Screen.height/2, 0.0f), Vector3.Scale(guiScale, targetSize));
		var rect = new Rect(Screen.width/2.0f - 128.0f, Screen.height/2.0f - 128.0f, 256.0f, 256.0f);
		
		GUILayout.Window(windowID, rect, id => DoMyWindow(), string.Empty);
		// Bringing the window to the front and focusing it every frame keeps it above other GUI
		// windows.
		GUI.BringWindowToFront(windowID);
		GUI.FocusWindow(windowID);
	}
	
	public void DoMyWindow() {
	}
	
	public IEnumerator Create() {
		var speed = wipeSpeed;
		var time = 0.0f;
		var scale = Vector3.one* 0.01f;
		var maxScale = Vector3.one* wipeSize;
		alpha = 1;
		
		on = true;
		while (time < speed) {
			time += Time.deltaTime;
			// time/speed can pass 1 on the last step, but Lerp clamps it, so the scale ends at
			// exactly maxScale.
			guiScale = Vector3.Lerp(scale, maxScale, time / speed);
			yield return null;
		}
		
		// trigger stays true for one yielded frame, between the grow phase and the fade phase.
		trigger = true;
		yield return null;
		
		trigger = false;
		time = 0;
		speed = fadeSpeed;
		while (time < speed) {
			time += Time.deltaTime;
			alpha = Mathf.Lerp(1.0f, 0.0f, time / speed);
			yield return null;
		}
		
		on = false;
	}
	
	public static Wipe Instance() {
		if (!_instance) {
			_instance = (Wipe)FindObjectOfType(typeof(Wipe));
			if (!_instance)
				Debug.LogError("There must be one Wipe script in the scene.");
		}
		
		return _instance;
	}
	
	public void OnApplicationQuit() {
		// Clearing the static reference stops it outliving the scene on quit.
		_instance = null;
	}
}
