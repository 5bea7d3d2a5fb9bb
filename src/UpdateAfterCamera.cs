/*
 * Adds this game object to CarCamera's shared list while enabled and removes it when disabled.
 */
using UnityEngine;
using System;

[Serializable]
public class UpdateAfterCamera : MonoBehaviour {
	
	public void OnEnable() {
		CarCamera.updateAfterCameraList.Add(gameObject);
	}
	
	public void OnDisable() {
		CarCamera.updateAfterCameraList.Remove(gameObject);
	}
	
}
