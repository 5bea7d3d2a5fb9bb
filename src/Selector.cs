/*
 * Shows a selection grid of names and keeps active only the game object whose index matches the
 * chosen cell, plus a bottom-left toggle that drives the main camera's orbit setting.
 */
using UnityEngine;

[System.Serializable]
public class Selector : MonoBehaviour
{

	public string[] names;
	public GameObject[] gameObjects;
	public int itemsPerRow = 4;
	public float boxWidth = 100;
	
	private int selected = 0;			

	private bool toggled = true;

	public void OnGUI()
	{
		// Returns the clicked index or keeps the current one; names and gameObjects pair by index.
		selected = GUILayout.SelectionGrid(selected, names, itemsPerRow);
				
		for(int i = 0; i < gameObjects.Length; ++i)
			gameObjects[Boo.Lang.Runtime.RuntimeServices.NormalizeArrayIndex( gameObjects, i)].SetActiveRecursively(i == selected);

		// Orbit
		{
			// A strip 20 pixels high at the screen's bottom, boxWidth wide.
			GUILayout.BeginArea(new Rect(0, Screen.height - 20, boxWidth, 20));
  				GUILayout.BeginHorizontal(GUI.skin.GetStyle("Box"));
					toggled = GUILayout.Toggle (toggled, "Orbit Camera");
  				GUILayout.EndHorizontal ();
			
			// The toggle state is written into MouseOrbit's orbit property on every GUI pass.
			Boo.Lang.Runtime.RuntimeServices.SetProperty(Camera.main.GetComponent(typeof(MouseOrbit)), "orbit", toggled);
			GUILayout.EndArea();
		}
	}
}
