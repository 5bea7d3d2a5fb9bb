/*
 * Sets the attached camera to clear neither color nor depth when the scene starts.
 */
using UnityEngine;
	
[System.Serializable]
public class ChangeToDontClearAtStart : MonoBehaviour{
	
	public void Start(){
		camera.clearFlags = CameraClearFlags.Nothing;
	}
}
