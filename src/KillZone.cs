/*
 * Draws a skull icon gizmo at the object's position in the editor.
 */
using UnityEngine;


public class KillZone : MonoBehaviour {
    bool unused = false;


    public void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "Skull And Crossbones Icon.tif");
    }
	
	
	public void Main() {}
}
