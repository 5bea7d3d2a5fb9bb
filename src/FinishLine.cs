/*
 * Carries a single public dead flag, false by default and hidden in the Inspector.
 */
using UnityEngine;


public class FinishLine : MonoBehaviour {
	[HideInInspector]public bool dead = false;
	
	
	public void Main() {}
}
