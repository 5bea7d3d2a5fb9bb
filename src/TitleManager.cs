/*
 * Draws a title window from the skin's "titleframe" style, with four buttons laid out in one row.
 */
using UnityEngine;
using System;

[Serializable]
public class TitleManager : MonoBehaviour {
	
	public GUISkin skin;
	
	private Rect windowRect = new Rect(0.0f, 0.0f, 560.0f, 380.0f);
	private Int32 windowID = 1;
	
	public Vector2 titleButtonSize = new Vector2(123.0f, 42.0f);
	public Vector2 titleButtonAnchor = new Vector2(25.0f, 315.0f);
	public int titleButtonSpacing = 6;
	
	public void OnGUI() {
		GUI.skin = skin;
		// The rectangle returned by GUI.Window is stored, so the window keeps its position across
		// frames.
		windowRect = GUI.Window(windowID, windowRect, id => DoTitleWindow(), String.Empty, "titleframe");
	}
	
	public void DoTitleWindow() {
		createTitleButton("How To", 0);
		createTitleButton("RACE", 1);
		createTitleButton("Practice", 2);
		createTitleButton("Scores", 3);
	}
	
	public void createTitleButton(String title, float position) {
		// Buttons step right by their width plus spacing. For example, position 2 gives 25 + (123
		// + 6) * 2 = 283.
		var buttonX = titleButtonAnchor.x + (titleButtonSize.x + titleButtonSpacing) * position;
		GUI.Button(new Rect(buttonX, titleButtonAnchor.y, titleButtonSize.x, titleButtonSize.y), title);
	}
	
}
