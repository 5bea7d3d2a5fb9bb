/*
 * Shows a modal score-submission window drawn with immediate-mode GUI. Activate scales the window
 * in and turns input on, and Deactivate scales it out and then hides it; both are coroutines and
 * must be run with StartCoroutine. OnGUI draws a full-screen fade and the window on each GUI
 * event, scaled by guiScale times a screen-size factor, and DoSubmitScoreWindow supplies the
 * window's contents. The Return key in Update and the Submit button both go through
 * SubmitButtonPressed, which checks the name and posts the race's last score with a
 * letters-and-digits copy of that name.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class SubmitScoreManager : MonoBehaviour
{
	public GUISkin skin;
	public bool on=false;
	public bool visible=false;
	public AudioCrumb crumbOnActivate;
	public AudioCrumb crumbOnDeactivate;
	public AudioCrumb crumbOnActivated;
	Vector3 guiScale=Vector3.one;
	/// <summary>
	/// OnGUI recomputes this centered from the screen size on every call, so the serialized value
	/// is replaced before it is drawn.
	/// </summary>
	public Rect windowRect=new Rect(115,65,350,250);
	public int windowID = 1;
	Rect headerTextRect=new Rect(78,65,200,30);
		
	Rect submitButtonRect = new Rect(125,155,100,30);
	Rect exitButtonRect = new Rect(240,200,100,42);

	Rect textFieldRect=new Rect(35,105,280,50);

	private string userName = "Your Name Here";
	private string headerString;
	private bool isScoreSubmitted = false;
	/// <summary>
	/// Counts the Repaint events that still force focus onto the text field; Activate sets it to 2,
	/// so focus is requested on the next two repaints.
	/// </summary>
	private int setFocus = 0;

	// Static singleton instance
	public static SubmitScoreManager _instance;
	public IEnumerator Activate() {
		float fadeTime;
		float totalFadeTime=.35f;
		visible=true;
		crumbOnActivate.Play();

		on = true;

		setFocus=2;

		// Fade the window in
		fadeTime = 0;
		while(fadeTime<totalFadeTime) {
			fadeTime += Time.deltaTime;
			// The ratio runs from 0 toward 1 and can pass 1 on the last frame, so the size is
			// snapped to exactly one after the loop.
			guiScale = Vector3x.Berp(Vector3.one * 0.01f, Vector3.one, fadeTime/totalFadeTime);
			yield return null;
		}
		guiScale =  Vector3.one;
		crumbOnActivated.Play();
	}
	public IEnumerator Deactivate() {
		float fadeTime;
		float totalFadeTime=.35f;
		// visible stays true during the fade-out so OnGUI keeps drawing the shrinking window; it
		// is cleared only after the loop.
		visible=true;
		on = false;
		crumbOnDeactivate.Play();

		fadeTime = 0;
		while(fadeTime<totalFadeTime) {
			fadeTime += Time.deltaTime;
			guiScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.01f, fadeTime/totalFadeTime);
			yield return null;
		}
		guiScale = Vector3.one * 0.01f;
		visible=false;
	}
	
	public void  OnGUI (){		
		if (!visible) return;
		
		GUI.enabled = on;	
		GUI.skin=skin;
		// At full scale the magnitude is about 1.73, which Color.Lerp clamps to opaque white; at
		// 0.01 scale it is about 0.017, nearly transparent.
		GUI.color = Color.Lerp(new Color(1,1,1,0), Color.white, guiScale.magnitude);
		
		// The reference resolution is 560 by 380, so a 1120 by 760 screen gives a factor of 2 on
		// each axis.
		var uiScale = new Vector3(Screen.width / 560f, Screen.height / 380f, 1);
		
		GUI.Box(new Rect (0,0,Screen.width,Screen.height), string.Empty, "blackfade");
		
		GUI.color=Color.white;		
		if(!on)
			GUI.color = new Color(1,1,1,2);
		
		GUI.matrix = Matrix4x4x.ScaleAtOrigin(new Vector3(Screen.width / 2, Screen.height / 2, 0), Vector3.Scale(guiScale, uiScale));
		GUI.BeginGroup(new Rect(Screen.width/2-400,Screen.height/2-300,800,600));
		
		windowRect=new Rect(Screen.width/2-(350/2),Screen.height/2-(250/2),350,250);
		
		windowRect = GUI.Window (windowID, windowRect, id => DoSubmitScoreWindow(), string.Empty, "submitscore");
		
		// Focus is forced only on Repaint, after the window and its named control have been
		// declared.
		if(Event.current.type == EventType.Repaint) {
			if(setFocus>0) {
				setFocus--;
				GUI.FocusControl("TextField");
			}
		}		
			
		GUI.EndGroup();
		GUI.enabled=true;
		GUI.matrix=Matrix4x4.identity;
	}
	
	public void SubmitButtonPressed() {
		if( userName == "Your Name Here" || string.IsNullOrEmpty(userName) ) {
			headerString = "Please Enter Your Name\n Don't Leave It Blank.";
		} else if( userName != "Your Name Here" || !string.IsNullOrEmpty(userName) ) {
			isScoreSubmitted = true;
			// Moves the header down 30 and doubles its height, which gives room for the two-line
			// thanks message.
			headerTextRect.y = headerTextRect.y + 30;
			headerTextRect.height = headerTextRect.height * 2;
			// The score is posted under the cleaned name, but the thanks text shows the raw
			// userName.
			HighscoreManager.instance.SubmitScore(GameManager.ServerNameForSelectedRace(), CleanName(userName), GetScore());
		}
	}
	public void  Update (){		
		if( on && !isScoreSubmitted ) {
			// Return submits only while the window is on and until a score has been posted, so the
			// same score is never sent twice by key.
			if( Input.GetKeyDown("return") ) {
				SubmitButtonPressed();
			}
		}
	}
	/// <summary>
	/// Keeps only letters and digits, so "Ann-Lee 2!" becomes "AnnLee2" and an all-symbol name
	/// becomes empty.
	/// </summary>
	public string CleanName(string name){
		var cleanName= string.Empty;
		for(var i=0;i<name.Length;i++){
			if(char.IsLetterOrDigit(name[i]))
				cleanName+=name[i];
		}
		return(cleanName);
	}
	
	public void  DoSubmitScoreWindow (){
		if( !isScoreSubmitted ) {
			if( string.IsNullOrEmpty(headerString) ) {
				// Built only once. Under an en-US culture, "n0" turns 12345 into "12,345".
				headerString = "Enter Your Name to Submit Your Score of " + GetScore().ToString("n0") + "!";
			}
			GUI.Label(headerTextRect, headerString, "headertext");
			
			GUI.SetNextControlName("TextField");
			// The field accepts at most 20 characters.
			userName = GUI.TextField(textFieldRect, userName, 20);

			if (GUI.Button (submitButtonRect, "Submit", "shortbutton3")) {
				SubmitButtonPressed();
			}
		} else if( isScoreSubmitted==true ) {
			headerString = "Thanks, " + userName + ".\nYour Score Has Been Submitted!";

			GUI.Label(headerTextRect, headerString, "headertext");
		}
		
		if (GUI.Button (exitButtonRect, "Exit")) {
			// Deactivate sets on to false at once, which disables the controls while the window
			// fades.
			StartCoroutine(Deactivate());
		}
	}
	public int GetScore(){
		return RaceManager.Instance().lastScore;
	}
	public static SubmitScoreManager Instance ()
	{
		// Unity's object truth test also treats a destroyed instance as missing, so it is looked
		// up again.
		if (!_instance) {
			// search for manager
			_instance = FindObjectOfType(typeof(SubmitScoreManager)) as SubmitScoreManager;

			if (!_instance) {
				Debug.LogError ("There must be one SubmitScoreManager script in the scene.");
			}
		}
		return _instance;
	}
	public void OnApplicationQuit ()
	{
		_instance = null;
	}
}
