/*
 * Start instantiates the *Globals prefab unless a root object of that name exists.
 */
using UnityEngine;


public class EnsureGlobals : MonoBehaviour {
	public void Start() {
		if(!GameObject.Find("/*Globals")) {
			Object o = Instantiate(Resources.Load("*Globals", typeof(GameObject)));
			Debugx.Log("Instantiated Globals");
			// Renamed so the next check finds it.
			o.name = "*Globals";
		}
	}
	
	
	public void Main() {}
}
